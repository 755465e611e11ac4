/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Wpf.ImageWall
{
    public partial class CountriesFilterControl : UserControl
    {
      
        #region Constructors
        public CountriesFilterControl()
        {
            InitializeComponent();
        }
        #endregion



      
    }
}
