// Written in full by issue 8.
using System;

namespace SeltaTro.Template.Admin
{
    public class ReportEditor : SeltaTro.Controls.PopupPanel
    {
        public string Report { get; set; }

        public string SQL { get; set; }

        public string Filter { get; set; }

        public Guid TableId { get; set; }
    }
}
