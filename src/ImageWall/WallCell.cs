/*
 * Places a tile at grid X, Y spanning the given tile counts; a tile one column wide counts as
 * small.
 */
namespace Wpf.ImageWall
{
    public struct WallCell
    {
        public int X;
        public int Y;

        public int HorizontalTiles;
        public int VerticalTiles;

        public bool IsSmall { get { return HorizontalTiles == 1; } }
    }
}
