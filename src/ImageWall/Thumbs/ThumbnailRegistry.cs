namespace Wpf.ImageWall.Thumbs
{
    using System.Collections.Generic;
    using System.Linq;

    public class ThumbnailRegistry
    {
        private const int LARGE_THUMBS_ON_ONE_PAGE = 8;
        private const int SMALL_THUMBS_ON_ONE_PAGE = 29;


        private int _currentCid;
        private string[] _cids;

        private List<Thumbnail> Thumbs { get; set; }

        /// <summary>
        /// cids[0] holds the comma-separated large ids and cids[1] the small ones, so fewer than
        /// two entries throws.
        /// </summary>
        public IList<Thumbnail> CreateThumbnailsFromLargeAndSmall(string[] cids)
        {
            Thumbs = new List<Thumbnail>();
            Thumbs.AddRange(GetThumbNails(ReadCids(cids[0]), 225));
            Thumbs.AddRange(GetThumbNails(ReadCids(cids[1]), 110));
            return Thumbs;
        }

        public IEnumerable<Thumbnail> CreateThumbnailsFromCids(IEnumerable<string> cids)
        {
            _cids = cids.ToArray();
            _currentCid = 0;
            Thumbs = new List<Thumbnail>();
            ReadThumbs();
            return Thumbs;
        }

        /// <summary>
        /// Pages alternate: up to 8 large (225) thumbs, then up to 29 small (110) ones, until the
        /// ids run out. For example, 40 ids give 8 large, 29 small, then 3 large.
        /// </summary>
        private void ReadThumbs()
        {
            do
            {
                CreateThumbs(225, LARGE_THUMBS_ON_ONE_PAGE);
                if (_currentCid >= _cids.Length)
                    return;

                CreateThumbs(110, SMALL_THUMBS_ON_ONE_PAGE);
            } while (_currentCid < _cids.Length);
        }

        private void CreateThumbs(int thumbSize, int maxSize)
        {
            // Clamps the final batch to the ids still left.
            var size = System.Math.Min(maxSize, _cids.Length - _currentCid);
            var thumbNames = _cids.Where((item, ind) => ind >= _currentCid && ind < size + _currentCid);
            Thumbs.AddRange(thumbNames.Select(
                cid => new Thumbnail
                {
                    Cid = cid,
                    Size = thumbSize
                }).ToList());
            _currentCid += size;
        }

        private static IEnumerable<Thumbnail> GetThumbNails(IEnumerable<string> cids, int size)
        {
            return cids.Select(cid => new Thumbnail { Cid = cid, Size = size }).ToList();
        }

        private static IEnumerable<string> ReadCids(string cids)
        {
            // Pieces are trimmed but empty ones are kept, so a trailing comma yields an empty id.
            string[] c = cids.Split(',');
            return c.Select(o => o.Trim()).ToArray();
        }
    }
}
