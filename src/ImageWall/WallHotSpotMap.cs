using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Wpf.ImageWall
{
    /// <summary>
    /// Maps the clickable rectangle of each wall tile to its thumbnail path and back. One path
    /// may be shown on several tiles.
    /// </summary>
    public class WallHotSpotMap
    {
        private readonly List<KeyValuePair<Rect, string>> _hotSpots = new List<KeyValuePair<Rect, string>>();

        public void Register(string imagePath, Rect rect)
        {
            _hotSpots.Add(new KeyValuePair<Rect, string>(rect, imagePath));
        }

        /// <summary>
        /// Gives null when the point hits no rectangle.
        /// </summary>
        public string GetImagePath(Point point)
        {
            return _hotSpots.FirstOrDefault(h => h.Key.Contains(point)).Value;
        }

        /// <summary>
        /// Gives the first rectangle registered for the path.
        /// </summary>
        public Rect GetRect(string imagePath)
        {
            return _hotSpots.First(h => h.Value == imagePath).Key;
        }

        public void Clear()
        {
            _hotSpots.Clear();
        }
    }
}
