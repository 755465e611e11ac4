/*
 * Runs the reader's main window, switching among the image wall, the personal library, the issue
 * viewer and the PDF view by changing the visibility of named child controls and reconfiguring the
 * control-bar manager to match. Most actions arrive as messages registered with the default
 * messenger in the constructor; the rest are public callbacks for the adapter, covering library
 * changes, issue dates, subscriptions, new versions and purchase confirmation. The adapter is kept
 * in a static field so the static handlers and GetPdfWindow can reach it, so a window must be
 * constructed before they are used. Display-setting changes are debounced through a 50 ms
 * dispatcher timer before the window is resized and the wall refreshed. Most view-switching
 * handlers return at once while SettingsVM.UpgradeRequired is set, which leaves the user on the
 * current screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using Microsoft.SceReader;
using Microsoft.SceReader.Converters;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Events;
using Microsoft.SceReader.Helpers;
using Microsoft.SceReader.Messages;
using Microsoft.SceReader.Newspapers;
using Microsoft.SceReader.View;
using Wpf.ImageWall;
using Wpf.ImageWall.Flags;
using Wpf.ImageWall.Thumbs;
using Wpf.Interop;
using Wpf.Reading;
using Wpf.Reading.Resources;
using Wpf.Settings;
using Wpf.ViewModels;
using ForceNavigate = Microsoft.SceReader.View.ViewManager.ForceNavigate;
using SectionView = Microsoft.SceReader.View.ViewManager.SectionView;

namespace Wpf.UI
{
    /// <summary>
    ///   Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// The five feed addresses are handed as one array to DataFeedVM.DisplayTopStories by
        /// GenerateTopStories, in this order.
        /// </summary>
        private static readonly string[] RSS_FEEDS = new[] {"http://www.newsfeed.example/services/rssnews.ashx?topstories&ccode=us",
            "http://www.newsfeed.example/services/rssnews.ashx?news&ccode=us",
            "http://www.newsfeed.example/services/rssnews.ashx?business&ccode=us",
            "http://www.newsfeed.example/services/rssnews.ashx?sport&ccode=us",
            "http://www.newsfeed.example/services/rssnews.ashx?editorial&ccode=us",
        };

        /// <summary>
        /// Win32 ShowWindow command that minimizes the window; MinimizeApplication sends it with
        /// the handle stored by SetHwnd.
        /// </summary>
        private const uint SW_SHOWMINIMIZED = 2;

        /// <summary>
        /// Debounce timer: SystemEventsDisplaySettingsChanged starts it, and SysTimerTick handles
        /// the pending _event and then stops it, so display changes that arrive while it is running
        /// are handled by a single tick.
        /// </summary>
        private readonly DispatcherTimer _sysTimer = new DispatcherTimer();
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Set by RefreshWall and cleared by SwitchToWall after it rebuilds the custom splash
        /// image, so the splash is regenerated only when the wall has been refreshed since the
        /// previous switch.
        /// </summary>
        private bool _wallIsChanged;
        /// <summary>
        /// Static so that DoDownloading, SetIssueAutodeliveryOnOrOff and GetPdfWindow can use it;
        /// each new MainWindow overwrites it in its constructor.
        /// </summary>
        private static AlvaLinAdapter _adapter;
        private readonly ImageExtractor _imageExtractor;
        private readonly ImageDownloader _imageDownloader;
        private TopSoriesButtonPresenter _topStoriesButtonPresenter;
        private readonly ControlBarManager _ctlBars;
        /// <summary>
        /// Id of the issue last passed to _adapter.OpenIssue. The BySection branch of
        /// ChangeSectionViewTo compares against it, so returning to the same issue only sets the
        /// section instead of reopening it. It starts at 0.
        /// </summary>
        private int _currentIssueId;


        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, uint nCmdShow);

        private readonly string _basePath;
        /// <summary>
        /// Stays IntPtr.Zero until SetHwnd is called, and MinimizeApplication passes whatever value
        /// it holds at that moment.
        /// </summary>
        private IntPtr _mainHwnd;

        /// <summary>
        /// Orientation last seen, taken from the primary screen's width against its height. Equal
        /// sides count as Portrait. Display changes are only acted on when this value flips.
        /// </summary>
        private static ScreenOrientation _screenOrientation;

        /// <summary>
        /// The pending system event SysTimerTick should handle; with None the tick only stops the
        /// timer.
        /// </summary>
        private enum InternalSystemEvents
        {
            None,
            DisplaySettingsChanged
        }
        

        private InternalSystemEvents _event = InternalSystemEvents.None;
        private ThumbDownloader _thumbDownloader;
        private FlagDownloader _flagDownloader;
        private WallThumbnailFileManager _thumbFileManager;
        /// <summary>
        /// Static because InitializeNewspaperFactory is static; its country list is also what the
        /// flag downloader is built from.
        /// </summary>
        private static NewspaperFactory _newspaperFactory;
        /// <summary>
        /// Records whether UpdateControlBarsToZoom last entered full screen, so NavigatedToSection
        /// can restore full screen after leaving the PDF-backed article view.
        /// </summary>
        private PdfViewMode _pdfViewMode;

        public MainWindow(AlvaLinAdapter adapter)
        {
            // Screen dimensions are computed before any other setup, and software-only rendering
            // is applied to the whole process, not just this window.
            ScreenDimensions_.Instance.CalculateDimensions();
            RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;

            _adapter = adapter;
            _wallIsChanged = false;
            // InitializeReaderObjects reads _basePath, so the base path must be fetched before
            // that call.
            _basePath = _adapter.GetBasePath();
            _imageExtractor = new ImageExtractor(adapter);
            _imageDownloader = new ImageDownloader();
            InitializeReaderObjects();
            // These handlers use controls such as _downloader and _spinner that are created by
            // InitializeComponent further down, so they depend on no matching message being sent
            // before that call.
            Messenger.Default.Register<SwitchToWallMsg>(this, SwitchToWall);
            Messenger.Default.Register<SwitchToMyLibraryMsg>(this, msg => SwitchToMyLibrary());
            Messenger.Default.Register<SwitchToSectionViewMsg>(this, SwitchToSectionView);
            Messenger.Default.Register<ChangeSectionViewToMsg>(this, ChangeSectionViewTo);
            Messenger.Default.Register<MimimizeApplicationMsg>(this, MinimizeApplication);
            Messenger.Default.Register<SetFontSizeMsg>(this, msg => SetFontSize(msg.FontSize));
            // Full-screen mode is switched off before the adapter is asked to exit.
            Messenger.Default.Register<CloseApplicationMsg>(this, a =>
                                                                {
                                                                    _adapter.SetFullScreenMode(false);
                                                                    _adapter.Exit();
                                                                });
            Messenger.Default.Register<SetCurrentSectionMsg>(this, NavigatedToSection);
            Messenger.Default.Register<ShowTopStoriesMsg>(this, DisplayTopStories);
            // The spinner is hidden before the blocking message box is shown.
            Messenger.Default.Register<AlertMsg>(this, obj =>
                                                       {
                                                           StopWaiting();
                                                           MessageBox.Show(obj.Msg, obj.Title);
                                                       });
            Messenger.Default.Register<WaitingMsg>(this, Waiting);

            // Opening an issue by message takes the same route as a wall tap, but skips the
            // dialog-mode check in WallIssueSelected.
            Messenger.Default.Register<OpenIssueMsg>(this, obj => LastIssueSelected(obj.CID));
            // The spinner is left showing with "Deleting..."; OnLibraryChanged is one of the
            // places that hides it again.
            Messenger.Default.Register<DeleteIssueMsg>(this, obj =>
                                                             {
                                                                 StartWaiting("Deleting...");
                                                                 _adapter.DeleteIssue(obj.Id);
                                                             });

            Messenger.Default.Register<CloseServiceWindowsMsg>(this, CloseServiceWindows);
            Messenger.Default.Register<DisplayDownloadWindowMsg>(this, obj =>
                                                                        {
                                                                            _downloader.DataContext = obj.Data;
                                                                            _downloader.Display();
                                                                       });

            Messenger.Default.Register<DoDownloadingMsg>(this, DoDownloading);
            Messenger.Default.Register<DoAutodeliveryOnOrOff>(this, SetIssueAutodeliveryOnOrOff);
            Messenger.Default.Register<CloseSplashScreenMsg>(this, obj => _adapter.HideSplashWindow());
            // Both filter messages resolve to FilterWall overloads, which load thumbnails for the
            // matching ids and refresh the wall.
            Messenger.Default.Register<LanguageSelectedMsg>(this, FilterWall);
            Messenger.Default.Register<CountrySelectedMsg>(this, FilterWall);
            InitializeComponent();
            // _wall, _issueViewer and the other named controls exist only after
            // InitializeComponent, so event wiring has to follow it.
            Loaded += MainWindowLoaded;
            _wall.Wall.IssueSelected += WallIssueSelected;
            // The globe always takes the wall's current visibility, so it shows and hides together
            // with the wall.
            _wall.IsVisibleChanged += (o, args) =>
                                        {
                                            _globe.Visibility = _wall.Visibility;
                                        };
            // A tap on empty wall space closes every service window, including the download dialog
            // and the library, and resets the search box.
            _wall.Wall.TapInBlankArea += delegate
                                         {
                                             CloseServiceWindows(CloseBehaviour.CloseWindow,
                                                                 CloseBehaviour.CloseWindow,
                                                                 ResetSearchTextBox.Reset);
                                         };

            // The lambda reads _ctlBars only when a double tap fires, so assigning the field on
            // the next line is early enough.
            _issueViewer.DoubleTap += (o, args) => _ctlBars.ToggleNavigationBars();
            _ctlBars = new ControlBarManager(_top_nv, _bottom_nv);

            // The 50 ms interval is the debounce window used for display-setting changes.
            _sysTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
            _sysTimer.Tick += SysTimerTick;
            RssCache.CleanupCache();

            _topStoriesButtonPresenter = new TopSoriesButtonPresenter(_basePath);
            SystemEvents.DisplaySettingsChanged += SystemEventsDisplaySettingsChanged;

            DataContext = null; //do not apply the nav bars parent object data context to this window - otherwise we will not be able to refresh it
        }

        private static void SetFontSize(FontSizes fontSize)
        {
            Wpf.Reading.Resources.FontSize.Instance.SetFontSize(fontSize);
        }
        
        private void CloseServiceWindows(CloseServiceWindowsMsg msg)
        {
            CloseServiceWindows(msg.CloseDownloadDialog, msg.CloseMyLibrary, msg.ResetSearchTextBox);
        }

        /// <summary>
        /// The updates panel is not simply closed: it stays visible while an upgrade is required,
        /// so the user cannot dismiss it. Closing the download dialog also hides the spinner.
        /// KeepAlive leaves the download dialog or the library exactly as it is.
        /// </summary>
        private void CloseServiceWindows(CloseBehaviour closeDownloadDialog, CloseBehaviour closeMyLibrary, ResetSearchTextBox resetSearchTextBox)
        {
            if (resetSearchTextBox == ResetSearchTextBox.Reset)
            {
                Messenger.Default.Send(new UnfocusSearchBoxMsg());
            }
            _authorization.Visibility = Visibility.Collapsed;
            _updates.Visibility = VMLocator.Instance.SettingsVM.UpgradeRequired ? Visibility.Visible : Visibility.Collapsed;
            _about.Visibility = Visibility.Collapsed;
            _fontSize.Visibility = Visibility.Collapsed;
            _filterWindow.Visibility = Visibility.Collapsed;
            _settings.Visibility = Visibility.Collapsed;
            _ctlBars.CloseSearchResultsWindow();
            if (closeDownloadDialog == CloseBehaviour.CloseWindow)
            {
                _downloader.Visibility = Visibility.Collapsed;
                StopWaiting();
            }
            if (closeMyLibrary == CloseBehaviour.CloseWindow)
            {
                _myLibraryView.CloseMyNewspapersView();
            }
        }

        /// <summary>
        /// Called once the window has loaded. Zoom 0 leaves full screen and shows the bars, then
        /// the view models receive the adapter and the starting orientation is recorded. The
        /// library opens if it has items, otherwise the wall. On first load _wallIsChanged is still
        /// false, so SwitchToWall does not rebuild the splash; RefreshWall then sets the flag, so
        /// the next switch to the wall does.
        /// </summary>
        private void MainWindowLoaded(object sender, RoutedEventArgs e)
        {
            UpdateControlBarsToZoom(0);
            VMLocator.Instance.AuthorizationDataVM.Init(_adapter);
            VMLocator.Instance.SettingsVM.Init(_adapter, _authorization, _updates, _about, _fontSize);
            _screenOrientation = SystemParameters.PrimaryScreenWidth > SystemParameters.PrimaryScreenHeight ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;
            ContentDimensions.Instance.SetContentDimensions();
            MyLibraryVM.Instance.Init(_adapter);
            if (MyLibraryVM.Instance.Items.Count > 0)
            {
                SwitchToMyLibrary();
            }
            else
            {
                SwitchToWall(null);
            }
            RefreshWall();
        }

        private void SwitchToWall(SwitchToWallMsg msg)
        {
            if (VMLocator.Instance.SettingsVM.UpgradeRequired)
            {
                return;
            }
            // The wall is made visible and every other main view is hidden; service windows are
            // left as they are.
            _issueViewer.Visibility = Visibility.Collapsed;
            _myLibraryView.Visibility = Visibility.Collapsed;
            _pdfView.Visibility = Visibility.Collapsed;
            _wall.Visibility = Visibility.Visible;
            _ctlBars.SetControlBar(ControlBar.Wall);
            _ctlBars.ShowControls();
            Messenger.Default.Send(new WaitingMsg(false));
            if (_wallIsChanged)
            {
                // The splash image is generated from the wall as it currently looks, and only
                // after a refresh has marked it changed.
                ImageHelper.GenerateCustomSplashImage(_wall, _basePath);
                _wallIsChanged = false;
            }
        }

        private void SwitchToSectionView(SwitchToSectionViewMsg msg)
        {
            if (VMLocator.Instance.SettingsVM.UpgradeRequired)
            {
                return;
            }
            // For issue id "123" this yields <base>\smart\123\layout.xml and <base>\cache\123.pdn;
            // both directories are set before the viewer is initialized with the same id.
            var xmlPath = Path.Combine(_basePath, "smart", msg.IssueId, "layout.xml");
            var pdnPath = Path.Combine(_basePath, "cache", msg.IssueId + ".pdn");
            SceReaderSettings.Instance.SetDirectories(xmlPath, pdnPath);

            // The issue's local cache is cleared each time the section view is entered.
            new LocalIssueStorage(msg.IssueId).ClearCache();
            _issueViewer.Initialize(msg.IssueId);
            _ctlBars.SetSectionList();

            // A null title leaves whatever title the control bar already shows.
            if (msg.IssueTitle != null)
            {
                _ctlBars.SetIssueTitle(msg.IssueTitle);
            }

            // Leaves full screen and always ends in BySection, the mode that shows _pdfView.
            UpdateControlBarsToZoom(0);
            ChangeSectionViewTo(new ChangeSectionViewToMsg(SectionView.BySection));
            Messenger.Default.Send(new WaitingMsg(false));
        }

        public void SwitchToMyLibrary()
        {
            if (VMLocator.Instance.SettingsVM.UpgradeRequired)
            {
                return;
            }
            // Closes all service windows first, then shows only the library under a fixed bar
            // title.
            CloseServiceWindows(CloseBehaviour.CloseWindow, CloseBehaviour.CloseWindow, ResetSearchTextBox.Reset);
            _wall.Visibility = Visibility.Collapsed;
            _issueViewer.Visibility = Visibility.Collapsed;
            _pdfView.Visibility = Visibility.Collapsed;
            _myLibraryView.Visibility = Visibility.Visible;
            _ctlBars.SetControlBar(ControlBar.MyLibrary);
            _ctlBars.SetIssueTitle("AlvaLin");
            _ctlBars.ShowControls();
            // Announces the library change and stops both article and index snapshot generation.
            Messenger.Default.Send(new MyLibraryChangedMsg());
            Messenger.Default.Send(new WaitingMsg(false));
            Messenger.Default.Send(new StoptArticleSnapshotGenerationMsg());
            Messenger.Default.Send(new StopIndexSnapshotGenerationMsg());
        }

        private void DisplayTopStories(ShowTopStoriesMsg msg)
        {
            if (VMLocator.Instance.SettingsVM.UpgradeRequired)
            {
                return;
            }
            CloseServiceWindows(CloseBehaviour.CloseWindow, CloseBehaviour.CloseWindow, ResetSearchTextBox.Reset);

            // If the feeds cannot be fetched, the spinner is dismissed and the current view is
            // left unchanged.
            var wasSuccess = GenerateTopStories(VMLocator.Instance.DataFeedVM);
            if (!wasSuccess)
            {
                Messenger.Default.Send(new WaitingMsg(false));
                return;
            }
            // On success the section list is rebuilt before switching to the TopStories view.
            _ctlBars.SetSectionList();
            ChangeSectionViewTo(new ChangeSectionViewToMsg(SectionView.TopStories));
            _ctlBars.SetControlBar(ControlBar.TopStories);
            _ctlBars.ShowControls();
        }

        /// <summary>
        /// Returns false only when a WebException escapes DisplayTopStories; any other exception
        /// propagates to the caller. On the UI thread the offline dialog is shown modally before
        /// returning. From any other thread it is queued at Background priority, so false is
        /// returned without waiting for it.
        /// </summary>
        private bool GenerateTopStories(DataFeedVM datafeed)
        {
            try
            {
                datafeed.DisplayTopStories(RSS_FEEDS);
            }
            catch (System.Net.WebException)
            {
                if (Dispatcher.CheckAccess())
                {
                    var offlineInfo = new OfflineModeInfo();
                    offlineInfo.ShowDialog();
                }
                else
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var winfo = new OfflineModeInfo();
                        winfo.ShowDialog();
                    }), DispatcherPriority.Background);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// BySection shows _pdfView, while BySectionPdf and TopStories show _issueViewer. The wall
        /// and library are hidden in every case. A view value with no case here hides them and
        /// changes nothing else.
        /// </summary>
        private void ChangeSectionViewTo(ChangeSectionViewToMsg msg)
        {
            if (VMLocator.Instance.SettingsVM.UpgradeRequired)
            {
                return;
            }
            _wall.Visibility = Visibility.Collapsed;
            _myLibraryView.Visibility = Visibility.Collapsed;
            switch (msg.NextView)
            {
                case SectionView.BySection:
                    _issueViewer.Visibility = Visibility.Collapsed;
                    _pdfView.Visibility = Visibility.Visible;
                    ServiceProvider.ViewManager.CurrentViewMode = SectionView.BySection;
                    _ctlBars.SetControlBar(ControlBar.PdfView);
                    _ctlBars.ShowControls();
                    // The top-bar margin and visible area are broadcast only after the PDF control
                    // bar is set and shown, so they reflect that bar.
                    Messenger.Default.Send(new VisibleAreaChangedMsg(_ctlBars.GetTopBarMargin(), _ctlBars.GetVisibleArea()));
                    // Example: after issue 42 has been opened, switching back to issue 42 skips
                    // OpenIssue and only calls SetIssueSection.
                    if (_currentIssueId != _issueViewer.MagazinId)
                    {
                        _adapter.OpenIssue(_issueViewer.MagazinId);
                        _currentIssueId = _issueViewer.MagazinId;
                    }
                    // Non-smart issues are always positioned at section 0.
                    _adapter.SetIssueSection(_issueViewer.IsSmart ? _issueViewer.GetCurrentSectionIndex() : 0);
                    break;
                case SectionView.BySectionPdf:
                    _pdfView.Visibility = Visibility.Collapsed;
                    _issueViewer.Visibility = Visibility.Visible;
                    ServiceProvider.ViewManager.CurrentViewMode = msg.NextView;
                    _ctlBars.SetControlBar(ControlBar.SectionView);
                    _ctlBars.ShowControls();
                    break;
                case SectionView.TopStories:
                    _pdfView.Visibility = Visibility.Collapsed;
                    _issueViewer.Visibility = Visibility.Visible;
                    // The PDF panel is hidden and its page targets cleared before navigating to
                    // the section selected in the control bar, without forcing navigation.
                    _issueViewer.SetPdfPanelVisibility(Visibility.Collapsed, null, null);
                    ServiceProvider.ViewManager.NavigateToSection(_ctlBars.GetSelectedSectionIndex(), ForceNavigate.None);
                    ServiceProvider.ViewManager.CurrentViewMode = SectionView.TopStories;
                    _ctlBars.SetControlBar(ControlBar.SectionView);
                    _ctlBars.ShowControls();
                    break;
            }
        }

        /// <summary>
        /// Only a change between landscape and portrait goes further. The new orientation is
        /// recorded even when the timer is already running, and the pending tick then works from
        /// the current work area.
        /// </summary>
        [SecurityCritical]
        void SystemEventsDisplaySettingsChanged(object sender, EventArgs e)
        {
            var orientation = SystemParameters.PrimaryScreenWidth > SystemParameters.PrimaryScreenHeight ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;
            if (orientation == _screenOrientation)
            {
                return;
            }
            _screenOrientation = orientation;
            if (_sysTimer.IsEnabled)
            {
                return;
            }
            _event = InternalSystemEvents.DisplaySettingsChanged;
            _sysTimer.Start();
        }

        /// <summary>
        /// Converts the work area from device-independent units to pixels and resizes the main
        /// window through the adapter. It then recomputes content dimensions, refreshes the wall
        /// and broadcasts the orientation change and the new visible area, in that order. Whatever
        /// the event, it ends by clearing _event and stopping the timer.
        /// </summary>
        private void SysTimerTick(object sender, EventArgs e)
        {
            switch (_event)
            {
                case InternalSystemEvents.DisplaySettingsChanged:
                    Thread.BeginCriticalRegion();
                    var screenWidth = (int) ScreenDPIResolver.DevIndPixToPix(SystemParameters.WorkArea.Width);
                    var screenHeight = (int) ScreenDPIResolver.DevIndPixToPix(SystemParameters.WorkArea.Height);
                    _adapter.AdjustMainWindowSize(screenWidth, screenHeight);
                    ContentDimensions.Instance.SetContentDimensions();
                    RefreshWall();
                    Messenger.Default.Send(new ScreenOrientationChangedMsg());
                    Messenger.Default.Send(new VisibleAreaChangedMsg(_ctlBars.GetTopBarMargin(), _ctlBars.GetVisibleArea()));
                    Thread.EndCriticalRegion();
                    break;
            }
            _event = InternalSystemEvents.None;
            _sysTimer.Stop();
        }
        
        /// <summary>
        /// Besides refreshing, this marks the wall changed so the next SwitchToWall regenerates the
        /// splash image.
        /// </summary>
        private void RefreshWall()
        {
            _wall.Refresh();
            _wallIsChanged = true;
        }

        /// <summary>
        /// Order matters here. Directories are created before the manager's ids are read, and the
        /// newspaper factory exists before the flag downloader asks it for countries. The same
        /// thumbnail set is shared by the downloader and the provider. ContentDimensions.BasePath
        /// is set before it is used to build the &lt;base&gt;\Images\Flags path.
        /// </summary>
        private void InitializeReaderObjects()
        {
            _thumbFileManager = new WallThumbnailFileManager(_basePath);
            _thumbFileManager.CreateDirectories();

            InitializeNewspaperFactory(_basePath);
            var thumbReg = new ThumbnailRegistry();
            var tns = thumbReg.CreateThumbnailsFromLargeAndSmall(_thumbFileManager.Cids());

            _thumbDownloader = new ThumbDownloader(_thumbFileManager.ImagesPath, tns);
            var tnp = new ThumbnailProvider(tns, _thumbFileManager.ImagesPath);

            VMLocator.Instance.SetImageWallVM(new ImageWallVM(tnp, _basePath));
            ContentDimensions.Instance.BasePath = _basePath;
            VMLocator.Instance.SetThumbNailFileManager(_thumbFileManager);
            VMLocator.Instance.SetThumbDownloader(_thumbDownloader);
            _flagDownloader = new FlagDownloader(Path.Combine(ContentDimensions.Instance.BasePath, "Images", "Flags"), _newspaperFactory.GetAllCountries().Select(o => o.Key));
            _flagDownloader.UpdateAllFlags();
        }

        /// <summary>
        /// Builds the factory and its registry from the base path, then publishes both through
        /// VMLocator for other view models.
        /// </summary>
        private static void InitializeNewspaperFactory(string basePath)
        {
            _newspaperFactory = new NewspaperFactory();
            _newspaperFactory.CreateNdRegistry(basePath);
            VMLocator.Instance.SetNewspaperFactory(_newspaperFactory);
            VMLocator.Instance.SetNdRegistry(_newspaperFactory.NdRegistry);
        }

        /// <summary>
        /// While the download dialog, filter window, search results or settings are open, a wall
        /// tap only closes them. Otherwise the download dialog is kept, the library is closed and
        /// the issue is opened.
        /// </summary>
        private void WallIssueSelected(object sender, IssueSelectedEventArgs e)
        {
            //If we are in the dialog mode - don't let user interact with the wall
            if (_downloader.Visibility == Visibility.Visible || _filterWindow.Visibility == Visibility.Visible || _ctlBars.IsSearchResultsWindowVisible() || _settings.Visibility == Visibility.Visible)
            {
                CloseServiceWindows(CloseBehaviour.CloseWindow, CloseBehaviour.CloseWindow, ResetSearchTextBox.Reset);
                return;
            }

            CloseServiceWindows(CloseBehaviour.KeepAlive, CloseBehaviour.CloseWindow, ResetSearchTextBox.Reset);
            LastIssueSelected(e.Id);
        }

        /// <summary>
        /// In offline mode a modal notice is shown and nothing else happens. Otherwise the spinner
        /// shows the default text, blackout dates are reset, and the download view model is
        /// initialized with the id.
        /// </summary>
        private void LastIssueSelected(string id)
        {
            if (_adapter.IsOfflineMode())
            {
                var offlineModeInfo = new OfflineModeInfo();
                offlineModeInfo.ShowDialog();
                return;
            }

            StartWaiting();
            _downloader.ResetBlackOutDates();
            VMLocator.Instance.DownloadDataVM.Init(id);
        }

        private static void DoDownloading(DoDownloadingMsg msg)
        {
            // The CID must parse as an unsigned integer; otherwise uint.Parse throws before the
            // adapter is called. An empty string is passed as the second argument.
            _adapter.DownloadIssue(uint.Parse(msg.CID), "", msg.Date);
        }

        private static void SetIssueAutodeliveryOnOrOff(DoAutodeliveryOnOrOff msg)
        {
            // Same parsing rule for the CID as in DoDownloading.
            _adapter.SetIssueAutodeliveryOnOrOff(uint.Parse(msg.CID), msg.AutoDelivery);
        }


        private void MinimizeApplication(MimimizeApplicationMsg mimimizeApplicationMsg)
        {
            ShowWindow(_mainHwnd, SW_SHOWMINIMIZED);
        }

        /// <summary>
        /// In BySectionPdf the view is moved to BySection, which always shows the bars, and full
        /// screen is then re-entered if it was active before. In BySection only the adapter's
        /// section is updated. Any other mode ignores the message.
        /// </summary>
        private void NavigatedToSection(SetCurrentSectionMsg msg)
        {
            switch (ServiceProvider.ViewManager.CurrentViewMode)
            {
                case SectionView.BySectionPdf:
                    ChangeSectionViewTo(new ChangeSectionViewToMsg(SectionView.BySection));
                    if (_pdfViewMode == PdfViewMode.FullScreen)
                    {
                        UpdateControlBarsToZoom(1);
                    }
                    break;
                case SectionView.BySection:
                    _adapter.SetIssueSection(msg.SectionId);
                    break;
            }
        }

        public static IntPtr GetPdfWindow()
        {
            // Whatever the adapter returns is cast to a window handle.
            return (IntPtr) _adapter.GetPdfWinHandle();
        }

        /// <remarks>
        ///   Uses <see cref = "AlvaLinAdapter.ShowAuthorizationDialogUsed" />
        /// </remarks>
        public void ProcessAuthorizationDialog()
        {
            VMLocator.Instance.SettingsVM.RunAuthorizationDialog();
        }

        public void SetHwnd(IntPtr hwnd)
        {
            _mainHwnd = hwnd;
        }

        private enum PdfViewMode
        {
            Normal,
            FullScreen
        }

        public void PdfViewPageChanged(int page)
        {
            // A negative index means the page belongs to no section, so no message is sent.
            var sectionIndex = IssueViewer.GetSectionIndexByPageNumber(page);
            if (sectionIndex >= 0)
            {
                Messenger.Default.Send(new ExtSectionChangedMsg(sectionIndex));
            }
        }

        public void DisplayArticleView(ArticleInfo data)
        {
            // Articles whose Guid is not in the current data-feed store are ignored.
            if (!ServiceProvider.ViewManager.DataFeedContent.GuidStore.ContainsKey(data.Guid))
            {
                return;
            }
            _adapter.SetFullScreenMode(false);
            _ctlBars.ShowControls();
            var issueId = _issueViewer.MagazinId.ToString();
            // The same <base>\cache\<id>.pdn path used by SwitchToSectionView, searched here as a
            // directory of page images.
            var pdnPath = Path.Combine(_basePath, "cache", issueId + ".pdn");
            // Pages are shown as a two-page spread, with even indexes on the left. Example:
            // PageIndex 4 looks for "04_*.jpg" on the left and "05_*.jpg" on the right, and
            // PageIndex 7 looks for "06_*.jpg" and "07_*.jpg".
            var isLeftPage = data.PageIndex % 2 == 0;

            string[] leftPages, rightPages;
            // D2 pads to at least two digits, so 3 becomes "03" and 123 stays "123"; the first
            // matching file is used.
            var pageName = string.Format("{0:D2}_*.jpg", data.PageIndex);
            string pdfTargetLeft = null, pdfTargetRight = null;

            if (isLeftPage)
            {
                leftPages = Directory.GetFiles(pdnPath, pageName);
                if (leftPages.Length > 0)
                {
                    pdfTargetLeft = leftPages[0];
                }

                var nextPageName = string.Format("{0:D2}_*.jpg", (data.PageIndex + 1));
                rightPages = Directory.GetFiles(pdnPath, nextPageName);
                if (rightPages.Length > 0)
                {
                    pdfTargetRight = rightPages[0];
                }
            }
            else
            {
                // Page 1 has no left partner, so its spread keeps the left side null.
                if (data.PageIndex != 1)
                {
                    var previousPageName = string.Format("{0:D2}_*.jpg", (data.PageIndex - 1));
                    leftPages = Directory.GetFiles(pdnPath, previousPageName);
                    if (leftPages.Length > 0)
                    {
                        pdfTargetLeft = leftPages[0];
                    }
                }

                rightPages = Directory.GetFiles(pdnPath, pageName);
                if (rightPages.Length > 0)
                {
                    pdfTargetRight = rightPages[0];
                }
            }
            
            // A side with no matching file stays null when passed to the panel. The view switches
            // to BySectionPdf before navigating to the story.
            _issueViewer.SetPdfPanelVisibility(Visibility.Visible, pdfTargetLeft, pdfTargetRight);
            ChangeSectionViewTo(new ChangeSectionViewToMsg(SectionView.BySectionPdf));
            ServiceProvider.ViewManager.NavigateToStory(data.Guid);
        }

        /// <summary>
        /// Any positive zoom enters full screen and hides the bars, allowing for the taskbar
        /// height. Zero or a negative zoom leaves full screen and shows the bars. _pdfViewMode
        /// records the result for NavigatedToSection.
        /// </summary>
        public void UpdateControlBarsToZoom(int zoom)
        {
            if (zoom > 0)
            {
                _adapter.SetFullScreenMode(true);
                _ctlBars.HideControls(ScreenHelper.GetTaskBarHeight());
                _pdfViewMode = PdfViewMode.FullScreen;
            }
            else
            {
                _adapter.SetFullScreenMode(false);
                _ctlBars.ShowControls();
                _pdfViewMode = PdfViewMode.Normal;
            }
        }

        /// <remarks>
        ///   Uses <see cref = "AlvaLinAdapter.ShowErrorUsed" />
        /// </remarks>
        public void SendAlertMessage(string title, string message)
        {
            Messenger.Default.Send(new AlertMsg(title, message));
        }

        public void OnLibraryChanged()
        {
            Messenger.Default.Send(new MyLibraryChangedMsg());
            // Hides the spinner, for example after a delete has started it.
            StopWaiting();
        }

        public void OnGotIssueDates(ParamInfo data)
        {
            VMLocator.Instance.DownloadDataVM.UpdateAvailableDates(data.value);
        }

        public void OnCidSubs(int autodelivery)
        {
            // Any non-zero value means auto-delivery is on.
            VMLocator.Instance.DownloadDataVM.UpdateAutoDelivery(autodelivery != 0);
        }

        public void OnNewVersionAvailable(int mandatory)
        {
            VMLocator.Instance.SettingsVM.NewVersionAvailable = true;
            // A non-zero value marks the upgrade as mandatory, which makes most view-switching
            // handlers return without acting.
            VMLocator.Instance.SettingsVM.UpgradeRequired = mandatory != 0;
            VMLocator.Instance.SettingsVM.ShowUpdatesReadyDialog();
        }
        public void UpdateIsReadyToInstall()
        {
            VMLocator.Instance.SettingsVM.CheckUpdatesCmd.Execute(null);
        }


        /// <summary>
        /// Copies the plan details into the shared view model and shows a modal dialog. It returns
        /// 1 only when the dialog result is true; false or null both return 0.
        /// </summary>
        public int OnPurchaseConfirmation(PurchaseConfirmationInfo data)
        {
            PurchaseConfirmationVM vm = VMLocator.Instance.PurchaseConfirmationVM;
            vm.SubscriptionPlan = data.subscription_plan;
            vm.RemainingFreeCredits = data.remaining_free_credits;
            vm.AdditionalNewspaperPrice = data.additional_newspaper_price;

            var dialog = new PurchaseConfirmation();
            var confirmed = dialog.ShowDialog() ?? false;
            if (!confirmed)
            {
                return 0;
            }
            return 1;
        }

        private void Waiting(WaitingMsg msg)
        {
            if (msg.ShowText)
            {
                StartWaiting(msg.Text);
            }
            else
            {
                StopWaiting();
            }
        }

        /// <summary>
        /// An empty message falls back to "Loading..."; each call replaces the spinner's data
        /// context.
        /// </summary>
        private void StartWaiting(string message = "")
        {
            _spinner.DataContext = message == "" ? new SpinnerDataVM("Loading...") : new SpinnerDataVM(message);
            _spinner.Visibility = Visibility.Visible;
        }

        private void StopWaiting()
        {
            _spinner.Visibility = Visibility.Collapsed;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Requires exactly Control with no other modifier. Ctrl+S asks the adapter to switch
            // views and marks the key handled; any other key goes to the base handler.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                switch (e.Key)
                {
                    case Key.S:
                        _adapter.SwitchToMfcView();
                        e.Handled = true;
                        break;
                }
            }
            if (!e.Handled)
            {
                base.OnKeyDown(e);
            }
        }

        private void ShowFilterWindowClick(object sender, RoutedEventArgs e)
        {
            // All service windows are closed first, so the filter window is the only one open.
            CloseServiceWindows(CloseBehaviour.CloseWindow, CloseBehaviour.CloseWindow, ResetSearchTextBox.Reset);
            _filterWindow.Visibility = Visibility.Visible;
        }

        
        private void FilterWall(LanguageSelectedMsg msg)
        {
            DisplayOnWall(WallThumbnailFileManager.CidsByLanguage(msg.Language));
        }

        private void FilterWall(CountrySelectedMsg msg)
        {
            DisplayOnWall(WallThumbnailFileManager.CidsByCountry(msg.Country));
        }

        /// <summary>
        /// Builds thumbnails for the given ids, inserts them into the wall's existing provider, and
        /// refreshes the wall, which also flags the splash for regeneration.
        /// </summary>
        private void DisplayOnWall(IEnumerable<string> thumbs)
        {
            var thumbReg = new ThumbnailRegistry();
            var tns = thumbReg.CreateThumbnailsFromCids(thumbs);
            VMLocator.Instance.ImageWallVM.ThumbnailProvider.InsertRange(tns);
            RefreshWall();
        }
    }
}
