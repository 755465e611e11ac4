/*
 * View model for the issue download dialog, shared through the lazily created Instance. Init fills
 * in the issue id, today's date and a one-year date window, asks MyLibraryVM for issue information
 * and sends DisplayDownloadWindowMsg. UpdateAvailableDates and UpdateAutoDelivery then feed in the
 * available dates and the auto-delivery setting. Changing Date recomputes the thumbnail Uri, which
 * in turn sends DownloadImageUriChangedMsg. Confirming a download is deferred to a DispatcherTimer
 * tick that either requests a download or opens an issue already in the library.
 */
namespace Wpf.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Windows.Controls;
    using System.Windows.Threading;

    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using Microsoft.SceReader;
    using Microsoft.SceReader.Messages;
    using Wpf.ImageWall.Thumbs;

    public class DownloadDialogDataVM : INotifyPropertyChanged
    {
        #region internal system events enumeration

        /// <summary>
        /// Marks which deferred action the next timer tick runs; with None the tick only stops the
        /// timer.
        /// </summary>
        private enum InternalSystemEvents
        {
            None,
            SendDownloadingMsg
        }

        #endregion

        #region constructors

        public DownloadDialogDataVM()
        {
            this._updateUri = true;

            // Does not act at once: the action is recorded and runs on the next 50 ms tick of
            // _sysTimer, on the dispatcher thread.
            this.ConfirmDownloadCmd = new RelayCommand(
                () =>
                {
                    this._event = InternalSystemEvents.SendDownloadingMsg;
                    this._sysTimer.Start();
                });

            // Toggles the setting, announces it with a false flag (UpdateAutoDelivery sends true),
            // then stores the new value on the library issue for CID.
            this.AutoDeliveryCmd = new RelayCommand(
                () =>
                {
                    this.AutoDelivery = !this.AutoDelivery;
                    Messenger.Default.Send(new AutoDeliveryIsUpdatedMsg(false));
                    MyLibraryVM.Instance.SetIssueAutodeliveryParam(this.CID, this.AutoDelivery);
                });

            this.BlackoutDates = new List<CalendarDateRange>();
            this._sysTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
            this._sysTimer.Tick += this.OnSysTimerTick;
        }

        #endregion

        #region Other members

        private static DownloadDialogDataVM _instance;

        public static DownloadDialogDataVM Instance
        {
            // Created on first access; the constructor is public, so any instance made with new is
            // separate from this one.
            get { return _instance ?? (_instance = new DownloadDialogDataVM()); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private Uri _uri;

        public Uri Uri
        {
            get { return this._uri; }
            set
            {
                this._uri = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, this.PropertyChanged, o => this.Uri);

                // Sent on every assignment, even when the value is unchanged, after the binding
                // notification.
                Messenger.Default.Send(new DownloadImageUriChangedMsg(this.Uri));
            }
        }

        private string _cid;

        public string CID
        {
            get { return this._cid; }
            set
            {
                this._cid = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, this.PropertyChanged, o => this.CID);
            }
        }

        private bool _autoDelivery;

        public bool AutoDelivery
        {
            get { return this._autoDelivery; }
            set
            {
                this._autoDelivery = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, this.PropertyChanged, o => this.AutoDelivery);
                // AutoDeliveryOperation is computed from _autoDelivery, so it has to be notified
                // here or bound text would keep showing the old ON or OFF.
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, this.PropertyChanged, o => this.AutoDeliveryOperation);
            }
        }

        public string AutoDeliveryOperation
        {
            get { return !this._autoDelivery ? "OFF" : "ON"; }
        }

        private DateTime _dateStart;

        public DateTime DateStart
        {
            get { return this._dateStart; }
            set
            {
                this._dateStart = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, this.PropertyChanged, o => this.DateStart);
            }
        }

        private DateTime _dateEnd;

        public DateTime DateEnd
        {
            get { return this._dateEnd; }
            set
            {
                this._dateEnd = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, this.PropertyChanged, o => this.DateEnd);
            }
        }

        /// <summary>
        /// When false, the next Date assignment skips the thumbnail Uri update; the Date setter
        /// resets it to true after every assignment, so it suppresses just one.
        /// </summary>
        private bool _updateUri;
        private DateTime _date;

        public DateTime Date
        {
            get { return this._date; }
            set
            {
                this._date = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, this.PropertyChanged, o => this.Date);
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, this.PropertyChanged, o => this.DateString);

                //force downloading new start page by it's uri
                if (this._updateUri)
                {
                    // Uses the current CID, so CID has to be set before Date for the thumbnail to
                    // match the issue.
                    this.Uri = ThumbDownloader.GetThumbUri(this.CID, 320, value);
                }

                this._updateUri = true;
            }
        }

        public string DateString
        {
            // Formats with the current culture as full month name, day without leading zero and
            // four-digit year, followed by a trailing space.
            get { return string.Format("{0:MMMM d, yyyy} ", this._date); }
        }

        private List<CalendarDateRange> _blackoutDates;

        public List<CalendarDateRange> BlackoutDates
        {
            get
            {
                return this._blackoutDates;
            }

            set
            {
                this._blackoutDates = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, this.PropertyChanged, o => this.BlackoutDates);
            }
        }

        #endregion

        #region commands

        public RelayCommand ConfirmDownloadCmd { get; private set; }

        public RelayCommand AutoDeliveryCmd { get; private set; }

        #endregion

        #region staff

        /// <summary>
        /// Used as a one-shot trigger: the tick handler stops it after a single run.
        /// </summary>
        private readonly DispatcherTimer _sysTimer = new DispatcherTimer();
        private InternalSystemEvents _event;

        /// <param name="scid">should not be null</param>
        public void Init(string scid)
        {
            this.CID = scid;
            this.AutoDelivery = false;
            var currentDate = DateTime.Now;

            // Suppresses the Uri update in the Date setter, because the Uri is set just below with
            // no date; otherwise it would be computed twice.
            this._updateUri = false;
            // Date is today at midnight; the window runs from 365 days earlier to tomorrow, so
            // today lies inside it.
            this.Date = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day);
            this.DateStart = this.Date.AddDays(-365);
            this.DateEnd = this.Date.AddDays(1);

            this.Uri = ThumbDownloader.GetThumbUri(scid, 320, null);

            MyLibraryVM.Instance.RequestInfoForCid(scid);

            Messenger.Default.Send(new DisplayDownloadWindowMsg(this));
        }

        public void UpdateAvailableDates(string slist)
        {
            // Pieces are yyyy-MM-dd dates; empty or whitespace pieces, such as from a trailing
            // semicolon, are dropped before parsing.
            var dates = slist.Split(';');

            List<DateTime> issueDates = (from dateString in dates where !string.IsNullOrWhiteSpace(dateString) 
                                 select ParseDate(dateString)).ToList();

            // Cleared and refilled in place with no PropertyChanged for BlackoutDates; listeners
            // learn of the change from AvailableIssueDatesChangedMsg at the end.
            this.BlackoutDates.Clear();

            DateTime rangeStart = this.DateStart;
            // Walks from oldest to newest and blacks out each gap before an issue date. With
            // DateStart Jan 1 and issues Jan 3 and Jan 5, the ranges are Jan 1–2, Jan 4–4, then
            // Jan 6–DateEnd. Dates before rangeStart, including duplicates, add nothing.
            for (int i = issueDates.Count - 1; i >= 0; i--)
            {
                // An issue on rangeStart leaves no gap, so the range just moves to the day after
                // it.
                if (issueDates[i].CompareTo(rangeStart) == 0)
                {                    
                    rangeStart = issueDates[i].AddDays(1);
                    continue;
                }

                var dateToCheck = issueDates[i].AddDays(-1);
                if (dateToCheck.CompareTo(rangeStart) >= 0)
                {
                    this.BlackoutDates.Add(new CalendarDateRange(rangeStart, dateToCheck));
                    rangeStart = issueDates[i].AddDays(1);
                }
            }

            // Blacks out everything after the last issue up to DateEnd; with no issue dates at
            // all, the whole DateStart to DateEnd window is blacked out.
            if (rangeStart.CompareTo(this.DateEnd) <= 0)
            {
                this.BlackoutDates.Add(new CalendarDateRange(rangeStart, this.DateEnd));
            }
            
            //request new calendar thumb
            if (issueDates.Count > 0)
            {
                // issueDates[0] is the first entry in slist order; because _updateUri is true
                // here, the setter also sets a new Uri.
                this.Date = issueDates[0];
            }

            Messenger.Default.Send(new AvailableIssueDatesChangedMsg());
        }

        public void UpdateAutoDelivery(bool val)
        {
            this.AutoDelivery = val;
            Messenger.Default.Send(new AutoDeliveryIsUpdatedMsg(true));
        }

        private static DateTime ParseDate(string dateString)
        {
            // Only the exact four-digit year, two-digit month and two-digit day form parses;
            // anything else throws FormatException, which stops UpdateAvailableDates before the
            // blackout list is cleared.
            return DateTime.ParseExact(dateString, "yyyy-MM-dd",
                                        new CultureInfo("en-US"), DateTimeStyles.None);
        }

        private void OnSysTimerTick(object sender, EventArgs e)
        {
            // Runs on the UI thread, since a DispatcherTimer ticks on the dispatcher that created
            // it.
            switch (this._event)
            {
                case InternalSystemEvents.SendDownloadingMsg:

                    Thread.BeginCriticalRegion();

                    var item = MyLibraryVM.Instance.GetIssueFromLibrary(this.CID, this.Date);

                    if (item == null)
                    {
                        // The issue for CID and Date is not in the library, so a download is
                        // requested with the chosen date and auto-delivery setting.
                        Messenger.Default.Send(new DoDownloadingMsg(this.CID, this.Date, this.AutoDelivery));                        
                    }
                    else if (item.Status >= 100)
                    {
                        // Status of 100 or more: the dialog closes and the issue's section view
                        // opens instead of a new download; a library item below 100 gets neither
                        // message.
                        Messenger.Default.Send(new CloseDialogMsg(true, CloseDialogMsg.DialogType.Download));
                        Messenger.Default.Send(new SwitchToSectionViewMsg(item.ID, item.Title));
                    }
                    
                    Thread.EndCriticalRegion();
                    
                    break;
            }

            // Reset and stop after any tick, so each ConfirmDownloadCmd execution leads to at most
            // one action.
            this._event = InternalSystemEvents.None;
            this._sysTimer.Stop();
        }

        #endregion
    }
}
