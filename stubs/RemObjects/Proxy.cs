// Stand-in for the RemObjects SDK proxy bases (RemObjects.SDK: IRemoteService, Proxy, AsyncProxy) that
// the kiosk's generated KioskService proxies derive from.
using System;

namespace RemObjects.SDK
{
    /// <summary>A message and channel pair for a proxy to use.</summary>
    public interface IRemoteService
    {
        IMessage Message { get; }
        IClientChannel Channel { get; }
    }

    public abstract class Proxy
    {
        readonly IMessage fMessage;
        readonly string fOverrideInterfaceName;

        protected Proxy(IMessage aMessage, IClientChannel aClientChannel) : this(aMessage, aClientChannel, null)
        {
        }

        protected Proxy(IMessage aMessage, IClientChannel aClientChannel, string aOverrideInterfaceName)
        {
            fMessage = aMessage;
            __ClientChannel = aClientChannel;
            fOverrideInterfaceName = aOverrideInterfaceName;
        }

        protected Proxy(IRemoteService aRemoteService) : this(aRemoteService.Message, aRemoteService.Channel, null)
        {
        }

        protected Proxy(IRemoteService aRemoteService, string aOverrideInterfaceName) : this(aRemoteService.Message, aRemoteService.Channel, aOverrideInterfaceName)
        {
        }

        protected IClientChannel __ClientChannel { get; private set; }

        /// <summary>A new message of the given message's kind for each call, so calls from several threads don't share one body.</summary>
        protected IMessage __GetMessage()
        {
            return (IMessage)Activator.CreateInstance(fMessage.GetType());
        }

        protected string __GetActiveInterfaceName()
        {
            return string.IsNullOrEmpty(fOverrideInterfaceName) ? __GetInterfaceName() : fOverrideInterfaceName;
        }

        protected abstract string __GetInterfaceName();
    }

    public abstract class AsyncProxy : Proxy
    {
        protected AsyncProxy(IMessage aMessage, IClientChannel aClientChannel) : base(aMessage, aClientChannel)
        {
        }

        protected AsyncProxy(IMessage aMessage, IClientChannel aClientChannel, string aOverrideInterfaceName) : base(aMessage, aClientChannel, aOverrideInterfaceName)
        {
        }

        protected AsyncProxy(IRemoteService aRemoteService) : base(aRemoteService)
        {
        }

        protected AsyncProxy(IRemoteService aRemoteService, string aOverrideInterfaceName) : base(aRemoteService, aOverrideInterfaceName)
        {
        }
    }
}
