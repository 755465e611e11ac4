/*
 * Shows a list of newspaper view models with a keyboard-driven cursor and turns a chosen item into
 * a bubbling NewspaperSelected routed event carrying its Cid. The cursor lives in
 * CurrSelectedIndex, which is reset whenever the NewspaperCollection dependency property changes
 * and is moved by ScrollToByKey, which a host calls with keys from elsewhere, such as a search
 * box. A choice arrives by Enter, through ScrollToByKey or the list's KeyUp, or by a button click,
 * and every path ends in OpenSelectedIssue, which raises the event for ancestors.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.SceReader;
using Microsoft.SceReader.Newspapers;
using Wpf.ViewModels;

namespace Wpf.ImageWall  
{
    public partial class IssueListView : INotifyPropertyChanged
    {

        /// <summary>
        /// Backing field for CurrSelectedIndex; -1 means there is no current item.
        /// </summary>
        private int _currSelectedIndex;
        
        #region Dependency Properties
        public static readonly DependencyProperty NewspaperCollectionProperty =
            DependencyProperty.Register("NewspaperCollection", typeof (ObservableCollection<NewspaperVM>),
                                     typeof (IssueListView),
                                     new PropertyMetadata(null, OnNewspapersChanged));


        public ObservableCollection<NewspaperVM> NewspaperCollection
        {
            get
            {
                return (ObservableCollection<NewspaperVM>) GetValue(NewspaperCollectionProperty);
            }
            set { SetValue(NewspaperCollectionProperty, value); }
        }
        
        private static void OnNewspapersChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var newspaperListView = sender as IssueListView;
            var newNewspaperCollection = args.NewValue as ObservableCollection<NewspaperVM>;

            if (newspaperListView != null)
            {
                // A non-empty new collection puts the cursor on its first item; a null or empty
                // one gives -1, which makes ScrollToByKey ignore every key.
                if (newNewspaperCollection != null && newNewspaperCollection.Count > 0)
                    newspaperListView.CurrSelectedIndex = 0;

                else
                    newspaperListView.CurrSelectedIndex = -1;
            }
       
        }

        #endregion        
        
        
        public int CurrSelectedIndex
        {
            get { return _currSelectedIndex; }
            // Stores the value without comparing it to the old one, so PropertyChanged is raised
            // even when the index does not change.
            set
            {
                _currSelectedIndex = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => CurrSelectedIndex);
            }
        }
        #region Routed Events
        public static readonly RoutedEvent NewspaperSelectedEvent =
            EventManager.RegisterRoutedEvent("NewspaperSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(IssueListView));




        public event RoutedEventHandler NewspaperSelected
        {
            add { AddHandler(NewspaperSelectedEvent, value); }
            remove { RemoveHandler(NewspaperSelectedEvent, value); }
        }
        #endregion
        #region Constructors

        public IssueListView()
        {
            InitializeComponent();

            // Makes bindings inside _listBorder resolve against this control's properties instead
            // of whatever DataContext the host passes down.
            this._listBorder.DataContext = this;
        }
        #endregion
    
        #region Public Methods
        
        public void ScrollToByKey(Key key)
        {           
            if (CurrSelectedIndex==-1)
                return;
            switch (key)
            {
                case Key.Up:
                    // At index 0, Up gives -1 and is ignored, so the cursor stops at the first
                    // item.
                    int newIndex = _currSelectedIndex -1;
                    if (newIndex>=0)
                    {
                        CurrSelectedIndex = newIndex;
                        // Scrolls to the list's SelectedItem rather than to the index, so this
                        // relies on the list's selection following CurrSelectedIndex.
                        this.txtNamesListBox.ScrollIntoView(txtNamesListBox.SelectedItem);                       
                    }
                    break;
                case Key.Down:
                    newIndex = _currSelectedIndex +1;
                    // With 5 items at index 4, Down gives 5, which is not below Count, so the
                    // cursor stays on the last item.
                    if (newIndex<txtNamesListBox.Items.Count)
                    {
                        CurrSelectedIndex = newIndex;
                        this.txtNamesListBox.ScrollIntoView(txtNamesListBox.SelectedItem);                        
                    }
                    break;
                case Key.Return:
                    if (CurrSelectedIndex!=-1)
                    {
                        var selectedNp = txtNamesListBox.SelectedItem as NewspaperVM;                        
                        OpenSelectedIssue(selectedNp.Cid);
                    }
                    break;
            }
        }
        #endregion

        #region Private Methods

        private void bt_Click(object sender, RoutedEventArgs e)
        {
            // Only a Button sender is used; its DataContext is expected to be the row's
            // NewspaperVM, and any other DataContext opens nothing.
            if (sender is Button)
            { 
                var newspaperVM = (sender as Button).DataContext as NewspaperVM;
                if (newspaperVM != null) OpenSelectedIssue(newspaperVM.Cid);
            }        
        }

        private void OpenSelectedIssue(string cid)
        {            
            // As a bubbling event it travels from this control up to handlers on its ancestors,
            // with the Cid carried in NewspaperSelectedEventArgs.
            this.RaiseEvent(new NewspaperSelectedEventArgs(NewspaperSelectedEvent,cid));
        }
        #endregion

        private void txtNamesListBox_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    if (CurrSelectedIndex != -1)
                    {
                        NewspaperVM selectedNp = txtNamesListBox.SelectedItem as NewspaperVM;
                        if (selectedNp != null) OpenSelectedIssue(selectedNp.Cid);
                    }
                    break;
            }
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
