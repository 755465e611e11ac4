/*
 * Dialog that informs the user about offline mode, closing when OK is clicked.
 */
using System.Windows;

namespace Wpf.Settings
{
  public partial class OfflineModeInfo : Window
  {
    public OfflineModeInfo()
    {
      InitializeComponent();
    }

    private void OkClick(object sender, RoutedEventArgs e)
    {
      Close();
    }
  }
}
