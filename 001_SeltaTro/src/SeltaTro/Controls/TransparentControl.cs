/*
 * A base control that paints its background in its own BackColor, resolving the default
 * Transparent to the parent's BackColor. It also has helpers that copy the parent's painted
 * background into the control and load embedded PNG bytes. Its BackColor hides Control.BackColor
 * and keeps its own field, so the two can differ. Code reading BackColor through this type or a
 * derived type gets this field, while code holding a plain Control gets the base value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace SeltaTro.Controls
{
    public class TransparentControl : Control
    {
        #region Private Variables

        private System.ComponentModel.IContainer components;

        Color _BackColor = Color.Transparent;

        #endregion Private Variables

        #region Public Properties

        /// <summary>
        /// Refresh repaints immediately after every set, rather than waiting for the next paint
        /// cycle.
        /// </summary>
        public new Color BackColor
        {
            get
            {
                return _BackColor;
            }
            set
            {
                _BackColor = value;
                Refresh();
            }
        }

        #endregion Public Properties

        #region Public Methods

        public TransparentControl()
        {
            InitializeComponent();
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Transparent resolves to Parent.BackColor. If the clear throws, for instance when there
        /// is no Parent, the base background painting is used instead.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            try
            {
                if (BackColor == Color.Transparent)
                {
                    e.Graphics.Clear(Parent.BackColor);
                }
                else
                {
                    e.Graphics.Clear(BackColor);
                }
            }
            catch
            {
                base.OnPaintBackground(e);
            }
        }

        /// <summary>
        /// The resource name is the manifest module name without its extension, then "Images.",
        /// then name. Path.ChangeExtension with an empty extension keeps the dot, so module App.exe
        /// with name logo.png gives App.Images.logo.png. The assembly searched is that of the
        /// containing form's type, so the control must sit on a form. An empty name or a missing
        /// resource throws.
        /// </summary>
        protected byte[] LoadPngFromResource(string name)
        {
            // load an embedded image from Images folder.
            if (string.IsNullOrEmpty(name))
            {
                throw new Exception("Missing image name");
            }
            Assembly ThisAssembly = FindForm().GetType().Assembly;
            string ImageName = string.Format("{0}Images.{1}", Path.ChangeExtension(ThisAssembly.ManifestModule.Name, ""), name);
            using (Stream s = ThisAssembly.GetManifestResourceStream(ImageName))
            {
                if (s == null)
                {
                    throw new Exception(string.Format("Image '{0}' not found", name));
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    s.CopyTo(ms);
                    return ms.ToArray();
                }
            }
        }

        #endregion Protected Methods

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        #region Draw Background

        /// <summary>
        /// Returns a bitmap the size of the parent, which the caller must dispose, or null when
        /// there is no parent. A Form parent yields a plain fill of its BackColor. Any other parent
        /// has its non-public OnPaintBackground found by reflection and run into the bitmap; if
        /// none is found, the bitmap stays blank.
        /// </summary>
        protected virtual Bitmap GetBackground()
        {
            if (Parent == null)
            {
                return null;
            }
            Type T = Parent.GetType();
            Bitmap BackImage = new Bitmap(Parent.Width, Parent.Height);
            if (typeof(Form).IsAssignableFrom(T))
            {
                using (Graphics g = Graphics.FromImage(BackImage))
                {
                    g.Clear(Parent.BackColor);
                }
            }
            else
            {
                MethodInfo MI = T.GetMethod("OnPaintBackground", BindingFlags.NonPublic | BindingFlags.Instance);
                if (MI != null)
                {
                    using (Graphics g = Graphics.FromImage(BackImage))
                    {
                        PaintEventArgs p = new PaintEventArgs(g, new Rectangle(1, 1, Parent.Width, Parent.Height));
                        MI.Invoke(Parent, new object[] { p });
                    }
                }
            }

            return BackImage;
        }

        /// <summary>
        /// Copies the part of the parent image behind the control, located by its bounds in parent
        /// coordinates, onto the client area. Example: a 100 by 40 control at (20, 30) takes source
        /// Rectangle(20, 30, 100, 40).
        /// </summary>
        protected virtual void DrawBackground(Graphics g)
        {
            Bitmap BackImage = GetBackground();
            try
            {
                if (BackImage != null)
                {
                    g.DrawImage(BackImage, ClientRectangle, new Rectangle(Left, Top, Width, Height), GraphicsUnit.Pixel);
                }
            }
            finally
            {
                if (BackImage != null)
                {
                    BackImage.Dispose();
                }
            }
        }

        #endregion Draw Background

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion Dispose

        #region Designer generated code

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion Designer generated code
    }
}
