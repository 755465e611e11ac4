// Stand-in for the Microsoft.SceReader framework: the view manager, which keeps the open feed, the view mode and the active section and story, and navigates between them.
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Messages;

namespace Microsoft.SceReader.View
{
    public class ViewManager
    {
        private IssueViewingHelper _issueViewingHelper;

        public ViewManager()
        {
            NavigationCommands = new ViewNavigationCommands(this);
        }

        public enum SectionView
        {
            BySection,
            BySectionPdf,
            TopStories,
            DetailedView,
            JoyfulScrollMode,
            TaskRefiningMode
        }

        public enum ForceNavigate
        {
            None,
            AlwaysForce
        }

        public event EventHandler IssueViewingHelperChanged;

        public event EventHandler<NavigatedToStoryEventArgs> NavigatedToStory;

        public event EventHandler<NavigatedToSectionEventArgs> NavigatedToSection;

        public SectionView CurrentViewMode { get; set; }

        public DataFeedContent DataFeedContent { get; set; }

        public IssueViewingHelper IssueViewingHelper
        {
            get { return _issueViewingHelper; }
            set
            {
                _issueViewingHelper = value;
                IssueViewingHelperChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Section ActiveSection { get; set; }

        /// <summary>
        /// The story open in the article view; null while a section's index view shows.
        /// </summary>
        public NdStory ActiveStory { get; private set; }

        /// <summary>
        /// New for every navigation to a story; chunks made for an earlier one carry an older guid.
        /// </summary>
        public Guid ArticleGenerationGuid { get; private set; }

        public ViewNavigationCommands NavigationCommands { get; }

        /// <summary>
        /// Shows the section at that position of DataFeedContent.Sections, closing any open story. Without
        /// AlwaysForce nothing happens when that section already shows with no story open.
        /// </summary>
        public void NavigateToSection(int sectionIndex, ForceNavigate force = ForceNavigate.None)
        {
            var section = DataFeedContent.Sections[sectionIndex];
            if (force == ForceNavigate.None && section == ActiveSection && ActiveStory == null)
            {
                return;
            }
            ActiveStory = null;
            ActiveSection = section;
            NavigatedToSection?.Invoke(this, new NavigatedToSectionEventArgs(section));
            Messenger.Default.Send(new SetCurrentSectionMsg(sectionIndex));
        }

        public void NavigateToStory(Guid storyGuid)
        {
            NavigateToStory(DataFeedContent.GuidStore[storyGuid]);
        }

        /// <summary>
        /// Opens the story in its section and starts the article snapshots of that section's stories, one big chunk
        /// per story: the story's own chunk first, then the stories after it, then those before it, nearest first,
        /// in the same order for both orientations.
        /// </summary>
        internal void NavigateToStory(NdStory story)
        {
            ActiveSection = story.Section;
            ActiveStory = story;
            ArticleGenerationGuid = Guid.NewGuid();
            NavigatedToStory?.Invoke(this, new NavigatedToStoryEventArgs());
            Messenger.Default.Send(new ShowCloseStoryButtonMsg(true));

            List<NdStory> stories;
            lock (story.Section.Stories)
            {
                stories = story.Section.Stories.ToList();
            }
            int position = stories.IndexOf(story);
            var chunks = new List<Chunk> { CreateChunk(story, Chunk.ChunkOrder.FromCenter) };
            chunks.AddRange(stories.Skip(position + 1).Select(after => CreateChunk(after, Chunk.ChunkOrder.FromEnd)));
            chunks.AddRange(stories.Take(position).Reverse().Select(before => CreateChunk(before, Chunk.ChunkOrder.FromStart)));
            Messenger.Default.Send(new StartArticleSnapshotGenerationMsg(chunks, chunks));
        }

        public void NavigateToHomeDefault()
        {
            NavigateToSection(0, ForceNavigate.AlwaysForce);
        }

        /// <summary>
        /// Opens the active story again, laid out anew (for example in a new text size).
        /// </summary>
        public void ReNavigateToCurrentStory()
        {
            if (ActiveStory != null)
            {
                NavigateToStory(ActiveStory);
            }
        }

        public void ReNavigateToSection()
        {
            if (ActiveSection != null)
            {
                NavigateToSection(ActiveSection.Index, ForceNavigate.AlwaysForce);
            }
        }

        private Chunk CreateChunk(NdStory story, Chunk.ChunkOrder order)
        {
            return new Chunk(new[] { story }, StorySize.Big, Preferences.Instance.FontSize, ArticleGenerationGuid, order);
        }
    }

    public class NavigatedToSectionEventArgs : EventArgs
    {
        public NavigatedToSectionEventArgs(Section section)
        {
            Section = section;
        }

        public Section Section { get; }
    }

    public class NavigatedToStoryEventArgs : EventArgs
    {
    }
}
