/*
 * Builds a "Top Stories" data feed from RSS feeds. The section list is read synchronously, a new
 * DataFeedContent and IssueViewingHelper are installed on the shared ViewManager, and the view
 * model is notified. Each section's stories are then read on its own background worker. As each
 * section finishes, the stories of all sections are recombined, bylines are rewritten with the
 * newspaper title and a shortened date, and snapshot generation is requested for that section's
 * headlines and stories views. The pending callbacks use whichever reader _topStoriesReader holds
 * when they finish, so calling PresentTopStories again swaps out the reader they index into.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.SceReader;
using Microsoft.SceReader.Converters;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Newspapers;
using Microsoft.SceReader.View;
using Wpf.UI;
using Wpf.ViewModels;
using GalaSoft.MvvmLight.Messaging;

namespace Wpf.Reading
{
    public class TopStoryPresenter
    {
        private static readonly ViewManager ViewManager = ServiceProvider.ViewManager;

        private readonly DataFeedVM _dataFeedVM;

        private TopStoriesReader _topStoriesReader;

        public TopStoryPresenter(DataFeedVM dataFeedVM)
        {
            _dataFeedVM = dataFeedVM;
        }

        public void PresentTopStories(IEnumerable<string> rssFeeds)
        {
            _topStoriesReader = new TopStoriesReader(rssFeeds);
            // Sections must be read before the content is built, because the SectionCollection
            // below wraps them.
            _topStoriesReader.ReadSections();

            // The content starts with an empty story list, which CombineStoriesFromAllSections
            // fills as sections complete; both of its dates are the present moment.
            ViewManager.DataFeedContent =
                new DataFeedContent("Top Stories", "Top Stories from Rss", System.DateTime.Now, System.DateTime.Now,
                                    new GuidStore(), new StoryCollection(), new SectionCollection(_topStoriesReader.Sections), new SectionCollection());
            ViewManager.IssueViewingHelper = new IssueViewingHelper();

            _dataFeedVM.NotifyPropertyChange();

            foreach (var section in _topStoriesReader.Sections)
            {
                // SectonReady looks each section up with Sections[index], so a section's Index
                // must equal its position in that list.
                ReadStoriesAsync(section.Index);
            }
        }

        private void ReadStoriesAsync(int index)
        {
            using (var worker = new BackgroundWorker())
            {
                worker.DoWork += (sender, args) =>
                                     {
                                         ReadSectionStories(index);
                                     };
                // RunWorkerCompleted is raised even when reading throws, so the section is
                // processed either way.
                worker.RunWorkerCompleted += (obj, args) =>
                                                 {
                                                     SectonReady(index);
                                                 };
                worker.RunWorkerAsync();
            }
        }

        private void SectonReady(int index)
        {
            // The stories are recombined on every completion, so the combined list grows section
            // by section and all bylines are rewritten each time.
            ViewManager.DataFeedContent.CombineStoriesFromAllSections();
            UpdateTopStoryByline();

            var section = _topStoriesReader.Sections[index];
            _dataFeedVM.NotifyPropertyChange();

            Messenger.Default.Send(new StartIndexSnapshotGenerationForOneSectionMsg(section, ImageRequestBehaviour.Enqueue, Microsoft.SceReader.Messages.ViewType.SectionHeadlines));
            Messenger.Default.Send(new StartIndexSnapshotGenerationForOneSectionMsg(section, ImageRequestBehaviour.Enqueue, Microsoft.SceReader.Messages.ViewType.SectionStories));
        }

        private static void UpdateTopStoryByline()
        {
            // Locking the Stories collection serializes this loop with any other code that locks
            // the same object.
            lock (ViewManager.DataFeedContent.Stories)
            {
                foreach (var story in ViewManager.DataFeedContent.Stories)
                {
                    // Stories with no cid, or with no newspaper registered for their cid, keep
                    // their existing byline.
                    if (story.Cid == null)
                        continue;

                    var np = VMLocator.Instance.NdRegistry.GetByCid(story.Cid);
                    if (np != null)
                    {
                        story.Byline = string.Format("{0} - {1}", np.Title, FormatTopStoryBylineDate(story.PubDate));
                    }
                }
            }
        }

        private static string FormatTopStoryBylineDate(string pubDate)
        {
            // A null date stays null, so the byline ends with "Title - ".
            if (pubDate == null)
                return pubDate;

            // A value like "Day, DD Mon YYYY hh:mm:ss Zone" splits into six parts and becomes "Mon
            // DD, YYYY"; any other shape is returned unchanged.
            var part = pubDate.Split(' ');
            if (part.Length != 6)
                return pubDate;

            return string.Format("{0} {1}, {2}", part[2], part[1], part[3]);
        }

        private void ReadSectionStories(int sectionIndex)
        {
            _topStoriesReader.ReadSectionStoriesFromRss(sectionIndex);
        }
    }
}
