/*
 * Shows a story's issue as a title and date. Setting the Story dependency property builds a new
 * IssueData, which the control exposes as a notifying property for its own XAML to bind to.
 * IssueData splits the story's byline at its last dash into a title and a date, falling back to
 * the story's publish date. Because the control is its own DataContext, bindings reach both Story
 * and IssueData directly.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Microsoft.SceReader;
using Microsoft.SceReader.Data;
using Wpf.Interop;

namespace Wpf.Reading.Controls
{
    /// <summary>
    /// Interaction logic for TopStoryArticleIssueButton.xaml
    /// </summary>    
    public partial class TopStoryArticleIssueButton : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Registered with a null default and a change callback, so each new Story value, including
        /// a reset to null, rebuilds IssueData.
        /// </summary>
        public static readonly DependencyProperty StoryProperty = DependencyProperty.Register("Story",
    typeof(NdStory), typeof(TopStoryArticleIssueButton),
    new FrameworkPropertyMetadata(null,OnStoryChanged));

        private static void OnStoryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as TopStoryArticleIssueButton;
            if (button != null)
            {
                button.OnStoryChanged(e.OldValue as NdStory, e.NewValue as NdStory);
            }
        }

        private void OnStoryChanged(NdStory oldStory, NdStory newStory)
        {
            // A null story yields an IssueData of three empty strings with no Story, so bindings
            // show blanks rather than stale text. The issue id is always empty here.
            IssueData = newStory != null ? new IssueData(newStory, string.Empty) : new IssueData(string.Empty, string.Empty, string.Empty);
        }
        public NdStory Story
        {
            get { return (NdStory)GetValue(StoryProperty); }
            set { SetValue(StoryProperty, value); }
        }
        private IssueData _issueData;
        public IssueData IssueData
        {
            get { return _issueData; }
            // IssueData does not override equality, so this is a reference check: every freshly
            // built instance differs and raises the notification.
            set { if (_issueData != value)
                {
                    _issueData = value;
                    NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => o.IssueData);
                }
            }
        }

        public TopStoryArticleIssueButton()
        {
            // Set before InitializeComponent so the bindings created while the XAML loads resolve
            // against this control.
            DataContext = this;
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

    }

    public class IssueData : INotifyPropertyChanged
    {
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;                             
                    NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => o.Title);
                }
            }
        }

        public string Date
        {
            get { return _date; }
            set
            {
                if (_date != value)
                {
                    _date = value;
                    NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => o.Date);
                }
            }
        }

        public string IssueId
        {
            get { return _issueId; }
            set
            {
                if (_issueId != value)
                {
                    _issueId = value;
                    NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => o.IssueId);
                }
            }
        }
        /// <summary>
        /// Plain auto-property without notification; it is null when built from the three-string
        /// constructor.
        /// </summary>
        public NdStory Story { get; set; }
        public IssueData(string issueTitle, string issueDate, string id)
        {
            Title = issueTitle;
            Date = issueDate;
            IssueId = id;
            Story = null;
        }

        public IssueData(NdStory story, string id)
        {
            Story = story;
            // For example, the byline "World News - Issue 7" gives the title "World News" and the
            // date "Issue 7" after trimming. With no dash, or a dash at index 0, i is not
            // positive, so the title stays empty and the date falls back to PubDate. A trailing
            // dash also leaves the date empty, so it falls back too. Byline must not be null.
            int i = story.Byline.LastIndexOf('-');
            string title = string.Empty;
            string date = string.Empty;
            if (i > 0)
            {
                title = story.Byline.Substring(0, i);
                date = story.Byline.Substring(i + 1);
            }
            Title = string.IsNullOrEmpty(title) ? string.Empty :  title.Trim();
            Date = string.IsNullOrEmpty(date) ? story.PubDate : date.Trim();
            IssueId = id;
        }

        private string _title;
        private string _date;
        private string _issueId;

        public event PropertyChangedEventHandler PropertyChanged;
    }


}
