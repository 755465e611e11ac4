/*
 * Window that opens a given URL in a browser control: the URL is stored at construction and loaded
 * only when ShowDialog is called.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;


namespace Wpf.Settings
{
    /// <summary>
    /// Interaction logic for BrowserControl.xaml
    /// </summary>
    public partial class BrowserControl : Window
    {
        private readonly string _url;

        public BrowserControl(string url)
        {
            _url = url;
            InitializeComponent();
        }

        public bool? ShowDialog()
        {
            // Navigation starts before base.ShowDialog, because that call blocks until the window
            // closes.
            _browser.Navigate(_url);
            return base.ShowDialog();
        }
	}
}
