/*
 * Data holders for one laid-out page element and its top-story button, with equality over Id,
 * Title and PageIndex.
 */
using System;
using Microsoft.SceReader;
using Microsoft.SceReader.Data;

namespace Wpf.Reading
{
  public class TopStoryButtonInfo
  {
    public bool IsLastPage;
    public NdStory Story;
    public double LastColumnSpace;
    public bool IsEnoughSpaceForButton = true;
  }
  
  public class PageDisplayElement : IEquatable<PageDisplayElement>
  {
    
    #region Public Fields
    public int ColumnNumber;
    public string ImageFilePath;
    public StorySize Size;
    public int Columns;
    public int PageIndex;
    public bool HasTopStoryButton;
    public string Title;
    public TopStoryButtonInfo ButtonInfo;
    public bool IsLastPage;
    public bool AddAdditionalColumn;
    public int Id;
    #endregion Public Fields

    #region Public Methods and Operators

    public bool Equals(PageDisplayElement other)
    {
      return Id == other.Id && Title == other.Title && PageIndex == other.PageIndex;
    }

    public override int GetHashCode()
    {
      // Hashes the same three fields that Equals compares, joined as in "7_Title_0", so equal
      // elements get equal hash codes.
      return (Id + "_" + Title + "_" + PageIndex).GetHashCode();
    }
    #endregion Public Methods and Operators
  }
}
