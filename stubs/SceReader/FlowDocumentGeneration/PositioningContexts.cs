// Stand-in for the Microsoft.SceReader framework: the columns that document generation gave each story of a chunk.
using System.Collections.Generic;

namespace Microsoft.SceReader.FlowDocumentGeneration
{
    public class BigStoriesPositioningContext
    {
        private readonly int _storyColumnLimit;
        private readonly Dictionary<int, int> _columns = new Dictionary<int, int>();
        private readonly Dictionary<int, double> _lastColumnAvailableSpace = new Dictionary<int, double>();

        /// <param name="storyColumnLimit">Columns on one page.</param>
        public BigStoriesPositioningContext(int storyColumnLimit)
        {
            _storyColumnLimit = storyColumnLimit;
        }

        public int GetStoryColumns(int storyIndex)
        {
            return _columns[storyIndex];
        }

        public double GetStoryLastColumnAvailableSpace(int storyIndex)
        {
            return _lastColumnAvailableSpace[storyIndex];
        }

        public int GetStoryPages(int storyIndex)
        {
            return (GetStoryColumns(storyIndex) + _storyColumnLimit - 1) / _storyColumnLimit;
        }

        internal void SetStory(int storyIndex, int columns, double lastColumnAvailableSpace)
        {
            _columns[storyIndex] = columns;
            _lastColumnAvailableSpace[storyIndex] = lastColumnAvailableSpace;
        }
    }

    /// <summary>
    /// Small stories follow one another, each starting a new column.
    /// </summary>
    public class SmallStoriesPositioningContext
    {
        private readonly int _storyColumnLimit;
        private readonly Dictionary<int, int> _columns = new Dictionary<int, int>();
        private readonly Dictionary<int, int> _offsets = new Dictionary<int, int>();
        private int _totalColumns;

        /// <param name="storyColumnLimit">Columns on one page.</param>
        public SmallStoriesPositioningContext(int storyColumnLimit)
        {
            _storyColumnLimit = storyColumnLimit;
        }

        /// <summary>
        /// Columns of each story, by story index.
        /// </summary>
        public Dictionary<int, int> GetStoryColumnMap()
        {
            return new Dictionary<int, int>(_columns);
        }

        public int GetOffsetWithinChunk(int storyIndex)
        {
            return _offsets[storyIndex];
        }

        public int GetTotalColumns()
        {
            return _totalColumns;
        }

        public int GetTotalPages()
        {
            return (_totalColumns + _storyColumnLimit - 1) / _storyColumnLimit;
        }

        internal void AddStory(int storyIndex, int columns)
        {
            _offsets[storyIndex] = _totalColumns;
            _columns[storyIndex] = columns;
            _totalColumns += columns;
        }
    }
}
