/*
 * Turns cid strings into Thumbnail objects that each carry a size. One path takes two
 * comma-separated lists, the first made large and the second small. The other path pages one
 * sequence into alternating pages of 8 large and 29 small. That path keeps a cursor,
 * _currentCidIndex, over _cids, and CreateThumbnailsFromCids resets it before ReadThumbs. Each
 * CreateThumbs call appends to the shared Thumbs list and advances the cursor.
 */
namespace Wpf.ImageWall.Thumbs
{
    using System.Collections.Generic;
    using System.Linq;

    public class ThumbnailRegistry
    {
        private const int LARGE_THUMBS_ON_ONE_PAGE = 8;
        private const int SMALL_THUMBS_ON_ONE_PAGE = 29;


        private int _currentCidIndex;
        private string[] _cids;

        private List<Thumbnail> Thumbs { get; set; }

        public IList<Thumbnail> CreateThumbnailsFromLargeAndSmall(string[] cids)
        {
            Thumbs = new List<Thumbnail>();
            // Needs at least two elements in cids, or indexing throws IndexOutOfRangeException.
            Thumbs.AddRange(GetThumbNails(ReadCids(cids[0]), Thumbnail.LARGE_SIZE));
            Thumbs.AddRange(GetThumbNails(ReadCids(cids[1]), Thumbnail.SMALL_SIZE));
            return Thumbs;
        }

        public IEnumerable<Thumbnail> CreateThumbnailsFromCids(IEnumerable<string> cids)
        {
            _cids = cids.ToArray();
            _currentCidIndex = 0;
            Thumbs = new List<Thumbnail>();
            ReadThumbs();
            return Thumbs;
        }

        private void ReadThumbs()
        {
            // With 40 cids this takes 8 large (cursor 8), 29 small (cursor 37), then 3 large
            // (cursor 40), and stops.
            do
            {
                CreateThumbs(Thumbnail.LARGE_SIZE, LARGE_THUMBS_ON_ONE_PAGE);
                if (_currentCidIndex >= _cids.Length)
                    return;

                CreateThumbs(Thumbnail.SMALL_SIZE, SMALL_THUMBS_ON_ONE_PAGE);
            } while (_currentCidIndex < _cids.Length);
        }

        private void CreateThumbs(int thumbSize, int maxCount)
        {
            // Clamps the last page to the cids left, so the cursor ends exactly at _cids.Length.
            var count = System.Math.Min(maxCount, _cids.Length - _currentCidIndex);
            var pageCids = _cids.Where((item, ind) => ind >= _currentCidIndex && ind < count + _currentCidIndex);
            Thumbs.AddRange(pageCids.Select(
                cid => new Thumbnail
                {
                    Cid = cid,
                    Size = thumbSize
                }).ToList());
            _currentCidIndex += count;
        }

        private static IEnumerable<Thumbnail> GetThumbNails(IEnumerable<string> cids, int size)
        {
            return cids.Select(cid => new Thumbnail { Cid = cid, Size = size }).ToList();
        }

        private static IEnumerable<string> ReadCids(string cids)
        {
            // Entries are trimmed, and an empty input string still yields one empty cid.
            return cids.Split(',').Select(o => o.Trim()).ToArray();
        }
    }
}
