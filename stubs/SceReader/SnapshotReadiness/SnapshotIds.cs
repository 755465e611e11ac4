// Stand-in for the Microsoft.SceReader framework: the ids of section (index view) and article snapshots, equal when their parts are.
using Microsoft.SceReader.Messages;

namespace Microsoft.SceReader.SnapshotReadiness
{
    /// <summary>
    /// Section and article snapshot ids compared by value: each packs its properties into a tuple
    /// that Equals and GetHashCode use, so equal ids match as dictionary keys.
    /// </summary>
    public class IndexSnapshotId
    {
        public IndexSnapshotId(ViewType viewType, int sectionIndex, string issueId)
        {
            ViewType = viewType;
            SectionIndex = sectionIndex;
            IssueId = issueId;
        }

        public ViewType ViewType { get; }
        public int SectionIndex { get; }
        public string IssueId { get; }

        private (ViewType, int, string) Key
        {
            get { return (ViewType, SectionIndex, IssueId); }
        }

        public override bool Equals(object obj)
        {
            return obj is IndexSnapshotId other && Key.Equals(other.Key);
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }
    }

    /// <summary>
    /// A page of an article chunk, named by the chunk's first story.
    /// </summary>
    public class ArticleSnapshotId
    {
        public ArticleSnapshotId(ViewType viewType, string issueId, int storyIndex, int page)
        {
            ViewType = viewType;
            IssueId = issueId;
            StoryIndex = storyIndex;
            Page = page;
        }

        public ViewType ViewType { get; }
        public string IssueId { get; }
        public int StoryIndex { get; }
        public int Page { get; }

        private (ViewType, string, int, int) Key
        {
            get { return (ViewType, IssueId, StoryIndex, Page); }
        }

        public override bool Equals(object obj)
        {
            return obj is ArticleSnapshotId other && Key.Equals(other.Key);
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }
    }
}
