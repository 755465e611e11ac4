/*
 * Holds the event arguments that carry a selected issue's id, and a list of wall cells with
 * helpers that add tiles of three fixed spans anchored at a grid position.
 */
using System;
using System.Collections.Generic;
using Microsoft.SceReader;

namespace Wpf.ImageWall
{
    public class IssueSelectedEventArgs : EventArgs
    {
        public string Id { get; private set; }

        public IssueSelectedEventArgs(string id)
        {
            Id = id;
        }
    }

    internal class CellCollection : List<WallCell>
    {
        /// <summary>
        /// Big tiles span 2 columns by 3 rows, medium ones 2 by 2, and small ones 1 by 1. Only the
        /// small tiles satisfy WallCell.IsSmall.
        /// </summary>
        public void AddBig(int x, int y)
        {
            Add(new WallCell { X = x, Y = y, HorizontalTiles = 2, VerticalTiles = 3 });
        }

        public void AddMedium(int x, int y)
        {
            Add(new WallCell { X = x, Y = y, HorizontalTiles = 2, VerticalTiles = 2 });
        }

        public void AddSmall(int x, int y)
        {
            Add(new WallCell { X = x, Y = y, HorizontalTiles = 1, VerticalTiles = 1 });
        }
    }
}
