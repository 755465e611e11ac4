using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.SceReader;

namespace Wpf.ImageWall
{
    /// <summary>
    /// The wall layout for the current screen orientation, read from WallParameters.
    /// </summary>
    public class TileBoard
    {
        private readonly CellCollection _cells = new CellCollection();
        private int _columnsNumber;

        public int RowsNumber { get; private set; }

        public void LoadWallParameters()
        {
            var orientation = ContentDimensions.Instance.ScreenOrientation;
            _columnsNumber = WallParameters.GetColumns(orientation);
            RowsNumber = WallParameters.GetRows(orientation);

            _cells.Clear();
            // A cell code is the size letter, the column letter (a = 0) and the row number, so
            // "mc10" is a medium cell at column 2, row 10.
            foreach (string code in WallParameters.GetCellDefinition(orientation))
            {
                int x = code[1] - 'a';
                int y = int.Parse(code.Substring(2));

                switch (code[0])
                {
                    case 'b':
                        _cells.AddBig(x, y);
                        break;
                    case 'm':
                        _cells.AddMedium(x, y);
                        break;
                    default:
                        _cells.AddSmall(x, y);
                        break;
                }
            }
        }

        public IEnumerable<WallCell> GetCells()
        {
            return _cells;
        }

        /// <summary>
        /// The tile rectangle of every grid position that no cell covers.
        /// </summary>
        public IEnumerable<Rect> GetEmptyTileRectangles()
        {
            for (int col = 0; col < _columnsNumber; col++)
                for (int row = 0; row < RowsNumber; row++)
                    if (!_cells.Any(c => col >= c.X && col < c.X + c.HorizontalTiles && row >= c.Y && row < c.Y + c.VerticalTiles))
                        yield return Tile.GetTileRectForPosition(col, row);
        }
    }
}
