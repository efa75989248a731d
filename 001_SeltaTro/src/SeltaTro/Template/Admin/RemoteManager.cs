// Written in full by issue 8.
namespace SeltaTro.Template.Admin
{
    public class RemoteManager : SeltaTro.Controls.PopupPanel
    {
    }
}
