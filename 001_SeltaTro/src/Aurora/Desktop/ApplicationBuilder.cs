// Written in full by issue 9.
using System.Windows.Forms;

namespace Aurora.Desktop
{
    public class ApplicationBuilder : Form
    {
        public void LoadApplication(string Name)
        {
        }
    }
}
