/*
 * Loads an issue's XML data feed from the settings path, converts it into DataFeedContent and
 * hands it to the shared ViewManager, or starts a presenter for top stories from RSS feeds. The
 * ViewManager's navigation events drive the active section and the article view. Messenger
 * messages stop article snapshot generation and start or continue index snapshot generation.
 * Initialize creates the single static instance, and each Display call re-runs InitializeVM to
 * rewire handlers. Section and Sections read straight from the ViewManager, so change
 * notifications are raised after its content or section changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Xml;
using System.Xml.XPath;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Messages;
using Microsoft.SceReader.View;
using Wpf.UI;

namespace Wpf.Reading
{
  public class DataFeedVM : INotifyPropertyChanged
  {
    private Visibility _articleViewVisibility = Visibility.Collapsed;

    private ArticlesVM _articles;

    private static DataFeedVM _instance;

    private TopStoryPresenter _topStoryPresenter;

    public DataFeedVM()
    {
    }

    public Visibility ArticleViewVisibility
    {
      set
      {
        _articleViewVisibility = value;
        this.NotifyPropertyChanged(PropertyChanged, o => ArticleViewVisibility);
        // Whatever value is set, listeners are also told to hide the close-story button.
        Messenger.Default.Send(new ShowCloseStoryButtonMsg(false));
      }
      get { return _articleViewVisibility; }
    }

    public ArticlesVM Articles
    {
      get { return _articles; }
      set
      {
        _articles = value;
        this.NotifyPropertyChanged(PropertyChanged, o => ArticleViewVisibility);
        this.NotifyPropertyChanged(PropertyChanged, o => Articles);
      }
    }

    /// <summary>
    /// All instances and the static Section and Sections properties share this one ViewManager.
    /// </summary>
    private static readonly ViewManager ViewManager = Microsoft.SceReader.ServiceProvider.ViewManager;

    /// <summary>
    /// Returns null for a null document. Otherwise the converter gets the feed file's local path as
    /// its parameter, and any result that is not a DataFeedContent also becomes null.
    /// </summary>
    private static DataFeedContent Convert(XPathDocument document)
    {
      if (document == null)
      {
        return null;
      }

      var converter = Microsoft.SceReader.ServiceProvider.ConverterManager.GetConverter(
          typeof(XPathDocument), typeof(DataFeedContent));

      return converter.Convert(document, typeof(DataFeedContent), SceReaderSettings.DataFeedUri.LocalPath, System.Globalization.CultureInfo.InvariantCulture) as DataFeedContent;
    }

    public void DisplayIssue(string issueId)
    {
      IsTopStoriesFeed = false;
      InitializeVM();

      // Null when the feed file is missing or conversion returns null, in which case the steps
      // under IsSmart are skipped and the current view stays.
      ViewManager.DataFeedContent = GetDataFeedContent(issueId);

      ViewManager.IssueViewingHelper = new IssueViewingHelper();

      if (IsSmart(ViewManager.DataFeedContent))
      {
        // Raised before navigating, so bindings to Sections and Section read the new content.
        NotifyPropertyChange();
        ViewManager.NavigateToHomeDefault();
        //Stop Article Snapshot generation on navigating to Index View
        Messenger.Default.Send(new StoptArticleSnapshotGenerationMsg());
        // Index snapshots are built from the new issue's sections.
        Messenger.Default.Send(new StartIndexSnapshotGenerationMsg(Sections));
      }
    }

    private static bool IsSmart(DataFeedContent dataFeedContent)
    {
      return dataFeedContent != null;
    }

    public void DisplayTopStories(IEnumerable<string> rssFeeds)
    {
      IsTopStoriesFeed = true;
      InitializeVM();

      NotifyPropertyChange();
      //Stop Article Snapshot generation on navigating to Index View
      Messenger.Default.Send(new StoptArticleSnapshotGenerationMsg());
      // Top stories have no sections, so index generation starts with an empty array.
      Messenger.Default.Send(new StartIndexSnapshotGenerationMsg(new Section[] { }));
      // Each call replaces the previous presenter, which is handed this view model.
      _topStoryPresenter = new TopStoryPresenter(this);
      _topStoryPresenter.PresentTopStories(rssFeeds);
    }

    private void InitializeVM()
    {
      // The cache folder is reset under the content base path on every initialization.
      SceReaderSettings.LocalCacheFolder = Path.Combine(ContentDimensions.Instance.BasePath, @"cache");

      // Removed first, so that initializing again for another issue leaves one handler of each.
      ViewManager.NavigatedToStory -= ViewManagerNavigatedToStory;
      ViewManager.NavigatedToStory += ViewManagerNavigatedToStory;
      ViewManager.NavigatedToSection -= ViewManagerNavigatedToSection;
      ViewManager.NavigatedToSection += ViewManagerNavigatedToSection;
      Messenger.Default.Unregister<CloseArticleMsg>(this);
      // Closing an article navigates back to the active section.
      Messenger.Default.Register<CloseArticleMsg>(this, msg => ViewManager.NavigationCommands.NavigateToSectionCommand.Execute(ViewManager.ActiveSection));
    }

    public void NotifyPropertyChange()
    {
      this.NotifyPropertyChanged(PropertyChanged, o => Sections);
      this.NotifyPropertyChanged(PropertyChanged, o => Section);
    }

    private static DataFeedContent GetDataFeedContent(string issueId)
    {
      // A missing feed file yields null rather than an exception.
      if (!File.Exists(SceReaderSettings.DataFeedUri.LocalPath)) return null;
      XPathDocument document;
      using (Stream stream = new FileStream(SceReaderSettings.DataFeedUri.LocalPath, FileMode.Open))
      {
        // DTDs are allowed, a null resolver leaves external references unfetched, and each load
        // gets a new name table.
        var readerSettings = new XmlReaderSettings
        {
          ProhibitDtd = false,
          XmlResolver = null,
          NameTable = new NameTable()
        };

        using (XmlReader xmlReader = XmlReader.Create(stream, readerSettings))
        {
          document = new XPathDocument(xmlReader);
        }
      }

      return Convert(document);
    }

    public static void Initialize()
    {
      // Instance stays null until this runs, and calling it again replaces the instance.
      _instance = new DataFeedVM();
      _instance.InitializeVM();
    }

    public static DataFeedVM Instance
    {
      get { return _instance; }
    }

    public static void RestartIndexGeneration()
    {
      Messenger.Default.Send(new StoptArticleSnapshotGenerationMsg());
      Messenger.Default.Send(new ContinueIndexViewGenerationMsg());
    }

    private void ViewManagerNavigatedToSection(object sender, NavigatedToSectionEventArgs e)
    {
      RestartIndexGeneration();

      // Set before notifying, so the static Section getter returns the new section.
      ViewManager.ActiveSection = e.Section;

      this.NotifyPropertyChanged(PropertyChanged, o => Section);
      // Reaching a section hides the article view and the close-story button.
      ArticleViewVisibility = Visibility.Collapsed;
    }

    private void ViewManagerNavigatedToStory(object sender, NavigatedToStoryEventArgs e)
    {
      // Nothing happens when no story is active, so ArticlesVM is never built from a null story.
      if (ViewManager.ActiveStory == null) return;
      ArticleViewVisibility = Visibility.Visible;
      Articles = new ArticlesVM(ViewManager.ActiveStory, ViewManager.ActiveSection, ViewManager.ActiveStory.IssueId);
    }

    #region Properties

    public event PropertyChangedEventHandler PropertyChanged;

    public static NdSection Section
    {
      // The cast throws if the active section is not an NdSection, while null passes through.
      get { return (NdSection) ViewManager.ActiveSection; }
    }

    public static SectionCollection Sections
    {
      get
      {
        return ViewManager.DataFeedContent == null ? null : ViewManager.DataFeedContent.Sections;
      }
    }

    public bool IsTopStoriesFeed
    {
      get;
      set;
    }
    #endregion
  }
}
