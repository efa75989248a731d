namespace SeltaTro.Controls
{
    /// <summary>
    /// A PopupPanel that can be a page of the admin dialog. GroupName is the page header and Mode
    /// says who may see it.
    /// </summary>
    public class AdminPanel : PopupPanel
    {
        public string GroupName { get; set; }

        public bool Hidden { get; set; }

        public AdminGroup Mode { get; set; }
    }
}
