/*
 * Drives the settings area: commands open the authorization, updates, about and font size dialogs,
 * which are UserControls handed in through Init and shown or hidden by toggling Visibility. Each
 * dialog command first sends CloseServiceWindowsMsg over the MVVM Light messenger, so other
 * service windows close before one opens. Init must run before any dialog command, because the
 * controls and the adapter are unset until then. It also reads version information from the
 * adapter and opens the updates dialog when a new version exists. Font size changes leave through
 * SetFontSizeMsg rather than being applied here.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader;
using Microsoft.SceReader.Messages;
using Wpf.Interop;
using Wpf.Settings;
using System.ComponentModel;

namespace Wpf.ViewModels
{
    public class SettingsVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Created lazily on first access. The constructor stays public, so other instances can
        /// still be made separately.
        /// </summary>
        private static SettingsVM _instance;
        public static SettingsVM Instance
        {
            get 
            {
                if (_instance == null)
                {
                    _instance = new SettingsVM();
                    return _instance;
                }
                else
                {
                    return _instance;
                }
            }
        }
      
        private AlvaLinAdapter _adapter;
        private UserControl _authorization;
        private UserControl _updates;
        private UserControl _about;
        private UserControl _fontSize;
 
        public SettingsVM()
        {
            SettingsCmd = new RelayCommand(ProcessSettingsCmd);
            AuthorizationDialogCmd = new RelayCommand(RunAuthorizationDialog);
            AboutCmd = new RelayCommand(RunAboutDialog);
            FontSizeCmd = new RelayCommand(RunFontSizeDialog);
            CheckUpdatesCmd = new RelayCommand(RunCheckUpdatesDialog);
            InstallUpdatesCmd = new RelayCommand(InstallUpdates);
            // One command instance serves both properties, so either one closes all service
            // windows.
            InstallLaterCmd = CloseAllSettingsCmd = new RelayCommand(()=>
              {
                  Messenger.Default.Send(new CloseServiceWindowsMsg());
              });
            SetFontSizeCmd = new RelayCommand(SetFontSize);

            // Version comes from the executing assembly, while ProductVersion stays empty until
            // Init fills it from the adapter.
            Version = Assembly.GetExecutingAssembly().GetName().Version;
            ProductVersion = string.Empty;

            // Any ShowAboutInfoMsg sent anywhere opens the About dialog; the registration holds
            // this instance as recipient.
            Messenger.Default.Register<ShowAboutInfoMsg>(this, (a) =>
                                                                RunAboutDialog());
        }

        /// <summary>
        /// Shows the updates dialog at most once per instance through this path; later calls return
        /// immediately once the flag is set.
        /// </summary>
        public void ShowUpdatesReadyDialog()
        {
            if (_updateAvailableWasShownAutomatically)
            {
                return;
            }
            RunCheckUpdatesDialog();
            _updateAvailableWasShownAutomatically = true;
        }

        private void RunCheckUpdatesDialog()
        {
            Messenger.Default.Send(new CloseServiceWindowsMsg());
            _updates.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Static, since it touches no instance state. It closes service windows, then opens a
        /// browser dialog on the download location and hides it once ShowDialog returns.
        /// </summary>
        private static void InstallUpdates()
        {
            Messenger.Default.Send(new CloseServiceWindowsMsg());
            var bc = new BrowserControl("http://download.alvalin.example/files/AlvaLinWin7Touch.exe");
            bc.ShowDialog();
            bc.Visibility = Visibility.Collapsed;
        }

        private void RunAboutDialog()
        {
            Messenger.Default.Send(new CloseServiceWindowsMsg());
            _about.Visibility = Visibility.Visible;
        }

        private void RunFontSizeDialog()
        {
            Messenger.Default.Send(new CloseServiceWindowsMsg());
            // The cast requires the control passed to Init as fontSize to be a
            // Wpf.Settings.FontSize; otherwise it throws InvalidCastException. The radio button
            // matching the stored preference is checked before showing, so the dialog opens on the
            // current size.
            var fontDialog = (Wpf.Settings.FontSize)_fontSize;
            switch (Preferences.Instance.FontSize)
            {
                case FontSizes.Large:
                    fontDialog._large.IsChecked = true;
                    break;
                case FontSizes.Medium:
                    fontDialog._medium.IsChecked = true;
                    break;
                case FontSizes.Small:
                    fontDialog._small.IsChecked = true;
                    break;
            }
            _fontSize.Visibility = Visibility.Visible;
        }

        private void SetFontSize()
        {
            var fontDialog = (Wpf.Settings.FontSize)_fontSize;
            // Only a checked option that differs from the current preference sends a message, so
            // confirming the unchanged size sends nothing. The dialog closes either way.
            if (fontDialog._large.IsChecked == true && Preferences.Instance.FontSize != FontSizes.Large)
            {
                Messenger.Default.Send(new SetFontSizeMsg(FontSizes.Large));
            }
            if (fontDialog._medium.IsChecked == true && Preferences.Instance.FontSize != FontSizes.Medium)
            {
                Messenger.Default.Send(new SetFontSizeMsg(FontSizes.Medium));
            }
            if (fontDialog._small.IsChecked == true && Preferences.Instance.FontSize != FontSizes.Small)
            {
                Messenger.Default.Send(new SetFontSizeMsg(FontSizes.Small));
            }
            _fontSize.Visibility = Visibility.Collapsed;
        }

        public RelayCommand SettingsCmd { get; private set; }
        private static void ProcessSettingsCmd()
        {
            Messenger.Default.Send(new CloseServiceWindowsMsg());
            // After closing service windows, sends a DisplayOptionSelector message for whichever
            // recipient handles it.
            Messenger.Default.Send(new DisplayOptionSelector());
        }

        public RelayCommand AuthorizationDialogCmd { get; private set; }
        public RelayCommand AboutCmd { get; private set; }
        public RelayCommand FontSizeCmd { get; private set; }
        public RelayCommand CheckUpdatesCmd { get; private set; }
        public RelayCommand InstallUpdatesCmd { get; private set; }
        public RelayCommand InstallLaterCmd { get; private set; }
        public RelayCommand CloseAllSettingsCmd { get; private set; }
        public RelayCommand SetFontSizeCmd { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private Version _version;
        public Version Version
        {
            get { return _version; }
            set
            {
                _version = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => Version);
            }
        }

        private string _productVersion;
        public string ProductVersion
        {
            get { return _productVersion; }
            set
            {
                _productVersion = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => ProductVersion);
            }
        }

        private bool _newVersionAvailable;
        public bool NewVersionAvailable
        {
            get { return _newVersionAvailable; }
            set
            {
                // InstallVisibility and NoUpdatesVisibility are computed from this field, so their
                // notifications are raised here too. They are always opposite, one Visible and the
                // other Collapsed.
                _newVersionAvailable = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => NewVersionAvailable);
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => InstallVisibility);
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => NoUpdatesVisibility);
            }
        }

        public Visibility InstallVisibility
        {
            get
            {
                return _newVersionAvailable ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility NoUpdatesVisibility
        {
            get
            {
                return _newVersionAvailable ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private bool _upgradeRequired;
        public bool UpgradeRequired
        {
            get { return _upgradeRequired; }
            set
            {
                // Same pattern as NewVersionAvailable: RequiredVisibility and
                // NotRequiredVisibility derive from this flag and are always complementary.
                _upgradeRequired = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => UpgradeRequired);
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => RequiredVisibility);
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => NotRequiredVisibility);
            }
        }

        public Visibility RequiredVisibility
        {
            get
            {
                return _upgradeRequired ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility NotRequiredVisibility
        {
            get
            {
                return _upgradeRequired ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Set only by ShowUpdatesReadyDialog; it stays false until that method first shows the
        /// updates dialog.
        /// </summary>
        private bool _updateAvailableWasShownAutomatically;

        public void Init(AlvaLinAdapter adapter, UserControl authorization, UserControl updates,
            UserControl about, UserControl fontSize)
        {
            _adapter = adapter;
            _authorization = authorization;
            _updates = updates;
            _about = about;
            _fontSize = fontSize;

            // The adapter is used right away, so it must be non-null. The reported version and the
            // availability and requirement flags feed the bound properties.
            var versionInfo = _adapter.GetCurrentVersion();

            ProductVersion = versionInfo.Version;
            NewVersionAvailable = versionInfo.NewVersionAvailable;
            UpgradeRequired = versionInfo.NewVersionRequired;
            // A new version opens the updates dialog immediately through the same command the UI
            // uses.
            if (NewVersionAvailable)
            {
                CheckUpdatesCmd.Execute(null);
            }
        }

        public void RunAuthorizationDialog()
        {
            Messenger.Default.Send(new CloseServiceWindowsMsg());
            var context = VMLocator.Instance.AuthorizationDataVM;
            bool isTrial;
            // isTrial comes back as an out value from the adapter; trial accounts show an empty
            // user name.
            string username = _adapter.GetCurrentAccountName(out isTrial);

            context.IsTrialAccount = isTrial;
            context.UserName = context.IsTrialAccount ? "" :  username;

            // The shared AuthorizationDataVM from VMLocator becomes the dialog's DataContext each
            // time the dialog opens, after its fields are refreshed.
            _authorization.DataContext = context;
                                           
            _authorization.Visibility = Visibility.Visible;
        }
    }
}
