/*
 * Hosts a search box bound to its own FilterVM: each text change asks the filter to rebuild its
 * newspaper collection, and key presses in the box are forwarded to the issue list so arrows move
 * its cursor and Enter opens the current issue. Focusing the panel closes the download dialog
 * through a messenger broadcast and shows the results popup, and a selected issue is opened
 * through the filter after other service windows are told to close.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using Wpf.ViewModels;

namespace Wpf.ImageWall  
{
    public partial class SearchDialog 
    {
        #region Private Fields

        private readonly FilterVM _filter;
        #endregion




        #region Constructors

        public SearchDialog()
        {
            // Created before the XAML loads, so the filter exists before any event handler can use
            // it.
            _filter = new FilterVM();

            InitializeComponent();

            DataContext = _filter;

            Messenger.Default.Register<Microsoft.SceReader.Messages.UnfocusSearchBoxMsg>(this, msg =>
                                                                                                {
                                                                                                    // Clearing the text also raises TextChanged, so the
                                                                                                    // filter rebuilds from an empty string; focus then
                                                                                                    // moves to _dummy to leave the box.
                                                                                                    _searchTxt.Text = "";
                                                                                                    _dummy.Focus();
                                                                                                });
        }
        #endregion

        #region Public Methods
        public void ShowWindowResults(bool bShow)
        {
            _issueListPopup.Visibility = bShow ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion

        #region Private Methods


        private void SearchTxtTextChanged(object sender, TextChangedEventArgs e)
        {
            _filter.CreateNewspaperCollectionByInputText(_searchTxt.Text);
        }

        private void SearchTxtPreviewKeyDown(object sender, KeyEventArgs e)
        {
            _issuesListControl.ScrollToByKey(e.Key);
        }

        private void GridPanelGotFocus(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(
                new Microsoft.SceReader.Messages.CloseServiceWindowsMsg()
                    {
                        CloseDownloadDialog =
                            Microsoft.SceReader.Messages.CloseBehaviour.Yes,
                        ResetSearchTextBox =
                            Microsoft.SceReader.Messages.ResetSearchTextBox.
                            No
                    });
            ShowWindowResults(true);
        }

    
        private void GridPanelLostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void IssuesListControlNewspaperSelected(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new Microsoft.SceReader.Messages.CloseServiceWindowsMsg() );
            // Assumes the routed event carries NewspaperSelectedEventArgs, as IssueListView raises
            // it.
            _filter.OpenSelectedIssue(((NewspaperSelectedEventArgs)e).Cid);
        }
        #endregion
    }
}
