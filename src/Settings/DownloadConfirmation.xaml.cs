using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader.Messages;
using Wpf.ViewModels;

namespace Wpf.Settings
{
    /// <summary>
    /// The download dialog, a view over DownloadDialogDataVM.
    /// </summary>
    public partial class DownloadConfirmation : UserControl
    {
        public DownloadConfirmation()
        {
            InitializeComponent();

            Messenger.Default.Register<DownloadImageUriChangedMsg>(this, msg => _cover.Source = new BitmapImage(msg.Uri));
            Messenger.Default.Register<AvailableIssueDatesChangedMsg>(this, OnAvailableIssueDatesChanged);
            Messenger.Default.Register<CloseDialogMsg>(
                this,
                msg =>
                {
                    if (msg.Type == CloseDialogMsg.DialogType.Download)
                    {
                        Visibility = Visibility.Collapsed;
                    }
                });
        }

        public void Display()
        {
            Visibility = Visibility.Visible;
        }

        public void ResetBlackOutDates()
        {
            _calendar.BlackoutDates.Clear();
        }

        /// <summary>
        /// The dates may come before MainWindow sets the DataContext, so they are read from the
        /// shared view model.
        /// </summary>
        private void OnAvailableIssueDatesChanged(AvailableIssueDatesChangedMsg msg)
        {
            var data = VMLocator.Instance.DownloadDataVM;
            ResetBlackOutDates();
            // The calendar refuses to black out the date it has selected, so the range holding
            // Date stays open; that happens only when the host has no issue at all.
            foreach (var range in data.BlackoutDates.Where(r => data.Date < r.Start || r.End < data.Date))
            {
                _calendar.BlackoutDates.Add(range);
            }

            // The spinner started when the title was chosen goes once its dates are in.
            Messenger.Default.Send(new WaitingMsg(false));
        }
    }
}
