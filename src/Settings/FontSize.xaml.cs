/*
 * Settings control for font size that only loads its XAML layout and holds no logic.
 */
namespace Wpf.Settings
{
    using System.Windows;
    using System.Windows.Controls;

    using Microsoft.SceReader;

    /// <summary>
    /// Interaction logic for FontSize.xaml
    /// </summary>
    public partial class FontSize : UserControl
    {
        public FontSize()
        {
            this.InitializeComponent();
        }
    }
}
