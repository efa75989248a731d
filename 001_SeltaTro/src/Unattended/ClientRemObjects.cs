/*
 * Defines the data types and event dispatcher that the RemObjects SDK uses for the kiosk service's
 * events. GalleryItem, ListItem and MenuItem hold string fields streamed as ANSI strings, and the
 * first two of those add a Binary image. Each property setter raises a change notification, and
 * each type has an activator the library uses to create an empty instance before reading it.
 * KioskEventSink_EventSinkInvoker has one static method per event. Each method reads that event's
 * parameters from the incoming message by name, then calls the matching IKioskEventSink method on
 * every registered handler in order. Arrays and Binary values read from the message go into an
 * ObjectDisposer that is disposed after the handlers return.
 */
using System;
using RemObjects.SDK;
using RemObjects.SDK.Types;

namespace Unattended
{
    /// <summary>
    /// The Remotable attribute ties this type to GalleryItem_Activator, which the library calls to
    /// create an empty GalleryItem before ReadComplex fills it.
    /// </summary>
    [Remotable(ActivatorClass = typeof(GalleryItem_Activator))]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class GalleryItem : ComplexType
    {
        /// <summary>
        /// Caption is streamed as an ANSI string rather than a wide string.
        /// </summary>
        [StreamAs(StreamingFormat.AnsiString)]
        public virtual string Caption
        {
            get
            {
                return this.__Caption;
            }
            set
            {
                // The field is stored before the notification is raised, so a listener that reads
                // Caption sees the new value.
                this.__Caption = value;
                this.TriggerPropertyChanged("Caption");
            }
        }
        private string __Caption;

        [StreamAs(StreamingFormat.AnsiString)]

        public virtual string Value
        {
            get
            {
                return this.__Value;
            }
            set
            {
                this.__Value = value;
                this.TriggerPropertyChanged("Value");
            }
        }
        private string __Value;

        /// <summary>
        /// Binary payload streamed in the default format. Client's OnGallery copies only Caption
        /// and Value, so the image is not used there.
        /// </summary>
        public virtual Binary Image
        {
            get
            {
                return this.__Image;
            }
            set
            {
                this.__Image = value;
                this.TriggerPropertyChanged("Image");
            }
        }
        private Binary __Image;
        /// <summary>
        /// Reads must follow the order WriteComplex used. With RecordStrictOrder set, the order is
        /// Caption, Value, Image; without it, the order is Caption, Image, Value. Changing the
        /// order in one method means changing it in the other for the same flag value.
        /// </summary>
        public override void ReadComplex(Serializer aSerializer)
        {
            if (aSerializer.RecordStrictOrder)
            {
                this.Caption = aSerializer.ReadAnsiString("Caption");
                this.Value = aSerializer.ReadAnsiString("Value");
                this.Image = ((Binary)(aSerializer.Read("Image", typeof(Binary), StreamingFormat.Default)));
            }
            else
            {
                this.Caption = aSerializer.ReadAnsiString("Caption");
                this.Image = ((Binary)(aSerializer.Read("Image", typeof(Binary), StreamingFormat.Default)));
                this.Value = aSerializer.ReadAnsiString("Value");
            }
        }
        /// <summary>
        /// For each RecordStrictOrder value, the field order matches ReadComplex.
        /// </summary>
        public override void WriteComplex(Serializer aSerializer)
        {
            if (aSerializer.RecordStrictOrder)
            {
                aSerializer.WriteAnsiString("Caption", this.Caption);
                aSerializer.WriteAnsiString("Value", this.Value);
                aSerializer.Write("Image", this.Image, typeof(Binary), StreamingFormat.Default);
            }
            else
            {
                aSerializer.WriteAnsiString("Caption", this.Caption);
                aSerializer.Write("Image", this.Image, typeof(Binary), StreamingFormat.Default);
                aSerializer.WriteAnsiString("Value", this.Value);
            }
        }
    }
    
    [ActivatorAttribute()]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class GalleryItem_Activator : TypeActivator
    {
        /// <summary>
        /// Returns an empty item whose fields stay null until ReadComplex sets them.
        /// </summary>
        public override object CreateInstance()
        {
            return new GalleryItem();
        }
    }


    /// <summary>
    /// ListItem carries the same two strings as GalleryItem but no image, and is used for both list
    /// and confirm events.
    /// </summary>
    [Remotable(ActivatorClass = typeof(ListItem_Activator))]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ListItem : ComplexType
    {
        [StreamAs(StreamingFormat.AnsiString)]
        public virtual string Caption
        {
            get
            {
                return this.__Caption;
            }
            set
            {
                this.__Caption = value;
                this.TriggerPropertyChanged("Caption");
            }
        }
        private string __Caption;

        [StreamAs(StreamingFormat.AnsiString)]

        public virtual string Value
        {
            get
            {
                return this.__Value;
            }
            set
            {
                this.__Value = value;
                this.TriggerPropertyChanged("Value");
            }
        }
        private string __Value;

        /// <summary>
        /// Both branches read Caption then Value, so RecordStrictOrder does not change a ListItem's
        /// layout.
        /// </summary>
        public override void ReadComplex(Serializer aSerializer)
        {
            if (aSerializer.RecordStrictOrder)
            {
                this.Caption = aSerializer.ReadAnsiString("Caption");
                this.Value = aSerializer.ReadAnsiString("Value");
            }
            else
            {
                this.Caption = aSerializer.ReadAnsiString("Caption");
                this.Value = aSerializer.ReadAnsiString("Value");
            }
        }
        /// <summary>
        /// Both branches write Caption then Value, matching ReadComplex.
        /// </summary>
        public override void WriteComplex(Serializer aSerializer)
        {
            if (aSerializer.RecordStrictOrder)
            {
                aSerializer.WriteAnsiString("Caption", this.Caption);
                aSerializer.WriteAnsiString("Value", this.Value);
            }
            else
            {
                aSerializer.WriteAnsiString("Caption", this.Caption);
                aSerializer.WriteAnsiString("Value", this.Value);
            }
        }
    }
    
    [ActivatorAttribute()]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class ListItem_Activator : TypeActivator
    {
        public override object CreateInstance()
        {
            // Gives the library an empty ListItem to fill while reading arrays of list entries.
            return new ListItem();
        }
    }


    /// <summary>
    /// Same fields and layout as GalleryItem. Client uses Caption as a button or menu label and
    /// sends Value back as a step entry when a dialog button is chosen.
    /// </summary>
    [Remotable(ActivatorClass = typeof(MenuItem_Activator))]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class MenuItem : ComplexType
    {
        [StreamAs(StreamingFormat.AnsiString)]
        public virtual string Caption
        {
            get
            {
                return this.__Caption;
            }
            set
            {
                this.__Caption = value;
                this.TriggerPropertyChanged("Caption");
            }
        }
        private string __Caption;

        [StreamAs(StreamingFormat.AnsiString)]

        public virtual string Value
        {
            get
            {
                return this.__Value;
            }
            set
            {
                this.__Value = value;
                this.TriggerPropertyChanged("Value");
            }
        }
        private string __Value;

        public virtual Binary Image
        {
            get
            {
                return this.__Image;
            }
            set
            {
                this.__Image = value;
                this.TriggerPropertyChanged("Image");
            }
        }
        private Binary __Image;
        /// <summary>
        /// Same field orders as GalleryItem: Caption, Value, Image when strict, Caption, Image,
        /// Value otherwise.
        /// </summary>
        public override void ReadComplex(Serializer aSerializer)
        {
            if (aSerializer.RecordStrictOrder)
            {
                this.Caption = aSerializer.ReadAnsiString("Caption");
                this.Value = aSerializer.ReadAnsiString("Value");
                this.Image = ((Binary)(aSerializer.Read("Image", typeof(Binary), StreamingFormat.Default)));
            }
            else
            {
                this.Caption = aSerializer.ReadAnsiString("Caption");
                this.Image = ((Binary)(aSerializer.Read("Image", typeof(Binary), StreamingFormat.Default)));
                this.Value = aSerializer.ReadAnsiString("Value");
            }
        }
        /// <summary>
        /// Writes fields in the same order ReadComplex reads them for each RecordStrictOrder value.
        /// </summary>
        public override void WriteComplex(Serializer aSerializer)
        {
            if (aSerializer.RecordStrictOrder)
            {
                aSerializer.WriteAnsiString("Caption", this.Caption);
                aSerializer.WriteAnsiString("Value", this.Value);
                aSerializer.Write("Image", this.Image, typeof(Binary), StreamingFormat.Default);
            }
            else
            {
                aSerializer.WriteAnsiString("Caption", this.Caption);
                aSerializer.Write("Image", this.Image, typeof(Binary), StreamingFormat.Default);
                aSerializer.WriteAnsiString("Value", this.Value);
            }
        }
    }
    
    [ActivatorAttribute()]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class MenuItem_Activator : TypeActivator
    {
        public override object CreateInstance()
        {
            // Gives the library an empty MenuItem to fill while reading menu or button arrays.
            return new MenuItem();
        }
    }

    /// <summary>
    /// Each static method decodes one named event and passes it on. Parameters are read by the
    /// names the server writes, before any handler runs, so every handler receives the same values.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class KioskEventSink_EventSinkInvoker : EventSinkInvoker
    {
        [System.Reflection.Obfuscation(Exclude = true)]
        public static void Invoke_OnConfirm(IROEventSinkHandlers __Handlers, IMessage __Message)
        {
            // The disposer is sized for the one disposable value read here. Because it is disposed
            // in finally, this runs even when a handler throws, and the exception still leaves
            // this method.
            ObjectDisposer __Disposer = new ObjectDisposer(1);
            try
            {
                string Caption = __Message.ReadAnsiString("Caption");
                ListItem[] Items = ((ListItem[])(__Message.Read("Items", typeof(ListItem[]), StreamingFormat.Default)));
                // Added right after reading, so the array is disposed after all handlers return. A
                // handler that keeps a reference may find it disposed.
                __Disposer.Add(Items);

                // Handlers run one after another on the calling thread. If one throws, the
                // handlers after it are not called.
                for (int __Index = 0; (__Index < __Handlers.Count); __Index = (__Index + 1))
                {
                    ((IKioskEventSink)(__Handlers[__Index])).OnConfirm(Caption, Items);
                }
            }
            finally
            {
                __Disposer.Dispose();
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static void Invoke_OnCreditCard(IROEventSinkHandlers __Handlers, IMessage __Message)
        {
            // Events that carry only strings or booleans need no disposer, since nothing read from
            // the message is disposable.
            string Caption = __Message.ReadAnsiString("Caption");

            for (int __Index = 0; (__Index < __Handlers.Count); __Index = (__Index + 1))
            {
                ((IKioskEventSink)(__Handlers[__Index])).OnCreditCard(Caption);
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static void Invoke_OnGallery(IROEventSinkHandlers __Handlers, IMessage __Message)
        {
            ObjectDisposer __Disposer = new ObjectDisposer(1);
            try
            {
                string Caption = __Message.ReadAnsiString("Caption");
                // Each GalleryItem is built through GalleryItem_Activator and filled by its
                // ReadComplex.
                GalleryItem[] Items = ((GalleryItem[])(__Message.Read("Items", typeof(GalleryItem[]), StreamingFormat.Default)));
                __Disposer.Add(Items);

                for (int __Index = 0; (__Index < __Handlers.Count); __Index = (__Index + 1))
                {
                    ((IKioskEventSink)(__Handlers[__Index])).OnGallery(Caption, Items);
                }
            }
            finally
            {
                __Disposer.Dispose();
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static void Invoke_OnGetInput(IROEventSinkHandlers __Handlers, IMessage __Message)
        {
            // Client leaves OnGetInput empty, so this event has no effect there.
            string Input = __Message.ReadAnsiString("Input");

            for (int __Index = 0; (__Index < __Handlers.Count); __Index = (__Index + 1))
            {
                ((IKioskEventSink)(__Handlers[__Index])).OnGetInput(Input);
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static void Invoke_OnIdle(IROEventSinkHandlers __Handlers, IMessage __Message)
        {
            string Caption = __Message.ReadAnsiString("Caption");

            for (int __Index = 0; (__Index < __Handlers.Count); __Index = (__Index + 1))
            {
                ((IKioskEventSink)(__Handlers[__Index])).OnIdle(Caption);
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static void Invoke_OnKeys(IROEventSinkHandlers __Handlers, IMessage __Message)
        {
            // Client's OnKeys is empty; its SendKeys path only traces.
            string Keys = __Message.ReadAnsiString("Keys");

            for (int __Index = 0; (__Index < __Handlers.Count); __Index = (__Index + 1))
            {
                ((IKioskEventSink)(__Handlers[__Index])).OnKeys(Keys);
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static void Invoke_OnList(IROEventSinkHandlers __Handlers, IMessage __Message)
        {
            ObjectDisposer __Disposer = new ObjectDisposer(1);
            try
            {
                string Caption = __Message.ReadAnsiString("Caption");
                // Same reading as Invoke_OnConfirm; only the handler method called differs.
                ListItem[] Items = ((ListItem[])(__Message.Read("Items", typeof(ListItem[]), StreamingFormat.Default)));
                __Disposer.Add(Items);

                for (int __Index = 0; (__Index < __Handlers.Count); __Index = (__Index + 1))
                {
                    ((IKioskEventSink)(__Handlers[__Index])).OnList(Caption, Items);
                }
            }
            finally
            {
                __Disposer.Dispose();
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static void Invoke_OnMenu(IROEventSinkHandlers __Handlers, IMessage __Message)
        {
            ObjectDisposer __Disposer = new ObjectDisposer(1);
            try
            {
                // The menu event carries only the item array, with no caption.
                MenuItem[] Items = ((MenuItem[])(__Message.Read("Items", typeof(MenuItem[]), StreamingFormat.Default)));
                __Disposer.Add(Items);

                for (int __Index = 0; (__Index < __Handlers.Count); __Index = (__Index + 1))
                {
                    ((IKioskEventSink)(__Handlers[__Index])).OnMenu(Items);
                }
            }
            finally
            {
                __Disposer.Dispose();
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static void Invoke_OnMessageDialog(IROEventSinkHandlers __Handlers, IMessage __Message)
        {
            ObjectDisposer __Disposer = new ObjectDisposer(1);
            try
            {
                // Caption and Text are read before Buttons. Buttons is added to the disposer right
                // after reading, so it lives until the loop ends, after Client's handler may have
                // waited on the dialog through Invoke.
                string Caption = __Message.ReadAnsiString("Caption");
                string Text = __Message.ReadAnsiString("Text");
                MenuItem[] Buttons = ((MenuItem[])(__Message.Read("Buttons", typeof(MenuItem[]), StreamingFormat.Default)));
                __Disposer.Add(Buttons);

                for (int __Index = 0; (__Index < __Handlers.Count); __Index = (__Index + 1))
                {
                    ((IKioskEventSink)(__Handlers[__Index])).OnMessageDialog(Caption, Text, Buttons);
                }
            }
            finally
            {
                __Disposer.Dispose();
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static void Invoke_OnNumberPrompt(IROEventSinkHandlers __Handlers, IMessage __Message)
        {
            string Caption = __Message.ReadAnsiString("Caption");
            string DefaultValue = __Message.ReadAnsiString("DefaultValue");

            for (int __Index = 0; (__Index < __Handlers.Count); __Index = (__Index + 1))
            {
                ((IKioskEventSink)(__Handlers[__Index])).OnNumberPrompt(Caption, DefaultValue);
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static void Invoke_OnPrint(IROEventSinkHandlers __Handlers, IMessage __Message)
        {
            ObjectDisposer __Disposer = new ObjectDisposer(1);
            try
            {
                // Only the Binary payload needs disposing; the file name and the DateTime are
                // plain values.
                Binary Data = ((Binary)(__Message.Read("Data", typeof(Binary), StreamingFormat.Default)));
                string FileName = __Message.ReadAnsiString("FileName");
                DateTime Date = __Message.ReadDateTime("Date");
                __Disposer.Add(Data);

                for (int __Index = 0; (__Index < __Handlers.Count); __Index = (__Index + 1))
                {
                    ((IKioskEventSink)(__Handlers[__Index])).OnPrint(Data, FileName, Date);
                }
            }
            finally
            {
                __Disposer.Dispose();
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static void Invoke_OnSetOutput(IROEventSinkHandlers __Handlers, IMessage __Message)
        {
            string Output = __Message.ReadAnsiString("Output");
            // The boolean State is read after the output name and passed unchanged.
            bool State = __Message.ReadBoolean("State");

            for (int __Index = 0; (__Index < __Handlers.Count); __Index = (__Index + 1))
            {
                ((IKioskEventSink)(__Handlers[__Index])).OnSetOutput(Output, State);
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static void Invoke_OnSignature(IROEventSinkHandlers __Handlers, IMessage __Message)
        {
            string Caption = __Message.ReadAnsiString("Caption");

            for (int __Index = 0; (__Index < __Handlers.Count); __Index = (__Index + 1))
            {
                ((IKioskEventSink)(__Handlers[__Index])).OnSignature(Caption);
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static void Invoke_OnStationReset(IROEventSinkHandlers __Handlers, IMessage __Message)
        {
            // No parameters are read; every handler is simply notified.
            for (int __Index = 0; (__Index < __Handlers.Count); __Index = (__Index + 1))
            {
                ((IKioskEventSink)(__Handlers[__Index])).OnStationReset();
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static void Invoke_OnStringPrompt(IROEventSinkHandlers __Handlers, IMessage __Message)
        {
            string Caption = __Message.ReadAnsiString("Caption");
            // Caption is read before DefaultValue; the string-prompt handler receives them in that
            // order, as the number-prompt handler does.
            string DefaultValue = __Message.ReadAnsiString("DefaultValue");

            for (int __Index = 0; (__Index < __Handlers.Count); __Index = (__Index + 1))
            {
                ((IKioskEventSink)(__Handlers[__Index])).OnStringPrompt(Caption, DefaultValue);
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static void Invoke_OnVersion(IROEventSinkHandlers __Handlers, IMessage __Message)
        {
            // Client's handler only traces this version string.
            string Version = __Message.ReadAnsiString("Version");

            for (int __Index = 0; (__Index < __Handlers.Count); __Index = (__Index + 1))
            {
                ((IKioskEventSink)(__Handlers[__Index])).OnVersion(Version);
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static void Invoke_OnWeightChange(IROEventSinkHandlers __Handlers, IMessage __Message)
        {
            // Weight arrives as a string, not a number, and is passed on unparsed.
            string Weight = __Message.ReadAnsiString("Weight");

            for (int __Index = 0; (__Index < __Handlers.Count); __Index = (__Index + 1))
            {
                ((IKioskEventSink)(__Handlers[__Index])).OnWeightChange(Weight);
            }
        }
    }
}
