/*
 * Keeps separate small-size and large-size thumbnail sequences and hands out full file paths from
 * them one at a time. The constructor and InsertRange filter their input by size in the same way,
 * so each collection only receives thumbnails of its own size. Reset rewinds both collections
 * together.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Wpf.ImageWall.Thumbs
{
    public class ThumbnailProvider
    {
        private readonly ThumbnailCollection _small;
        private readonly ThumbnailCollection _large;
        private readonly string _path;

        public ThumbnailProvider(IEnumerable<Thumbnail> thumbs, string path)
        {
            _small = GetThumbnailCollection(thumbs, Thumbnail.SMALL_SIZE);
            _large = GetThumbnailCollection(thumbs, Thumbnail.LARGE_SIZE);  
            _path = path;
        }

        private static ThumbnailCollection GetThumbnailCollection(IEnumerable<Thumbnail> input, int size)
        {
            // Null entries and entries with a null or empty Cid are dropped before the size is
            // matched.
            return new ThumbnailCollection(input.Where(t => t != null && !string.IsNullOrEmpty(t.Cid) && t.Size == size));
        }

        public string GetNextSmall()
        {
            // The returned path is the provider's base folder joined with the next thumbnail's
            // FileName.
            return Path.Combine(_path, _small.GetNext().FileName);
        }

        public string GetNextLarge()
        {
            return Path.Combine(_path, _large.GetNext().FileName);
        }

        public void Reset()
        {
            _small.Reset();
            _large.Reset();
        }

        public void InsertRange(IEnumerable<Thumbnail> thumbnails)
        {
            _small.InsertRange(GetThumbnailCollection(thumbnails, Thumbnail.SMALL_SIZE));
            _large.InsertRange(GetThumbnailCollection(thumbnails, Thumbnail.LARGE_SIZE));
        }
    }
}
