// Stand-in for the Microsoft.SceReader framework: a chunk, the stories that the article view renders as one run of columns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SceReader.Data;

namespace Microsoft.SceReader
{
    public enum StorySize
    {
        Big,
        Small
    }

    /// <summary>
    /// A big chunk holds one story, a small chunk several short stories laid out one after another. The chunk is
    /// named by its first story. Two chunks are equal when they hold the same stories in the same size and font size.
    /// </summary>
    public class Chunk : IEnumerable<NdStory>
    {
        private readonly List<NdStory> _stories;

        public Chunk(IEnumerable<NdStory> stories, StorySize size, FontSizes fontSize, Guid generationGuid, ChunkOrder order)
        {
            _stories = stories.ToList();
            Size = size;
            FontSize = fontSize;
            GenerationGuid = generationGuid;
            Order = order;
        }

        /// <summary>
        /// Where the chunk lies relative to the story the reader opened: before it, holding it, or after it.
        /// </summary>
        public enum ChunkOrder
        {
            FromStart,
            FromCenter,
            FromEnd
        }

        public int Index
        {
            get { return _stories[0].Index; }
        }

        public string IssueId
        {
            get { return _stories[0].IssueId; }
        }

        public string Title
        {
            get { return _stories[0].Title; }
        }

        public StorySize Size { get; }

        public FontSizes FontSize { get; }

        /// <summary>
        /// The view manager's ArticleGenerationGuid when the chunk was made.
        /// </summary>
        public Guid GenerationGuid { get; }

        public ChunkOrder Order { get; }

        public IEnumerator<NdStory> GetEnumerator()
        {
            return _stories.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override bool Equals(object obj)
        {
            var other = obj as Chunk;
            return other != null && Size == other.Size && FontSize == other.FontSize && _stories.SequenceEqual(other._stories);
        }

        public override int GetHashCode()
        {
            return _stories.Count == 0 ? 0 : _stories[0].GetHashCode() ^ ((int)Size << 4) ^ (int)FontSize;
        }
    }
}
