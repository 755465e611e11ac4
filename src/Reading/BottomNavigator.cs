/*
 * Bottom navigation bar for the reading view that holds a section list and a view selector. The
 * owner calls SetControlBar to set the bar's visibility and enabled state for the current bar
 * type, and SetSectionList to fill the list from the view manager's feed content. The two button
 * handlers do not switch views themselves. Each sends a change-section-view message through the
 * MVVM Light default messenger to whatever listens for it.
 */
namespace Wpf.Reading {
    
    
    /// <summary>
    /// BottomNavigator
    /// </summary>
    public partial class BottomNavigator : global::System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Hides the inherited Height and returns the height of the inner body element, which the
        /// constructor has already converted to device-independent units.
        /// </summary>
        public double Height {
            get {
                return _body.Height;
            }
        }
        
        /// <summary>
        /// Constructor for BottomNavigator
        /// </summary>
        public BottomNavigator() {
            this.InitializeComponent();
            // Runs after InitializeComponent, which creates the named elements, and converts the
            // heights set in markup from pixels to device-independent pixels.
            _ctrl.Height = Microsoft.SceReader.ScreenDPIResolver.PixToDevIndPix(_ctrl.Height);
            _body.Height = Microsoft.SceReader.ScreenDPIResolver.PixToDevIndPix(_body.Height);
        }
        
        public void SetSectionList() {
            // Clears the active section before the list is replaced, and passes null as the list
            // when there is no feed content.
            global::Microsoft.SceReader.ServiceProvider.ViewManager.ActiveSection = null;
            sectionview_nav.SetSectionList((global::Microsoft.SceReader.ServiceProvider.ViewManager.DataFeedContent != null) 
                        ? global::Microsoft.SceReader.ServiceProvider.ViewManager.DataFeedContent.Sections
                        : null);
        }
        
        public void SetControlBar(ControlBar type) {
            switch (type) {
                case ControlBar.SectionView:
                // Fall through.
                case ControlBar.PdfView:
                    _viewselector.Visibility = global::System.Windows.Visibility.Visible;
                    this.IsEnabled = true;
                    this.Visibility = global::System.Windows.Visibility.Visible;
                    break;
                    case ControlBar.TopStories:
                    _viewselector.Visibility = global::System.Windows.Visibility.Collapsed;
                    this.IsEnabled = true;
                    this.Visibility = global::System.Windows.Visibility.Visible;
                    break;
                    case ControlBar.Wall:
                    // Fall through.
                    case ControlBar.MyLibrary:
                    this.IsEnabled = false;
                    this.Visibility = global::System.Windows.Visibility.Collapsed;
                    break;
                // Any other bar type leaves the current visibility and enabled state unchanged.
                default:
                    break;
            }
        }
        
        private void PdfViewClick(object sender, global::System.Windows.RoutedEventArgs e) {
            global::GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new global::Microsoft.SceReader.Messages.ChangeSectionViewToMsg(global::Microsoft.SceReader.View.ViewManager.SectionView.BySection));
        }
        
        private void SectionViewClick(object sender, global::System.Windows.RoutedEventArgs e) {
            global::GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new global::Microsoft.SceReader.Messages.ChangeSectionViewToMsg(global::Microsoft.SceReader.View.ViewManager.SectionView.BySectionPdf));
        }
    }
}
