/*
 * Drives the library screen's issues panel and top-stories button through messenger broadcasts
 * instead of direct calls. An open-issue-viewer message shows the panel, and orientation messages
 * move the button. Any mouse press on the control hides the panel and broadcasts requests to leave
 * edit mode and close service windows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.SceReader;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader.Messages;

namespace Wpf.MyLibrary
{
    public partial class MyLibraryView : UserControl
    {
        public MyLibraryView()
        {
            InitializeComponent();
            Messenger.Default.Register<OpenIssueViewerMsg>(this, OnOpenIssueViewer);
            Messenger.Default.Register<ScreenOrientationChangedMsg>(this, OnScreenOrientationChanged);
            MouseDown                       += TapEmulation;
            // The message argument is ignored, so null is enough to apply the starting margin, and
            // the margin fields are already set because field initializers run before the
            // constructor body.
            OnScreenOrientationChanged(null);
        }
        readonly Thickness _landscapeMargin = new Thickness(ScreenDPIResolver.PixToDevIndPix(70), 0, 0, 0);
        /// <summary>
        /// Portrait keeps the same left offset and adds 250 pixels of bottom space, also converted
        /// to device-independent units.
        /// </summary>
        readonly Thickness _portraitMargin  = new Thickness(ScreenDPIResolver.PixToDevIndPix(70), 0, 0, ScreenDPIResolver.PixToDevIndPix(250));

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // This broadcast goes out on every render pass, not only the first.
            Messenger.Default.Send(new CloseSplashScreenMsg());
        }

        private void OnScreenOrientationChanged(ScreenOrientationChangedMsg msg)
        {
            // A work area whose width equals its height gets the portrait margin.
            _topStoriesBtn.Margin = SystemParameters.WorkArea.Width > SystemParameters.WorkArea.Height ? _landscapeMargin : _portraitMargin;
        }

        private void OnOpenIssueViewer(OpenIssueViewerMsg msg)
        {
            _issuesPanel.Visibility = Visibility.Visible;
        }

        void TapEmulation(object sender, MouseButtonEventArgs e)
        {
            CloseMyNewspapersView();
            Messenger.Default.Send(new SetMyLibraryEditModeMsg(false));
            Messenger.Default.Send(new CloseServiceWindowsMsg());
            // Marking the press handled stops it from bubbling on to ancestor elements.
            e.Handled = true;
        }

        public void CloseMyNewspapersView()
        {
            _issuesPanel.Visibility = Visibility.Collapsed;
        }
    }
}
