// Stand-in for the RemObjects SDK event side (RemObjects.SDK: EventReceiver, IROEventSinkHandlers,
// EventSinkInvoker, ObjectDisposer): hands server event frames to the generated ..._EventSinkInvoker.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace RemObjects.SDK
{
    public interface IROEventSinkHandlers
    {
        int Count { get; }
        object this[int aIndex] { get; }
    }

    /// <summary>Base of the generated invokers, which hold one static Invoke_OnX(IROEventSinkHandlers, IMessage) an event.</summary>
    public abstract class EventSinkInvoker
    {
    }

    /// <summary>Disposes what was added to it.</summary>
    public class ObjectDisposer : IDisposable
    {
        readonly List<object> fObjects;

        public ObjectDisposer(int aCapacity)
        {
            fObjects = new List<object>(aCapacity);
        }

        public void Add(object aObject)
        {
            fObjects.Add(aObject);
        }

        public void Dispose()
        {
            foreach (object lObject in fObjects)
                (lObject as IDisposable)?.Dispose();
            fObjects.Clear();
        }
    }

    /// <summary>
    /// Takes the event frames of its channel and, on its own background thread and in the order they
    /// came, calls Invoke_&lt;event&gt; of the invoker that belongs to the event's interface: for the
    /// interface INameSpace.IFoo the invoker is NameSpace.Foo_EventSinkInvoker. The handlers are the
    /// registered objects that implement that interface.
    /// </summary>
    public class EventReceiver
    {
        readonly List<object> fHandlers = new List<object>();
        readonly BlockingCollection<BinMessage> fQueue = new BlockingCollection<BinMessage>();
        IpSuperTcpClientChannel fListening;
        Thread fThread;

        public IMessage Message { get; set; }
        public IClientChannel Channel { get; set; }

        public void RegisterEventHandler(object aHandler)
        {
            lock (fHandlers)
            {
                fHandlers.Add(aHandler);
                if (fListening == null)
                {
                    fListening = (IpSuperTcpClientChannel)Channel;
                    fListening.EventReceived += fQueue.Add;
                    fThread = new Thread(Run);
                    fThread.IsBackground = true;
                    fThread.Name = "Event receiver";
                    fThread.Start();
                }
            }
        }

        void Run()
        {
            foreach (BinMessage lEvent in fQueue.GetConsumingEnumerable())
            {
                try
                {
                    Invoke(lEvent);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine((ex.InnerException ?? ex).ToString());
                }
            }
        }

        void Invoke(BinMessage aEvent)
        {
            Dictionary<Type, Handlers> lByInterface = new Dictionary<Type, Handlers>();
            lock (fHandlers)
            {
                foreach (object lHandler in fHandlers)
                    foreach (Type lInterface in lHandler.GetType().GetInterfaces())
                        if (lInterface.Name == "I" + aEvent.InterfaceName)
                        {
                            if (!lByInterface.ContainsKey(lInterface))
                                lByInterface[lInterface] = new Handlers();
                            lByInterface[lInterface].Add(lHandler);
                        }
            }
            if (lByInterface.Count == 0)
                System.Diagnostics.Trace.WriteLine("No handler for event " + aEvent.InterfaceName + "." + aEvent.MessageName);
            foreach (KeyValuePair<Type, Handlers> lPair in lByInterface)
            {
                string lInvokerName = lPair.Key.Namespace + "." + aEvent.InterfaceName + "_EventSinkInvoker";
                Type lInvoker = lPair.Key.Assembly.GetType(lInvokerName, true);
                MethodInfo lMethod = lInvoker.GetMethod("Invoke_" + aEvent.MessageName, BindingFlags.Public | BindingFlags.Static);
                if (lMethod == null)
                    throw new MissingMethodException(lInvokerName, "Invoke_" + aEvent.MessageName);
                lMethod.Invoke(null, new object[] { lPair.Value, aEvent });
            }
        }

        class Handlers : List<object>, IROEventSinkHandlers
        {
        }
    }
}
