// Stand-in for the host engine's adapter: the structures it exchanges with the front end.
using System;

namespace Wpf.Interop
{
    public class VersionInfo
    {
        public VersionInfo(string version, bool newVersionAvailable, bool newVersionRequired)
        {
            Version = version;
            NewVersionAvailable = newVersionAvailable;
            NewVersionRequired = newVersionRequired;
        }

        public string Version { get; }
        public bool NewVersionAvailable { get; }
        public bool NewVersionRequired { get; }
    }

    public struct MyLibraryItem
    {
        public uint ID;
        public uint CID;
        public string IssueID;
        public string Name;
        public int Status;
        public uint Year;
        public int Month;
        public int Day;
    }

    public struct ImgRect
    {
        public int x;
        public int y;
        public int width;
        public int height;

        public ImgRect(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct ImagePostStruct
    {
        public int issueId;
        public int numRects;
        public int pageNumber;
    }

    public struct ImageInfoStruct
    {
        public ImgRect rect;
        public string outFileName;
        public int reqHeight;
        public int reqWidth;
    }

    public struct ParamInfo
    {
        public string value;
    }

    public struct PurchaseConfirmationInfo
    {
        public string subscription_plan;
        public int remaining_free_credits;
        public string additional_newspaper_price;
    }

    public class ArticleInfo
    {
        public ArticleInfo(Guid guid, int pageIndex)
        {
            Guid = guid;
            PageIndex = pageIndex;
        }

        public Guid Guid { get; }
        public int PageIndex { get; }
    }
}
