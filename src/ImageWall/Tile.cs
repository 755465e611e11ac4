/*
 * Lays out a wall of fixed-size tiles: each cell is a frame with padding on every side, each size
 * passes through ScreenDPIResolver, and the methods turn grid positions or WallCell spans into
 * Rects for a frame, a whole cell, or a cell without its outer padding.
 */
using System.Windows;
using Microsoft.SceReader;

namespace Wpf.ImageWall
{
  static class Tile
  {
    private const int FRAME_WIDTH = 110;
    private const int FRAME_HEIGHT = 90;

    private const int HOR_PADDING = 3;
    private const int VER_PADDING = 3;

    /// <summary>
    /// The outer cell is the frame plus padding on both sides: 110 + 2*3 = 116 wide and 90 + 2*3 =
    /// 96 high.
    /// </summary>
    private const int OUTER_CELL_WIDTH = FRAME_WIDTH + 2 * HOR_PADDING;
    private const int OUTER_CELL_HEIGHT = FRAME_HEIGHT + 2 * VER_PADDING;

    private static double TileOuterWidth
    {
      get
      {
        return ToPix(OUTER_CELL_WIDTH);
      }
    }

    public static double TileOuterHeight
    {
      get
      {
        return ToPix(OUTER_CELL_HEIGHT);
      }
    }

    private static double TileHorPadding
    {
      get
      {
        return ToPix(HOR_PADDING);
      }
    }

    private static double TileVerPadding
    {
      get
      {
        return ToPix(VER_PADDING);
      }
    }

    private static double FrameHeight
    {
      get
      {
        return ToPix(FRAME_HEIGHT);
      }
    }

    private static double FrameWidth
    {
      get
      {
        return ToPix(FRAME_WIDTH);
      }
    }

    private static double ToPix(int points)
    {
      return ScreenDPIResolver.PixToDevIndPix(points);
    }

    public static Rect GetTileRectForPosition(int col, int row)
    {
      // Offsets by whole outer cells and then by one padding, so column 2 starts at 2*ToPix(116) +
      // ToPix(3).
      return new Rect(TileOuterWidth * col + TileHorPadding, TileOuterHeight * row + TileVerPadding, FrameWidth, FrameHeight);
    }

    public static Rect GetCellRect(WallCell wallCell)
    {
      return new Rect(wallCell.X * TileOuterWidth, wallCell.Y * TileOuterHeight, wallCell.HorizontalTiles * TileOuterWidth, wallCell.VerticalTiles * TileOuterHeight);
    }

    public static Rect GetClickableRect(WallCell wallCell)
    {
      //returns cell rect without padding at all sides
      var cellRect = GetCellRect(wallCell);
      // Padding is removed only at the cell's outer edges, so a cell two tiles wide is
      // 2*ToPix(116) - 2*ToPix(3) wide.
      return new Rect(cellRect.X + TileHorPadding, cellRect.Y + TileVerPadding, cellRect.Width - 2 * TileHorPadding, cellRect.Height - 2 * TileVerPadding);
    }
  }
}
