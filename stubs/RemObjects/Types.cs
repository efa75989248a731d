// Stand-in for the RemObjects SDK wire types and attributes (RemObjects.SDK.Types) that the kiosk's
// generated service code uses. Own code, written from the callers.
using System;
using System.ComponentModel;
using System.IO;

namespace RemObjects.SDK.Types
{
    /// <summary>A record type that writes and reads its own fields through a Serializer.</summary>
    public abstract class ComplexType : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public abstract void ReadComplex(Serializer aSerializer);
        public abstract void WriteComplex(Serializer aSerializer);

        protected void TriggerPropertyChanged(string aPropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(aPropertyName));
        }
    }

    /// <summary>Raw bytes on the wire.</summary>
    public class Binary : MemoryStream
    {
        public Binary()
        {
        }

        public Binary(byte[] aArray)
        {
            Write(aArray, 0, aArray.Length);
            Position = 0;
        }
    }

    /// <summary>Names the activator that creates the type when it is read.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RemotableAttribute : Attribute
    {
        public Type ActivatorClass { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public class StreamAsAttribute : Attribute
    {
        public StreamAsAttribute(StreamingFormat aFormat)
        {
            Format = aFormat;
        }

        public StreamingFormat Format { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivatorAttribute : Attribute
    {
    }

    public abstract class TypeActivator
    {
        public abstract object CreateInstance();
    }
}
