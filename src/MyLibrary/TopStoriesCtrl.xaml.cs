using System.Windows.Controls;

namespace Wpf.MyLibrary
{
    /// <summary>
    /// The top-stories button of the library; its DataContext is MyLibraryVM.
    /// </summary>
    public partial class TopStoriesCtrl : UserControl
    {
        public TopStoriesCtrl()
        {
            InitializeComponent();
        }
    }
}
