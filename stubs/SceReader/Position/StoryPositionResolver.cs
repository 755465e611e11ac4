// Stand-in for the Microsoft.SceReader framework: where each story lies on a section snapshot, kept in an XML file beside the snapshot.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Messages;
using Microsoft.SceReader.SnapshotReadiness;

namespace Microsoft.SceReader.Position
{
    public class StoryPositionResolver
    {
        private readonly Dictionary<IndexSnapshotId, Dictionary<int, Rect>> _storyRects = new Dictionary<IndexSnapshotId, Dictionary<int, Rect>>();

        /// <summary>
        /// The stories' rectangles on the snapshot, by story index, as the section's control calculated them.
        /// </summary>
        internal void SetStoryPositions(IndexSnapshotId snapshotId, Dictionary<int, Rect> storyRects)
        {
            _storyRects[snapshotId] = storyRects;
        }

        /// <summary>
        /// Writes &lt;Section&gt; with one &lt;Story index x y width height/&gt; per story, from the rectangles last
        /// calculated for the section in this view type.
        /// </summary>
        public void SerializeSection(Section section, string xmlPath, ViewType viewType)
        {
            var storyRects = _storyRects[new IndexSnapshotId(viewType, section.Index, section.IssueId)];
            new XElement("Section",
                         storyRects.Select(pair => new XElement("Story",
                                                                new XAttribute("index", pair.Key),
                                                                new XAttribute("x", pair.Value.X),
                                                                new XAttribute("y", pair.Value.Y),
                                                                new XAttribute("width", pair.Value.Width),
                                                                new XAttribute("height", pair.Value.Height))))
                .Save(xmlPath);
        }

        /// <summary>
        /// The section's story whose rectangle on the vertical or horizontal snapshot holds the point; null when none
        /// does or the snapshot's positions have not been written yet.
        /// </summary>
        public NdStory GetStoryByPoint(Section section, Point position, bool isVertical)
        {
            var snapshotId = new IndexSnapshotId(isVertical ? ViewType.Landscape : ViewType.Portrait, section.Index, section.IssueId);
            string xmlPath = new LocalIssueStorage(section.IssueId).GetIndexViewStoryPositionsXmlPath(snapshotId);
            if (!File.Exists(xmlPath))
            {
                return null;
            }
            var hit = XElement.Load(xmlPath).Elements("Story").FirstOrDefault(
                story => new Rect((double)story.Attribute("x"), (double)story.Attribute("y"),
                                  (double)story.Attribute("width"), (double)story.Attribute("height")).Contains(position));
            if (hit == null)
            {
                return null;
            }
            lock (section.Stories)
            {
                return section.Stories.FirstOrDefault(story => story.Index == (int)hit.Attribute("index"));
            }
        }
    }
}
