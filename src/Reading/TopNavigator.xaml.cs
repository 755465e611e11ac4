/*
 * Top bar of the reading view, whose buttons and title change with the current screen. The owner
 * calls SetControlBar on each mode change and SetIssueTitle to show an issue name. A
 * ShowCloseStoryButtonMsg received through the default Messenger swaps the close-article and
 * close-app buttons. Clicks do no work here and only send messages for other parts of the app to
 * handle.
 */
namespace Wpf.Reading
{
    using System.Windows;
    using System.Windows.Controls;

    using Microsoft.SceReader;

    using GalaSoft.MvvmLight.Messaging;

    using Microsoft.SceReader.Messages;

    /// <summary>
    /// Interaction logic for TopNavigator.xaml
    /// </summary>
    public partial class TopNavigator : UserControl
    {
        /// <summary>
        /// Hides UserControl.Height and returns the inner body's height, which the constructor has
        /// already converted, not the control's own layout height.
        /// </summary>
        public new double Height
        {
            get { return _body.Height; }
        }

        public TextBlock IssueTitle
        {
            get { return _issue_title; }
        }

        public TopNavigator()
        {
            InitializeComponent();

            // Both heights from the XAML pass through ScreenDPIResolver.PixToDevIndPix once, at
            // construction, so Height reports the converted value.
            _ctrl.Height = ScreenDPIResolver.PixToDevIndPix(_ctrl.Height);
            _body.Height = ScreenDPIResolver.PixToDevIndPix(_body.Height);

            // Stays hidden until SetControlBar picks a mode that shows it.
            _btn_show_mylibrary.Visibility = Visibility.Collapsed;

            // The two close buttons are kept mutually exclusive: showing the close-article button
            // hides the close-app button, and the reverse.
            Messenger.Default.Register<ShowCloseStoryButtonMsg>(this,
                msg =>
                {
                    _btnCloseArticle.Visibility = msg.ShowButton ? Visibility.Visible : Visibility.Collapsed;
                    _btnCloseApp.Visibility = msg.ShowButton ? Visibility.Collapsed : Visibility.Visible;
                });
        }

        public void SetControlBar(ControlBar mode)
        {
            // Every mode change first restores close-app and hides close-article, so a
            // close-article button shown earlier stays hidden until the next
            // ShowCloseStoryButtonMsg.
            _btnCloseArticle.Visibility = Visibility.Collapsed;
            _btnCloseApp.Visibility = Visibility.Visible;
            switch (mode)
            {
                case ControlBar.Wall:
                    _issue_title.Text = "";
                    _btn_show_mylibrary.Visibility = Visibility.Visible;
                    _search.Visibility = Visibility.Visible;
                    _settings.Visibility = Visibility.Visible;

                    break;

                case ControlBar.MyLibrary:
                    _btn_show_mylibrary.Visibility = Visibility.Collapsed;
                    _issue_title.Text = "News Shelf";
                    _search.Visibility = Visibility.Collapsed;
                    _settings.Visibility = Visibility.Visible;
                    break;

                // SectionView and PdfView leave the title text as it was, so a title set through
                // SetIssueTitle stays; an unlisted mode changes only the two close buttons.
                case ControlBar.SectionView:
                    _btn_show_mylibrary.Visibility = Visibility.Visible;
                    _search.Visibility = Visibility.Collapsed;
                    _settings.Visibility = Visibility.Visible;

                    break;

                case ControlBar.PdfView:
                    _btn_show_mylibrary.Visibility = Visibility.Visible;
                    _search.Visibility = Visibility.Collapsed;
                    _settings.Visibility = Visibility.Collapsed;

                    break;

                case ControlBar.TopStories:
                    _btn_show_mylibrary.Visibility = Visibility.Visible;
                    _issue_title.Text = "Top Stories";
                    _search.Visibility = Visibility.Collapsed;
                    _settings.Visibility = Visibility.Visible;

                    break;

                default:
                    break;
            }
        }

        public void SetIssueTitle(string title)
        {
            // Formatting with "{0}" turns a null title into an empty string instead of assigning
            // null.
            this.IssueTitle.Text = string.Format("{0}", title);
        }

        private void ShowMyLibraryClick(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new SwitchToMyLibraryMsg());
        }

        private void MinimizeAppClick(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new MimimizeApplicationMsg());
        }

        private void CloseAppClick(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new CloseApplicationMsg());
        }

        private void CloseArticleClick(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new CloseArticleMsg());
        }
    }
}
