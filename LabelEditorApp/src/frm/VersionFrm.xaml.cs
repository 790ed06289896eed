using System.Reflection;
using System.Windows;
using ApplicationUpdater;

namespace LabelEditorApp.frm
{
    /// <summary>
    /// The About box: the program's name and its version as the updater shows it.
    /// </summary>
    public partial class VersionFrm : Window
    {
        public VersionFrm()
        {
            InitializeComponent();
            string product = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>().Product;
            Title = product;
            xProduct.Text = product;
            xVersion.Text = Updater.Instance.ShowVersion;
        }
    }
}
