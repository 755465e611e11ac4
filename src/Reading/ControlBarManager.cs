/*
 * Controls the top and bottom navigation bars and works out the screen area left for content once
 * the visible bars are removed. Bar heights and the two content margins are fixed when the object
 * is built. Every method that changes visibility then broadcasts a VisibleAreaChangedMsg with the
 * new margin and area. Subscribers are expected to rely on that message rather than reading the
 * bar state directly.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader.Messages;

namespace Wpf.Reading
{
    public class ControlBarManager
    {
        private readonly TopNavigator _topBar;
        private readonly BottomNavigator _bottomBar;
        /// <summary>
        /// Heights are read once in the constructor, so later changes to a bar's Height are not
        /// reflected in the area calculation.
        /// </summary>
        private readonly double _topNavHeight;
        private readonly double _bottomNavHeight;
        private readonly Thickness _pdfWinMarginNormalMode = new Thickness(0, -10, 0, 0);
        /// <summary>
        /// Negative top margin equal to the top bar's height, which moves content up into the space
        /// the collapsed top bar would use.
        /// </summary>
        private readonly Thickness _pdfWinMarginZoomMode;

        public ControlBarManager(TopNavigator topBar, BottomNavigator bottomBar)
        {
            _topBar = topBar;
            _bottomBar = bottomBar;
            _topNavHeight = _topBar.Height;
            _bottomNavHeight = _bottomBar.Height;
            _pdfWinMarginZoomMode = new Thickness(0, -_topBar.Height, 0, 0);
        }

        /// <summary>
        /// Toggles the top bar only when it is enabled. The bottom bar then copies the top bar's
        /// resulting visibility, so the two stay in step.
        /// </summary>
        public void ToggleNavigationBars()
        {
            if (_topBar.IsEnabled)
            {
                _topBar.Visibility = _topBar.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }
            if (_bottomBar.IsEnabled)
            {
                _bottomBar.Visibility = _topBar.Visibility;
            }
        }

        /// <summary>
        /// Starts from the work area, with each dimension truncated to an integer, and subtracts
        /// the height of each bar that is visible. For example, a 1080 work area with a 60 top bar
        /// and an 80 bottom bar, both visible, gives 940. With both bars hidden and extraHeight 20,
        /// the result is 1100.
        /// </summary>
        public Size GetVisibleArea(int extraHeight=0)
        {
            var newArea = new Size
                          {Width = (int) SystemParameters.WorkArea.Width, Height = 
                          (int) SystemParameters.WorkArea.Height};
            if (_topBar.Visibility == Visibility.Visible)
            {
                newArea.Height -= _topNavHeight;
            }
            if (_bottomBar.Visibility == Visibility.Visible)
            {
                newArea.Height -= _bottomNavHeight;
            }
            newArea.Height += extraHeight;
            return newArea;
        }

        public Thickness GetTopBarMargin()
        {
            return _topBar.Visibility == Visibility.Visible ? _pdfWinMarginNormalMode : _pdfWinMarginZoomMode;
        }

        /// <summary>
        /// The top bar is shown even when it is disabled, but the bottom bar is shown only when it
        /// is enabled.
        /// </summary>
        public void ShowControls()
        {
            _topBar.Visibility = Visibility.Visible;
            if (_bottomBar.IsEnabled)
            {
                _bottomBar.Visibility = Visibility.Visible;
            }
            Messenger.Default.Send(new VisibleAreaChangedMsg(GetTopBarMargin(), GetVisibleArea()));
        }

        /// <summary>
        /// Collapses both bars whether or not they are enabled. extraHeight is added only to the
        /// area that is broadcast.
        /// </summary>
        public void HideControls(int extraHeight=0)
        {
            _topBar.Visibility = Visibility.Collapsed;
            _bottomBar.Visibility = Visibility.Collapsed;
            Messenger.Default.Send(new VisibleAreaChangedMsg(GetTopBarMargin(), GetVisibleArea(extraHeight)));
        }

        public void SetControlBar(ControlBar mode)
        {
            _topBar.SetControlBar(mode);
            _bottomBar.SetControlBar(mode);
        }

        public void SetIssueTitle(string title)
        {
            _topBar.SetIssueTitle(title);
        }

        public void SetSectionList()
        {
            _bottomBar.SetSectionList();
        }

        public int GetSelectedSectionIndex()
        {
           return _bottomBar.sectionview_nav.GetSelectedIndex();
        }

        public void CloseSearchResultsWindow()
        {
            _topBar._search.ShowWindowResults(false);
        }

        public bool IsSearchResultsWindowVisible()
        {
            return (Visibility.Visible == _topBar._search._issueListPopup.Visibility);
        }
    }
}
