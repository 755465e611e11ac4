/*
 * Supplies the state of the My Library screen through a singleton view model. Once Init receives
 * the adapter, it reloads the library and maps each entry to a LibraryItem with a cached or
 * fallback thumbnail. It exposes the thumbnails of the first two items and the status of the
 * first. Commands answer user actions by sending messenger messages to close windows, open or
 * delete issues, switch to the wall and toggle edit mode. All commands except About are disabled
 * while the settings report that an upgrade is required. A one-second timer keeps reloading while
 * any issue is below status 100 and a few times after, and a 300 ms timer delays the top-stories
 * message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader;
using Microsoft.SceReader.Messages;
using Microsoft.SceReader.Newspapers;
using Wpf.ImageWall.Thumbs;

namespace Wpf.ViewModels
{
    /// <summary>
    /// Possible combinations:
    /// EditModeVisibility is Visible, has Save button - reload my library at any moment
    /// EditModeVisibility is Collapsed, has Edit button - reload my library at any moment, if user not pressed something
    /// </summary>
    public class MyLibraryVM : INotifyPropertyChanged
    {
        /// <summary>
        /// The number of further one-second reloads allowed once no unfinished issue restarts the
        /// timer; see UpdateLibrary.
        /// </summary>
        private const int ExtraTimesRefreshLibrary = 5;
        /// <summary>
        /// Manifest resource name of the embedded PNG used whenever no top-stories image is set.
        /// </summary>
        private const string DefaultTopStoriesImage = "Wpf.MyLibrary.Resources.Images.mock-paper.png";

        private enum MyLibraryEvents { ShowTopStories }

        private static MyLibraryVM _instance;
        /// <summary>
        /// The adapter is static, so every instance shares the one passed to the latest Init call.
        /// </summary>
        private static Interop.AlvaLinAdapter _adapter;
        /// <summary>
        /// _tapTimer fires once, 300 ms after OnReadTopStories, and acts on the stored _event.
        /// _updaterTimer drives the repeated reloads.
        /// </summary>
        private readonly DispatcherTimer _tapTimer = new DispatcherTimer();
        private readonly DispatcherTimer _updaterTimer = new DispatcherTimer();
        private MyLibrary _myLibrary;
        private string _basePath;
        private WallThumbnailFileManager _fileManager;
        private MyLibraryEvents _event;
        private List<LibraryItem> _items;
        private string _lastDownloadedIssueThumbnail;
        private string _previousDownloadedIssueThumbnail;
        private bool _libraryEditMode;
        private int _latestIssueStatus;
        private ImageSource _topStoriesButtonImage;
        private string _topStoriesButtonImagePath;


        public event PropertyChangedEventHandler PropertyChanged;

        public RelayCommand ReadTopStoriesCmd { get; private set; }
        public RelayCommand<object> ReadIssueCmd { get; private set; }
        public RelayCommand SwitchToWallCmd { get; private set; }
        public RelayCommand ManageLibraryCmd { get; private set; }
        public RelayCommand AboutCmd { get; private set; }

        public List<LibraryItem> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => o.Items);
            }
        }

        public string LastDownloadedIssueThumbnail
        {
            get { return _lastDownloadedIssueThumbnail; }
            private set
            {
                _lastDownloadedIssueThumbnail = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => o.LastDownloadedIssueThumbnail);
            }
        }

        public string PreviousDownloadedIssueThumbnail
        {
            get { return _previousDownloadedIssueThumbnail; }
            set
            {
                _previousDownloadedIssueThumbnail = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => o.PreviousDownloadedIssueThumbnail);
            }
        }

        public Visibility EditModeVisibility
        {
            // Derived from _libraryEditMode with no backing field of its own, so
            // OnSetMyLibraryEditMode raises its change notification by hand.
            get { return _libraryEditMode ? Visibility.Visible : Visibility.Collapsed; }
        }

        public int LatestIssueStatus
        {
            get { return _latestIssueStatus; }
            set
            {
                _latestIssueStatus = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => o.LatestIssueStatus);
            }
        }

        public static MyLibraryVM Instance
        {
            // Created lazily on first access. The constructor is also public, so other instances
            // can exist apart from this one.
            get { return _instance ?? (_instance = new MyLibraryVM()); }
        }

        public ImageSource TopStoriesButtonImage
        {
            get
            {
                // A null image falls back to the embedded default on the next read, whether it was
                // never set or was set to null through a null path. If the resource stream is
                // missing, the result stays null and the lookup repeats on every read.
                if (_topStoriesButtonImage == null)
                    using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(DefaultTopStoriesImage))
                        _topStoriesButtonImage = GetImageSource(stream);
                return _topStoriesButtonImage;
            }
            set
            {
                _topStoriesButtonImage = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => o.TopStoriesButtonImage);
            }
        }

		public string TopStoriesButtonImagePath
		{
			get { return _topStoriesButtonImagePath; }
			set
			{
				_topStoriesButtonImagePath = value;
				// Setting the path loads the file at once. A null path yields null, which the
				// getter turns into the default image, while a path to a missing file makes
				// FileStream throw.
				TopStoriesButtonImage = GetImageSource(_topStoriesButtonImagePath);
			}
		}

		private static ImageSource GetImageSource(string filename)
        {
            if (filename == null) { return null; }
            using (var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return GetImageSource(fileStream);
            }
        }

        private static ImageSource GetImageSource(Stream stream)
        {
            BitmapSource bitmapSource = null;
            if (stream != null)
            {
                // OnLoad decodes the whole image before the caller's using block disposes the
                // stream, so the returned frame no longer needs the stream. Only the first frame
                // is kept.
                var pngBitmapDecoder = new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                if (pngBitmapDecoder.Frames.Count > 0)
					bitmapSource = pngBitmapDecoder.Frames[0];
            }

            return bitmapSource;
        }

        public MyLibraryVM()
        {
            Items = new List<LibraryItem>();

            // ReadIssueCmd also needs either a parameter or at least one item. ReloadLibrary
            // re-checks this through RaiseCanExecuteChanged.
            ReadTopStoriesCmd = new RelayCommand(
                OnReadTopStories,
                () => !VMLocator.Instance.SettingsVM.UpgradeRequired);

            ReadIssueCmd = new RelayCommand<object>(
                OnReadIssueCmd,
                o => !VMLocator.Instance.SettingsVM.UpgradeRequired && (o != null || Items.Count > 0));

            SwitchToWallCmd = new RelayCommand(
                OnSwitchToWall,
                () => !VMLocator.Instance.SettingsVM.UpgradeRequired);

            ManageLibraryCmd = new RelayCommand(
                OnManageLibrary,
                () => !VMLocator.Instance.SettingsVM.UpgradeRequired);

            AboutCmd = new RelayCommand(() =>
                                        Messenger.Default.Send(new ShowAboutInfoMsg()));

            // The edit-mode message that OnManageLibrary sends also comes back to this instance
            // through this registration.
            Messenger.Default.Register<MyLibraryChangedMsg>(this, OnMyLibraryChanged);
            Messenger.Default.Register<SetMyLibraryEditModeMsg>(this, OnSetMyLibraryEditMode);

            _tapTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            _tapTimer.Tick += TapTimerTick;

            _updaterTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            _updaterTimer.Tick += UpdateLibrary;
        }

		/// <summary>
		/// The timer starts before the first reload, so that reload sees it enabled and leaves the
		/// extra-refresh counter alone. _basePath and _fileManager must be set before ReloadLibrary
		/// builds thumbnail paths.
		/// </summary>
		public void Init(Interop.AlvaLinAdapter adapter)
		{
            _adapter = adapter;
            _basePath = _adapter.GetBasePath();
            _fileManager = new WallThumbnailFileManager(_basePath);
			_myLibrary = new MyLibrary(_adapter);
            _updaterTimer.Start();
            
            ReloadLibrary();
        }

        private void TapTimerTick(object sender, EventArgs e)
        {
            switch (_event)
            {
                case MyLibraryEvents.ShowTopStories:
                    {
                        Messenger.Default.Send(new ShowTopStoriesMsg());
                        break;
                    }
            }

            // Stopping after the first tick turns the timer into a one-shot delay.
            _tapTimer.Stop();
        }

        private void OnSetMyLibraryEditMode(SetMyLibraryEditModeMsg msg)
        {
            _libraryEditMode = msg.Mode;
            NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => o.EditModeVisibility);
        }

        private void OnManageLibrary()
        {
            // The mode is not changed here directly. The toggled value goes out on the messenger
            // and takes effect when OnSetMyLibraryEditMode receives it.
            Messenger.Default.Send(new SetMyLibraryEditModeMsg(!_libraryEditMode));
        }

        private static void OnSwitchToWall()
        {
            Messenger.Default.Send(new CloseServiceWindowsMsg());
            Messenger.Default.Send(new SwitchToWallMsg());
        }

        int _extraRefreshLibrary = ExtraTimesRefreshLibrary; // <- Extra refresh library, needs for situation below (iPhone)
        //				 <- Library refreshing stopped when there are not statused issues 
        //				 <- Issue downloaded
        //				 <- Issue begin downloading
        //				 <- Library not refreshed

        /// <summary>
        /// Reload library in case of loading icon or started forced by event
        /// </summary>
        private void UpdateLibrary(object sender, EventArgs e)
        {
            // A tick that arrives before Init, or after the timer has been stopped, does nothing.
            if (_adapter == null) { return; }
            if (!_updaterTimer.IsEnabled) { return; }

            // Stopping before the reload lets ReloadLibrary see a disabled timer. An unfinished
            // issue then starts the timer again and resets the counter to five.
            _updaterTimer.Stop();

            ReloadLibrary();

            // This is a post-decrement. In the tick whose reload reset the counter, the check
            // reads 5 and leaves 4. Later ticks check 4, 3, 2, 1 and 0, giving five more reloads
            // before the timer stays stopped.
            if (_extraRefreshLibrary-- > 0)
            {
                _updaterTimer.Start();
            }
        }

        private void OnMyLibraryChanged(MyLibraryChangedMsg msg)
        {
            ReloadLibrary();
        }

		private void ReloadLibrary()
		{
			// Before Init there is no library to read, so the call does nothing.
			if (_myLibrary == null) return;

			_myLibrary.ReloadLibrary();
			var items = new List<LibraryItem>();

			foreach (var mylibItem in _myLibrary.Items)
			{
				// CID is padded to four digits, so 7 becomes "0007". The cached thumbnail path is
				// base/cache/{ID}.pdn/ followed by eight characters of IssueID from index 4, the
				// padded CID and a fixed suffix. IssueID therefore needs at least 12 characters,
				// or Substring throws.
				var scid = $"{mylibItem.CID:0000}";
				var path = Path.Combine(_basePath, "cache", $"{mylibItem.ID}.pdn",
					mylibItem.IssueID.Substring(4, 8) + scid + @"_001_180_exct.thmb");
				var thumbnailLoaded = true;

				// Without a cached file, the wall thumbnail for the CID is used instead, and it is
				// stretched uniformly rather than centred at its natural size.
				if (!File.Exists(path))
				{
					path = _fileManager.ThumbnailPath(scid);
					thumbnailLoaded = false;
				}
				// The DateTime constructor throws if Year, Month and Day do not form a valid date.
				items.Add(new LibraryItem
				{
					ID = $"{mylibItem.ID}",
					CID = scid,
					Title = mylibItem.Name,
					Thumbnail = path,
					Status = mylibItem.Status,
					Date = new DateTime((int)mylibItem.Year, mylibItem.Month, mylibItem.Day),
					ThumbnailAlignment = thumbnailLoaded ? HorizontalAlignment.Center : HorizontalAlignment.Stretch,
                    ThumbnailStretch = thumbnailLoaded ? Stretch.None : Stretch.Uniform
                });

				// In any time need to display list with statused issues until status reached 100
				// Not more than maximum value of item statuses
				if (mylibItem.Status >= 100 || _updaterTimer.IsEnabled) { continue; }
				// Reload library after issue(s) downloaded
				_updaterTimer.Start();
				// Once one unfinished item has started the timer, IsEnabled is true and later
				// items in the same pass skip this step.
				_extraRefreshLibrary = ExtraTimesRefreshLibrary;
			}
			// The old list is cleared and then replaced by a new instance. The setter's
			// notification lets bindings pick up the new list.
			Items.Clear();
			Items = items;

			// Items[0] and Items[1] follow the order in which MyLibrary returns them. An empty
			// library clears the last thumbnail and sets the status to 0, and fewer than two items
			// clear the previous thumbnail.
			if (Items.Count > 0)
			{
				LastDownloadedIssueThumbnail = Items[0].Thumbnail;
				LatestIssueStatus = Items[0].Status;
			}
			else
			{
				LastDownloadedIssueThumbnail = null;
				LatestIssueStatus = 0;
			}

			PreviousDownloadedIssueThumbnail = Items.Count <= 1 ? null : Items[1].Thumbnail;
			ReadIssueCmd.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// int.Parse throws for a non-numeric CID, and Init must already have set the adapter.
		/// </summary>
		public void RequestInfoForCid(string scid)
        {
            _adapter.RequestInfoForCid(int.Parse(scid));
        }

        public LibraryItem GetIssueFromLibrary(string scid, DateTime date)
        {
            // CID and date must both match exactly. CompareTo compares ticks, and item dates are
            // built at midnight, so a date with a time part finds nothing.
            return Items.FirstOrDefault(item => item.CID == scid && (item.Date.CompareTo(date) == 0));
        }

        private void OnReadIssueCmd(object o)
        {
            // Service windows close first on every path, even when the library is empty. In edit
            // mode the edit mode is closed as well.
            var closeBehaviour = _libraryEditMode ? CloseBehaviour.CloseMyLibraryAndMyLibraryEditMode : CloseBehaviour.CloseMyLibrary;
			Messenger.Default.Send(new CloseServiceWindowsMsg { CloseMyLibrary = closeBehaviour });

			if (Items.Count == 0) return;

			// A null parameter opens the viewer without naming an issue. In edit mode a string id
			// deletes that issue. Otherwise the issue opens only once its Status has reached 100.
			if (o == null)
			{
				Messenger.Default.Send(new OpenIssueViewerMsg(true));
				return;
			}

			if (_libraryEditMode)
			{
				Messenger.Default.Send(new DeleteIssueMsg((string)o));
				return;
			}

			var id = (string)o;
			var item = GetLibraryItemById(id);
			if (item.Status < 100) return;

			Messenger.Default.Send(new WaitingMsg(true, ""));
			Messenger.Default.Send(new SwitchToSectionViewMsg(id, item.Title));
			Messenger.Default.Send(new OpenIssueViewerMsg(false));
		}

		private LibraryItem GetLibraryItemById(string id)
        {
            return Items.FirstOrDefault(item => item.ID == id);
        }

        private void OnReadTopStories()
        {
            Messenger.Default.Send(new CloseServiceWindowsMsg());
            Messenger.Default.Send(new WaitingMsg(true, ""));
            // The top-stories message is not sent here. The tap timer sends it about 300 ms later,
            // after the close and waiting messages.
            _event = MyLibraryEvents.ShowTopStories;
            _tapTimer.Start();
        }

		public Interop.MyLibraryItem? GetLatestIssue(string scid)
		{
			// Init must have run, since _myLibrary stays null until then.
			return _myLibrary.GetLatestIssue(scid);
		}

		public void SetIssueAutodeliveryParam(string scid, bool autodelivery)
		{
			// uint.Parse throws for a negative or non-numeric CID.
			_adapter.SetIssueAutodeliveryOnOrOff(uint.Parse(scid), autodelivery);
		}
	}
}
