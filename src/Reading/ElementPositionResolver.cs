/*
 * Maps each column an element occupies to that element, so the occupied strip can be extended to
 * the right or the left and a chunk can be found by its first page.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SceReader;

namespace Wpf.Reading
{
  class ElementPositionResolver : IEnumerable<PageDisplayElement>
  {
    private readonly Dictionary<int, PageDisplayElement> _allElementsMap = new Dictionary<int, PageDisplayElement>();
    
    public bool IsEmpty
    {
      get { return _allElementsMap.Count == 0; }
    }
    
    public int GetFirstAvailableRightColumn()
    {
      // Returns one past the highest column, or 0 when empty.
      return _allElementsMap.Count == 0 ? 0 : _allElementsMap.Keys.Max() + 1;
    }

    public void Clear()
    {
      _allElementsMap.Clear();
    }

    public int GetFirstAvailableLeftColumn()
    {
      // Needs at least one element, because Min over no keys throws.
      return _allElementsMap.Keys.Min() - 1;
    }

    public void Add(PageDisplayElement element)
    {
      // An element at column 4 with 2 Columns is stored under keys 4 and 5, and an already used
      // column makes Dictionary.Add throw.
      for (var i = 0; i < element.Columns; i++)
        _allElementsMap.Add(element.ColumnNumber + i, element);
    }

    public IEnumerator<PageDisplayElement> GetEnumerator()
    {
      // An element is yielded once for each column it spans.
      return _allElementsMap.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public bool ContainsFirstElementOfChunk(Chunk chunk)
    {
      return FirstElementOfChunk(chunk).Value != null;
    }

    public int GetFirstColumnOfChunk(Chunk chunk)
    {
      // Call only after ContainsFirstElementOfChunk returns true, because a missing chunk gives a
      // null Value here.
      return FirstElementOfChunk(chunk).Value.ColumnNumber;
    }

    private KeyValuePair<int, PageDisplayElement> FirstElementOfChunk(Chunk chunk)
    {
      // The first element has a matching Id and PageIndex 0; with no match, the default pair has a
      // null Value.
      return _allElementsMap.FirstOrDefault(pair => pair.Value.Id == chunk.Index && pair.Value.PageIndex == 0);
    }
  }
}
