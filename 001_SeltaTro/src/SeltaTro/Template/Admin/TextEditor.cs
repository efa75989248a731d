// Written in full by issue 8.
namespace SeltaTro.Template.Admin
{
    public class TextEditor : SeltaTro.Controls.PopupPanel
    {
        public string Filename { get; set; }

        public bool AllowRename { get; set; }

        public string Template { get; set; }
    }
}
