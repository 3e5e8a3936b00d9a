/*
 * Builds the About dialog's controls, then fills its two labels with the application's product
 * name and version.
 */
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    public partial class AboutBox1 : Form
    {
        public AboutBox1()
        {
            InitializeComponent();
            labelProductName.Text = Application.ProductName;
            labelVersion.Text = "Version " + Application.ProductVersion;
        }
    }
}
