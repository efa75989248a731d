/*
 * Base printer driver with status flags and do-nothing print lifecycle hooks for device-specific
 * drivers to override, plus a shared ESC/POS raster image path. Image files are resolved under the
 * external Images folder. When a same-named .eps file exists, its bytes are sent as they are.
 * Otherwise the image is scaled if asked, turned into black-and-white dots by a luminance
 * threshold, and encoded as 24-dot bands sent through the owning Printer. The same encoding can
 * also be saved to a file.
 */
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Drawing;
using System.IO;
using System.Text;
using SeltaTro.Garvevo;

namespace SeltaTro.Serial
{
    public class PrinterDriver : IDisposable
    {
        protected const string ESC = "\x1B";

        private Printer _Printer;

        /// <summary>
        /// All status flags start false, so until a subclass updates them, the printer reads as
        /// offline with paper present.
        /// </summary>
        public PrinterDriver(Printer printer)
        {
            _Printer = printer;
            IsOnline = false;
            IsPaperJammed = false;
            IsPaperLow = false;
            IsPaperOut = false;
            IsTicketPresent = false;
        }

        public virtual void Dispose()
        {
        }

        public bool IsOnline { get; protected set; }
        public bool IsPaperJammed { get; protected set; }
        public bool IsPaperLow { get; protected set; }
        public bool IsPaperOut { get; protected set; }
        public bool IsTicketPresent { get; protected set; }
        public Printer Printer => _Printer;
        
        /// <summary>
        /// Hooks Printer.Print calls around a job: BeginPrint once, EndOfPage between copies, and
        /// EndPrint after the last copy. They do nothing here.
        /// </summary>
        public virtual void BeginPrint()
        {
        }

        public virtual void EndOfPage()
        {
        }

        public virtual void EndPrint()
        {
        }

        /// <summary>
        /// Receives each character the Printer gets from the port; ignored here.
        /// </summary>
        public virtual void ProcessCharacter(char c)
        {
        }

        public virtual void CheckStatus()
        {
        }

        /// <summary>
        /// Scales the whole source image into a Width by Height bitmap and prints that; a null
        /// image or a non-positive size prints nothing.
        /// </summary>
        public virtual void PrintImage(Image Image, int Width, int Height)
        {
            if ((Image == null) || (Width <= 0) || (Height <= 0))
                return;
            
            using (var bitmap = new Bitmap(Width, Height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.DrawImage(Image, new Rectangle(0, 0, Width, Height), new Rectangle(0, 0, Image.Width, Image.Height), GraphicsUnit.Pixel);
                    PrintImage(bitmap);
                }
            }
        }

        public virtual void PrintImage(Bitmap Image)
        {
            var data = GetEpsonBitmap(Image);
            Printer.Send(data);
        }

        /// <summary>
        /// A bare file name is resolved under Images in the external folder. If a .eps file with
        /// the same base name sits beside an existing image, it is sent as raw printer data instead
        /// of rendering the image. A missing image prints nothing, even if a .eps exists.
        /// </summary>
        public virtual void PrintImage(string FileName, int Width, int Height)
        {
            var fullname = FileName;
            if (String.IsNullOrEmpty(Path.GetDirectoryName(fullname)))
                fullname = string.Format(Path.Combine(ScaleManager.ExternFolder, @"Images\{0}"), fullname);
            
            if (File.Exists(fullname))
            {
                string epsname = Path.ChangeExtension(fullname, ".eps");
                if (File.Exists(epsname))
                {
                    PrintEpsonImage(epsname);
                    return;
                }

                using (var Bitmap = new Bitmap(fullname))
                    PrintImage(Bitmap, Width, Height);
            }
        }

        /// <summary>
        /// Same lookup as the overload above, but the image is printed at its own size.
        /// </summary>
        public virtual void PrintImage(string FileName)
        {
            var fullname = FileName;
            if (String.IsNullOrEmpty(Path.GetDirectoryName(fullname)))
                fullname = string.Format(Path.Combine(ScaleManager.ExternFolder, @"Images\{0}"), fullname);
            
            if (File.Exists(fullname))
            {
                string epsname = Path.ChangeExtension(fullname, ".eps");
                if (File.Exists(epsname))
                {
                    PrintEpsonImage(epsname);
                    return;
                }

                using (var Bitmap = new Bitmap(fullname))
                    PrintImage(Bitmap);
            }
        }

        /// <summary>
        /// Flattens the bitmap row by row into one bit per pixel at index y * Width + x, set when
        /// the weighted luminance is below 127. Pure red (255, 0, 0) gives 76 and prints as a dot;
        /// white gives 255 and stays blank.
        /// </summary>
        protected virtual BitmapData GetBitmapData(Bitmap bitmap)
        {
            var threshold = 127;
            var index = 0;
            var dots = new BitArray(bitmap.Width * bitmap.Height);

            for (var y = 0; y < bitmap.Height; y++)
            {
                for (var x = 0; x < bitmap.Width; x++)
                {
                    var color = bitmap.GetPixel(x, y);
                    var luminance = (int) (color.R*0.3 + color.G*0.59 + color.B*0.11);
                    dots[index] = (luminance < threshold);
                    index++;
                }
            }

            return new BitmapData
                {
                    Dots = dots,
                    Height = bitmap.Height,
                    Width = bitmap.Width
                };
        }

        /// <summary>
        /// ESC 3 24 sets line spacing to 24 dots so consecutive bands touch. Each band is ESC * 33
        /// with the width as low and high bytes, followed by three bytes per column, each holding
        /// eight vertical dots with the top dot in the high bit.
        /// </summary>
        protected virtual void RenderLogo(Bitmap bitmap, BinaryWriter bw)
        {
            var bitmapData = GetBitmapData(bitmap);
            var dots = bitmapData.Dots;
            var widthBytes = BitConverter.GetBytes(bitmapData.Width);

            bw.Write((char) 27);
            bw.Write('3');
            bw.Write((byte) 24);

            var offset = 0;
            while (offset < bitmapData.Height)
            {
                bw.Write((char) 27);
                bw.Write('*');
                bw.Write((byte) 33);
                bw.Write(widthBytes[0]);
                bw.Write(widthBytes[1]);
                
                for (var x = 0; x < bitmapData.Width; x++)
                {
                    for (var k = 0; k < 3; k++)
                    {
                        byte slice = 0;
                        for (var b = 0; b < 8; b++)
                        {
                            // offset is a multiple of 24, so offset / 8 is the band's first 8-dot
                            // row; at offset 24, k 1 and b 2 this gives y 34. Indexes past the end
                            // of the dots print blank, padding the last band when the height is
                            // not a multiple of 24.
                            var y = (((offset / 8) + k) * 8) + b;
                            var i = (y * bitmapData.Width) + x;
                            var v = false;
                            if (i < dots.Length)
                                v = dots[i];
                            slice |= (byte) ((v ? 1 : 0) << (7 - b));
                        }
                        bw.Write(slice);
                    }
                }
                
                offset += 24;
                // The line feed after each band advances the paper by the 24-dot spacing set
                // above.
                bw.Write((char) 10);
            }
            
            // Line spacing is set back to 30 dots afterwards.
            bw.Write((char) 27);
            bw.Write('3');
            bw.Write((byte) 30);
        }

        /// <summary>
        /// Wraps the logo in ESC @, which resets the printer, and GS V 66 3, the ESC/POS
        /// feed-and-cut command, so the returned bytes form a complete job.
        /// </summary>
        public virtual byte[] GetEpsonBitmap(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                using (var bw = new BinaryWriter(stream))
                {
                    bw.Write((char) 27);
                    bw.Write('@');

                    RenderLogo(bitmap, bw);

                    bw.Write((char) 29);
                    bw.Write('V');
                    bw.Write((char) 66);
                    bw.Write((char) 3);

                    bw.Flush();
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Writes the same bytes GetEpsonBitmap returns into a new file; FileMode.CreateNew makes
        /// it throw if the file already exists.
        /// </summary>
        public virtual void SaveEpsonImage(string FileName, Bitmap bitmap)
        {
            using (FileStream fileStream = new FileStream(FileName, FileMode.CreateNew))
            {
                using (var bw = new BinaryWriter(fileStream))
                {
                    bw.Write((char) 27);
                    bw.Write('@');

                    RenderLogo(bitmap, bw);

                    bw.Write((char) 29);
                    bw.Write('V');
                    bw.Write((char) 66);
                    bw.Write((char) 3);

                    bw.Flush();
                }
                
                fileStream.Close();
            }
        }

        /// <summary>
        /// Resets the printer and sets 24-dot line spacing, sends the file's bytes unchanged, then
        /// sets line spacing with '@' as its value. A missing file sends nothing.
        /// </summary>
        public virtual void PrintEpsonImage(string FileName)
        {
            if (File.Exists(FileName))
            {
                Printer.Send((char) 27);
                Printer.Send('@');
                Printer.Send((char) 27);
                Printer.Send('3');
                Printer.Send((char) 24);

                using (var fileStream = new FileStream(FileName, FileMode.Open))
                {
                    byte[] dataArray = new byte[fileStream.Length];
                    using (var reader = new BinaryReader(fileStream))
                    {
                        fileStream.Seek(0, SeekOrigin.Begin);
                        fileStream.Read(dataArray, 0, (int) fileStream.Length);
                        Printer.Send(dataArray);
                    }
                    
                    fileStream.Close();
                }

                Printer.Send((char) 27);
                Printer.Send('3');
                Printer.Send('@');
            }
        }

        /// <summary>
        /// Does nothing here, so PDF417 commands print nothing unless a driver overrides it.
        /// </summary>
        public virtual void PrintPDF417(string code, int mode, int h, int w, int cols, int rows, int error)
        {
        }
    }
}
