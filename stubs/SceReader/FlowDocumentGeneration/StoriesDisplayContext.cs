// Stand-in for the Microsoft.SceReader framework: the article view's record of how each chunk was laid out, per text size.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SceReader.Messages;

namespace Microsoft.SceReader.FlowDocumentGeneration
{
    public class BigStoryInfo
    {
        internal BigStoryInfo(string title, int numberOfColumns, double lastColumnAvailableSpace)
        {
            Title = title;
            NumberOfColumns = numberOfColumns;
            LastColumnAvailableSpace = lastColumnAvailableSpace;
        }

        public string Title { get; }
        public int NumberOfColumns { get; }

        /// <summary>
        /// Height left free below the text in the story's last column.
        /// </summary>
        public double LastColumnAvailableSpace { get; }
    }

    public class SmallStoryInfo
    {
        internal SmallStoryInfo(string title, int offsetWithinChunk)
        {
            Title = title;
            OffsetWithinChunk = offsetWithinChunk;
        }

        public string Title { get; }

        /// <summary>
        /// The chunk column the story starts in.
        /// </summary>
        public int OffsetWithinChunk { get; }
    }

    /// <summary>
    /// Filled while chunks are rendered, or from the XML that ArticleSnapshotSaver writes beside a chunk's pages.
    /// Entries are keyed by story index (a small chunk by its first story's index) and text size. The article
    /// thread writes it while the UI thread reads it.
    /// </summary>
    public class StoriesDisplayContext
    {
        private readonly ConcurrentDictionary<(int, FontSizes), BigStoryInfo> _bigStories = new ConcurrentDictionary<(int, FontSizes), BigStoryInfo>();
        private readonly ConcurrentDictionary<(int, FontSizes), SmallStoryInfo> _smallStories = new ConcurrentDictionary<(int, FontSizes), SmallStoryInfo>();
        private readonly ConcurrentDictionary<(int, FontSizes), int> _smallChunkColumns = new ConcurrentDictionary<(int, FontSizes), int>();

        public BigStoryInfo GetBigStoryInfo(int storyIndex, FontSizes fontSize)
        {
            return _bigStories[(storyIndex, fontSize)];
        }

        /// <summary>
        /// The chunk's recorded small stories by story index, in chunk order.
        /// </summary>
        public Dictionary<int, SmallStoryInfo> GetSmallStoryChunkMap(Chunk chunk)
        {
            return chunk.Where(story => _smallStories.ContainsKey((story.Index, chunk.FontSize)))
                        .ToDictionary(story => story.Index, story => _smallStories[(story.Index, chunk.FontSize)]);
        }

        public int GetChunkColumns(Chunk chunk)
        {
            return chunk.Size == StorySize.Big
                       ? GetBigStoryInfo(chunk.Index, chunk.FontSize).NumberOfColumns
                       : _smallChunkColumns[(chunk.Index, chunk.FontSize)];
        }

        public int GetChunkPages(Chunk chunk, ViewType viewType)
        {
            return Utility.PagesFromColumns(GetChunkColumns(chunk), viewType);
        }

        public void AddBigStory(int storyIndex, string title, int columns, double lastColumnAvailableSpace, FontSizes fontSize)
        {
            _bigStories[(storyIndex, fontSize)] = new BigStoryInfo(title, columns, lastColumnAvailableSpace);
        }

        public void AddSmallStory(int storyIndex, string title, int offsetWithinChunk, FontSizes fontSize)
        {
            _smallStories[(storyIndex, fontSize)] = new SmallStoryInfo(title, offsetWithinChunk);
        }

        public void AddSmallStoriesChunk(int chunkIndex, string title, int totalColumns, FontSizes fontSize)
        {
            _smallChunkColumns[(chunkIndex, fontSize)] = totalColumns;
        }

        /// <summary>
        /// Reads &lt;Stories size="Big|Small" totalColumns="n"&gt; and its Story elements as ArticleSnapshotSaver
        /// writes them (numbers in the current culture). A small chunk is named by its first story.
        /// </summary>
        public void LoadXml(string xmlPath, FontSizes fontSize)
        {
            var chunk = XElement.Load(xmlPath);
            int totalColumns = (int)chunk.Attribute("totalColumns");
            var stories = chunk.Elements("Story").ToList();
            if ((string)chunk.Attribute("size") == StorySize.Big.ToString())
            {
                AddBigStory((int)stories[0].Attribute("index"), (string)stories[0].Attribute("title"), totalColumns,
                            double.Parse((string)stories[0].Attribute("lastColumnAvailableSpace"), CultureInfo.CurrentCulture), fontSize);
                return;
            }
            foreach (var story in stories)
            {
                AddSmallStory((int)story.Attribute("index"), (string)story.Attribute("title"), (int)story.Attribute("offsetWithinChunk"), fontSize);
            }
            AddSmallStoriesChunk((int)stories[0].Attribute("index"), (string)stories[0].Attribute("title"), totalColumns, fontSize);
        }
    }
}
