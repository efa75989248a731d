// Stand-in for the RemObjects SDK message and serializer (RemObjects.SDK: StreamingFormat, Serializer,
// IMessage, BinMessage). Own simple wire format: each value is its name followed by its bytes.
using System;
using System.IO;
using System.Text;
using RemObjects.SDK.Types;

namespace RemObjects.SDK
{
    public enum StreamingFormat
    {
        Default,
        AnsiString,
        WideString
    }

    /// <summary>
    /// Writes and reads named values in order. A read names the value it expects and fails when the
    /// next value on the stream has another name. Handles strings, Int32, Boolean, DateTime, Binary,
    /// ComplexType records and arrays of any of them.
    /// </summary>
    public class Serializer
    {
        static readonly Encoding Ansi = Encoding.GetEncoding(28591);
        MemoryStream fStream;
        BinaryWriter fWriter;
        BinaryReader fReader;

        public Serializer()
        {
            SetBody(new byte[0]);
        }

        public bool RecordStrictOrder { get; set; } = true;

        protected void SetBody(byte[] aBody)
        {
            fStream = new MemoryStream();
            fStream.Write(aBody, 0, aBody.Length);
            fStream.Position = 0;
            fWriter = new BinaryWriter(fStream, Encoding.UTF8);
            fReader = new BinaryReader(fStream, Encoding.UTF8);
        }

        protected byte[] GetBody()
        {
            fWriter.Flush();
            return fStream.ToArray();
        }

        public string ReadAnsiString(string aName)
        {
            return (string)Read(aName, typeof(string), StreamingFormat.AnsiString);
        }

        public void WriteAnsiString(string aName, string aValue)
        {
            Write(aName, aValue, typeof(string), StreamingFormat.AnsiString);
        }

        public void Write(string aName, object aValue, Type aType, StreamingFormat aFormat)
        {
            fWriter.Write(aName ?? "");
            WriteValue(aValue, aType, aFormat);
        }

        public object Read(string aName, Type aType, StreamingFormat aFormat)
        {
            string lName = fReader.ReadString();
            if (lName != (aName ?? ""))
                throw new InvalidDataException(string.Format("Expected '{0}' but found '{1}' in the message.", aName, lName));
            return ReadValue(aType, aFormat);
        }

        void WriteValue(object aValue, Type aType, StreamingFormat aFormat)
        {
            if (aType == typeof(string))
            {
                WriteBytes(aValue == null ? null : (aFormat == StreamingFormat.AnsiString ? Ansi : Encoding.Unicode).GetBytes((string)aValue));
            }
            else if (aType == typeof(int))
                fWriter.Write((int)aValue);
            else if (aType == typeof(bool))
                fWriter.Write((bool)aValue);
            else if (aType == typeof(DateTime))
                fWriter.Write(((DateTime)aValue).ToBinary());
            else if (typeof(Binary).IsAssignableFrom(aType))
                WriteBytes(aValue == null ? null : ((Binary)aValue).ToArray());
            else if (aType.IsArray)
            {
                Array lArray = (Array)aValue;
                fWriter.Write(lArray == null ? -1 : lArray.Length);
                if (lArray != null)
                    foreach (object lItem in lArray)
                        WriteValue(lItem, aType.GetElementType(), aFormat);
            }
            else if (typeof(ComplexType).IsAssignableFrom(aType))
            {
                fWriter.Write(aValue != null);
                if (aValue != null)
                    ((ComplexType)aValue).WriteComplex(this);
            }
            else
                throw new NotSupportedException("Cannot stream " + aType.FullName);
        }

        object ReadValue(Type aType, StreamingFormat aFormat)
        {
            if (aType == typeof(string))
            {
                byte[] lBytes = ReadBytes();
                return lBytes == null ? null : (aFormat == StreamingFormat.AnsiString ? Ansi : Encoding.Unicode).GetString(lBytes);
            }
            if (aType == typeof(int))
                return fReader.ReadInt32();
            if (aType == typeof(bool))
                return fReader.ReadBoolean();
            if (aType == typeof(DateTime))
                return DateTime.FromBinary(fReader.ReadInt64());
            if (typeof(Binary).IsAssignableFrom(aType))
            {
                byte[] lBytes = ReadBytes();
                return lBytes == null ? null : new Binary(lBytes);
            }
            if (aType.IsArray)
            {
                int lCount = fReader.ReadInt32();
                if (lCount < 0)
                    return null;
                Array lArray = Array.CreateInstance(aType.GetElementType(), lCount);
                for (int i = 0; i < lCount; i++)
                    lArray.SetValue(ReadValue(aType.GetElementType(), aFormat), i);
                return lArray;
            }
            if (typeof(ComplexType).IsAssignableFrom(aType))
            {
                if (!fReader.ReadBoolean())
                    return null;
                ComplexType lRecord = CreateRecord(aType);
                lRecord.ReadComplex(this);
                return lRecord;
            }
            throw new NotSupportedException("Cannot stream " + aType.FullName);
        }

        static ComplexType CreateRecord(Type aType)
        {
            RemotableAttribute lRemotable = (RemotableAttribute)Attribute.GetCustomAttribute(aType, typeof(RemotableAttribute));
            if (lRemotable != null && lRemotable.ActivatorClass != null)
                return (ComplexType)((TypeActivator)Activator.CreateInstance(lRemotable.ActivatorClass)).CreateInstance();
            return (ComplexType)Activator.CreateInstance(aType);
        }

        void WriteBytes(byte[] aBytes)
        {
            fWriter.Write(aBytes == null ? -1 : aBytes.Length);
            if (aBytes != null)
                fWriter.Write(aBytes);
        }

        byte[] ReadBytes()
        {
            int lLength = fReader.ReadInt32();
            return lLength < 0 ? null : fReader.ReadBytes(lLength);
        }
    }

    public interface IMessage
    {
        void InitializeRequestMessage(IClientChannel aChannel, string aLibraryName, string aInterfaceName, string aMessageName);
        void FinalizeMessage();
        void Clear();
        void WriteAnsiString(string aName, string aValue);
        string ReadAnsiString(string aName);
        void WriteInt32(string aName, int aValue);
        bool ReadBoolean(string aName);
        DateTime ReadDateTime(string aName);
        void Write(string aName, object aValue, Type aType, StreamingFormat aFormat);
        object Read(string aName, Type aType, StreamingFormat aFormat);
    }

    /// <summary>The kinds of frame on the connection.</summary>
    public enum FrameKind : byte
    {
        Request = 1,
        Response = 2,
        Event = 3,
        Error = 4
    }

    /// <summary>
    /// A request, response or event: library, interface and message names and a body of named
    /// values. On the connection each frame is an Int32 length, then the kind, the call id, the
    /// three names and the body.
    /// </summary>
    public class BinMessage : Serializer, IMessage, IDisposable
    {
        public string LibraryName { get; private set; }
        public string InterfaceName { get; private set; }
        public string MessageName { get; private set; }

        public void InitializeRequestMessage(IClientChannel aChannel, string aLibraryName, string aInterfaceName, string aMessageName)
        {
            InitializeMessage(aLibraryName, aInterfaceName, aMessageName);
        }

        /// <summary>Starts an empty message with these names (requests, responses and events alike).</summary>
        public void InitializeMessage(string aLibraryName, string aInterfaceName, string aMessageName)
        {
            LibraryName = aLibraryName;
            InterfaceName = aInterfaceName;
            MessageName = aMessageName;
            SetBody(new byte[0]);
        }

        public void FinalizeMessage()
        {
            GetBody();
        }

        public void Clear()
        {
            SetBody(new byte[0]);
        }

        public void Dispose()
        {
            Clear();
        }

        public void WriteInt32(string aName, int aValue)
        {
            Write(aName, aValue, typeof(int), StreamingFormat.Default);
        }

        public bool ReadBoolean(string aName)
        {
            return (bool)Read(aName, typeof(bool), StreamingFormat.Default);
        }

        public DateTime ReadDateTime(string aName)
        {
            return (DateTime)Read(aName, typeof(DateTime), StreamingFormat.Default);
        }

        /// <summary>Takes over the names and the body of another message, ready to be read.</summary>
        internal void Assign(BinMessage aSource)
        {
            InitializeMessage(aSource.LibraryName, aSource.InterfaceName, aSource.MessageName);
            SetBody(aSource.GetBody());
        }

        public void WriteTo(Stream aStream, FrameKind aKind, int aId)
        {
            MemoryStream lFrame = new MemoryStream();
            BinaryWriter lWriter = new BinaryWriter(lFrame, Encoding.UTF8);
            byte[] lBody = GetBody();
            lWriter.Write(0);
            lWriter.Write((byte)aKind);
            lWriter.Write(aId);
            lWriter.Write(LibraryName ?? "");
            lWriter.Write(InterfaceName ?? "");
            lWriter.Write(MessageName ?? "");
            lWriter.Write(lBody);
            lWriter.Flush();
            lFrame.Position = 0;
            lWriter.Write((int)lFrame.Length - 4);
            lWriter.Flush();
            lock (aStream)
            {
                aStream.Write(lFrame.GetBuffer(), 0, (int)lFrame.Length);
                aStream.Flush();
            }
        }

        /// <summary>Reads the next frame; null when the connection has ended.</summary>
        public static BinMessage ReadFrom(Stream aStream, out FrameKind aKind, out int aId)
        {
            aKind = 0;
            aId = 0;
            byte[] lLength = ReadExactly(aStream, 4);
            if (lLength == null)
                return null;
            byte[] lFrame = ReadExactly(aStream, BitConverter.ToInt32(lLength, 0));
            if (lFrame == null)
                return null;
            BinaryReader lReader = new BinaryReader(new MemoryStream(lFrame), Encoding.UTF8);
            aKind = (FrameKind)lReader.ReadByte();
            aId = lReader.ReadInt32();
            BinMessage lMessage = new BinMessage();
            lMessage.InitializeMessage(lReader.ReadString(), lReader.ReadString(), lReader.ReadString());
            lMessage.SetBody(lReader.ReadBytes(lFrame.Length - (int)lReader.BaseStream.Position));
            return lMessage;
        }

        static byte[] ReadExactly(Stream aStream, int aCount)
        {
            byte[] lBuffer = new byte[aCount];
            for (int lDone = 0, lRead; lDone < aCount; lDone += lRead)
            {
                lRead = aStream.Read(lBuffer, lDone, aCount - lDone);
                if (lRead <= 0)
                    return null;
            }
            return lBuffer;
        }
    }
}
