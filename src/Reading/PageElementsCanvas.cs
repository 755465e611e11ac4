/*
 * Keeps a canvas of visuals paired with the display elements they show, with the dictionary and
 * the canvas Children kept in step. AddElement records the pair, adds the visual and places it by
 * column, while RemoveElement and Clear drop both sides, and enumeration yields the elements.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.SceReader;
using System.Linq;
using System.Collections;
using Wpf.UI;

namespace Wpf.Reading
{
	/// <summary>
	/// Collection of elements that may be visible on the screen.
	/// </summary>
	public class PageElementsCanvas : Canvas, IEnumerable< PageDisplayElement >
	{
		public double ColumnWidthWithGap
		{
			get
			{
				// Read from the nearest ArticleAsImageViewer ancestor on each access, so it
				// follows that viewer's current layout.
				return ArticleAsImageViewer.FindAncestorByType< ArticleAsImageViewer >( this ).ActualColumnWidthWithGap;
			}
		}

		public void AddElement( PageDisplayElement element, FrameworkElement visual )
		{
			// Dictionary.Add throws on a duplicate element before the visual reaches Children, so
			// both stay consistent.
			_visibleElements.Add( element, visual );
            this.Children.Add( visual );
            // Column 2 with a 310.4 width gives 620.8, then rounded to screen pixels.
            SetLeft( visual, ScreenDPIResolver.RoundToPixels( element.ColumnNumber * ColumnWidthWithGap ) );
		}

		public bool Contains( PageDisplayElement element )
		{
            return _visibleElements.Keys.Contains( element );
		}

		public void RemoveElement( PageDisplayElement element )
		{
            // The indexer throws for an unknown element, leaving both collections unchanged.
            Children.Remove( _visibleElements[ element ] );
            _visibleElements.Remove( element );
		}

		public IEnumerator< PageDisplayElement > GetEnumerator()
		{
			return _visibleElements.Keys.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Clear()
		{
			Children.Clear();
			_visibleElements.Clear();
		}

		#region Private Fields
		private readonly Dictionary< PageDisplayElement, FrameworkElement > _visibleElements = new Dictionary< PageDisplayElement, FrameworkElement >();
		#endregion // Private Fields

	}
}
