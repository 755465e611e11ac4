using System.Windows.Controls;

namespace Wpf.Reading
{
    /// <summary>
    /// Shows the wait message of the SpinnerDataVM it is given as DataContext.
    /// </summary>
    public partial class Spinner : UserControl
    {
        public Spinner()
        {
            InitializeComponent();
        }
    }
}
