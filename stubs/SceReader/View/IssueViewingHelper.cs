// Stand-in for the Microsoft.SceReader framework: the open issue's snapshot readiness events and story positions.
using Microsoft.SceReader.Position;
using Microsoft.SceReader.SnapshotReadiness;

namespace Microsoft.SceReader.View
{
    public class IssueViewingHelper
    {
        public ArticleViewReadinessEvents ArticleViewReadinessEvents { get; } = new ArticleViewReadinessEvents();

        public IndexViewReadinessEvents IndexViewReadinessEvents { get; } = new IndexViewReadinessEvents();

        public StoryPositionResolver StoryPositionResolver { get; } = new StoryPositionResolver();
    }
}
