/*
 * Cycles endlessly through a list of thumbnails, and lets thumbnails be added or moved to the
 * front.
 */
using System.Collections.Generic;

namespace Wpf.ImageWall.Thumbs
{
    class ThumbnailCollection
    {
        readonly List<Thumbnail> _thumbs;

        int _current;

        public ThumbnailCollection(IEnumerable<Thumbnail> thumbs)
        {
            _thumbs = new List<Thumbnail>(thumbs);
            Reset();
        }

        public void InsertRange(ThumbnailCollection thumbs)
        {
            foreach (var item in thumbs._thumbs)
            {
                // Removing first, by reference, and then inserting at index 0 moves items that are
                // already present to the front, so they are not listed twice.
                _thumbs.Remove(item);
            }
            _thumbs.InsertRange(0, thumbs._thumbs);
        }

        public Thumbnail GetNext()
        {
            // With three items, successive calls return indices 0, 1, 2, 0 and so on; an empty
            // list throws. Inserts do not adjust the position, so later items shift under it.
            return _thumbs[_current++ % _thumbs.Count];
        }

        public void Reset()
        {
            _current = 0;
        }

        public void Insert(Thumbnail thumbnail)
        {
            _thumbs.Insert(0, thumbnail);
        }
    }
}
