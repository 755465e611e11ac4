// Stand-in for the Microsoft.SceReader framework: the Messenger messages the screens exchange.
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.SnapshotReadiness;
using Microsoft.SceReader.View;

namespace Microsoft.SceReader.Messages
{
    public class CloseServiceWindowsMsg
    {
        public CloseBehaviour CloseDownloadDialog { get; set; }
        public CloseBehaviour CloseMyLibrary { get; set; }
        public ResetSearchTextBox ResetSearchTextBox { get; set; }
    }

    public class WaitingMsg
    {
        public WaitingMsg(bool showText, string text = "")
        {
            ShowText = showText;
            Text = text;
        }

        public bool ShowText { get; }
        public string Text { get; }
    }

    public class CloseDialogMsg
    {
        public enum DialogType
        {
            Download,
            Purchase,
            NewSubscriptionConsole = Purchase,
            PurchaseRemaining
        }

        public CloseDialogMsg(bool dialogResult, DialogType type)
        {
            DialogResult = dialogResult;
            Type = type;
        }

        public DialogType Type { get; }
        public bool DialogResult { get; }
    }

    public class DoRegistrationMsg { }
    public class ShowAboutInfoMsg { }
    public class DisplayOptionSelector { }
    public class UnfocusSearchBoxMsg { }
    public class AvailableIssueDatesChangedMsg { }
    public class MyLibraryChangedMsg { }
    public class ShowTopStoriesMsg { }
    public class SwitchToWallMsg { }
    public class SwitchToMyLibraryMsg { }
    public class CloseApplicationMsg { }
    public class MimimizeApplicationMsg { }
    public class CloseSplashScreenMsg { }
    public class ScreenOrientationChangedMsg { }
    public class StoptArticleSnapshotGenerationMsg { }
    public class StopIndexSnapshotGenerationMsg { }
    public class PauseIndexViewGenerationMsg { }
    public class ContinueIndexViewGenerationMsg { }
    public class CloseArticleMsg { }

    public class AutoDeliveryIsUpdatedMsg
    {
        public AutoDeliveryIsUpdatedMsg(bool updatedFromOutside)
        {
        }
    }

    public class DownloadImageUriChangedMsg
    {
        public DownloadImageUriChangedMsg(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }

    public class OpenIssueViewerMsg
    {
        public OpenIssueViewerMsg(bool openLatest)
        {
        }
    }

    /// <summary>
    /// Data is the sender's DownloadDialogDataVM, which lives in the front end this assembly cannot reference.
    /// </summary>
    public class DisplayDownloadWindowMsg
    {
        public DisplayDownloadWindowMsg(object data)
        {
            Data = data;
        }

        public object Data { get; }
    }

    public class DoDownloadingMsg
    {
        public DoDownloadingMsg(string cid, DateTime date, bool autoDelivery)
        {
            CID = cid;
            Date = date;
        }

        public string CID { get; }
        public DateTime Date { get; }
    }

    public class DoAutodeliveryOnOrOff
    {
        public DoAutodeliveryOnOrOff(string cid, bool autoDelivery)
        {
            CID = cid;
            AutoDelivery = autoDelivery;
        }

        public string CID { get; }
        public bool AutoDelivery { get; }
    }

    public class SwitchToSectionViewMsg
    {
        public SwitchToSectionViewMsg(string issueId, string issueTitle)
        {
            IssueId = issueId;
            IssueTitle = issueTitle;
        }

        public string IssueId { get; }
        public string IssueTitle { get; }
    }

    public class OpenIssueMsg
    {
        public OpenIssueMsg(string cid)
        {
            CID = cid;
        }

        public string CID { get; }
    }

    public class DeleteIssueMsg
    {
        public DeleteIssueMsg(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public class SetMyLibraryEditModeMsg
    {
        public SetMyLibraryEditModeMsg(bool mode)
        {
            Mode = mode;
        }

        public bool Mode { get; }
    }

    public class SetFontSizeMsg
    {
        public SetFontSizeMsg(FontSizes fontSize)
        {
            FontSize = fontSize;
        }

        public FontSizes FontSize { get; }
    }

    public class AlertMsg
    {
        public AlertMsg(string title, string msg)
        {
            Title = title;
            Msg = msg;
        }

        public string Title { get; }
        public string Msg { get; }
    }

    public class ChangeSectionViewToMsg
    {
        public ChangeSectionViewToMsg(ViewManager.SectionView nextView)
        {
            NextView = nextView;
        }

        public ViewManager.SectionView NextView { get; }
    }

    public class SetCurrentSectionMsg
    {
        public SetCurrentSectionMsg(int sectionId)
        {
            SectionId = sectionId;
        }

        public int SectionId { get; }
    }

    public class ExtSectionChangedMsg
    {
        public ExtSectionChangedMsg(int sectionId)
        {
            SectionId = sectionId;
        }

        public int SectionId { get; }
    }

    public class VisibleAreaChangedMsg
    {
        public VisibleAreaChangedMsg(Thickness topBarMargin, Size visibleArea)
        {
            TopBarMargin = topBarMargin;
            VisibleArea = visibleArea;
        }

        public Thickness TopBarMargin { get; }
        public Size VisibleArea { get; }
    }

    public class ShowCloseStoryButtonMsg
    {
        public ShowCloseStoryButtonMsg(bool showButton)
        {
            ShowButton = showButton;
        }

        public bool ShowButton { get; }
    }

    public class TapMsg
    {
        public TapMsg(Point point)
        {
            Point = point;
        }

        public Point Point { get; }
    }

    public class DoubleTapMsg
    {
        public DoubleTapMsg(Point point)
        {
            Point = point;
        }

        public Point Point { get; }
    }

    public class ImageIsReadyMsg
    {
        public ImageIsReadyMsg(string localPath)
        {
            LocalPath = localPath;
        }

        public string LocalPath { get; }
    }

    public class DownloadImageMsg : IEquatable<DownloadImageMsg>
    {
        public DownloadImageMsg(string downloadPath, string actualLocalPath)
        {
            DownloadPath = downloadPath;
            ActualLocalPath = actualLocalPath;
        }

        public string ActualLocalPath { get; }
        public string DownloadPath { get; }

        public bool Equals(DownloadImageMsg other)
        {
            return other != null && DownloadPath == other.DownloadPath && ActualLocalPath == other.ActualLocalPath;
        }
    }

    public class ExtractImagesMsg : IEquatable<ExtractImagesMsg>
    {
        public ExtractImagesMsg(string actualLocalPath, int issueId, int pageNumber, int reqWidth, int reqHeight, ImageData imageData)
        {
            ActualLocalPath = actualLocalPath;
            IssueId = issueId;
            PageNumber = pageNumber;
            ReqWidth = reqWidth;
            ReqHeight = reqHeight;
            ImageData = imageData;
        }

        public string ActualLocalPath { get; }
        public int IssueId { get; }
        public int PageNumber { get; }
        public int ReqHeight { get; }
        public int ReqWidth { get; }
        public ImageData ImageData { get; }

        public bool Equals(ExtractImagesMsg other)
        {
            return other != null && ActualLocalPath == other.ActualLocalPath && IssueId == other.IssueId
                   && PageNumber == other.PageNumber && ReqWidth == other.ReqWidth && ReqHeight == other.ReqHeight
                   && (ImageData == other.ImageData
                       || (ImageData != null && other.ImageData != null
                           && ImageData.X == other.ImageData.X && ImageData.Y == other.ImageData.Y
                           && ImageData.Width == other.ImageData.Width && ImageData.Height == other.ImageData.Height));
        }
    }

    public class CroppedArticleImageReadyMsg
    {
        public CroppedArticleImageReadyMsg(string croppedPath, Chunk chunk, int pageIndex, int totalColumns)
        {
            CroppedPath = croppedPath;
            Chunk = chunk;
            PageIndex = pageIndex;
            TotalColumns = totalColumns;
        }

        public string CroppedPath { get; }
        public Chunk Chunk { get; }
        public int PageIndex { get; }
        public int TotalColumns { get; }
    }

    public class StartArticleSnapshotGenerationMsg
    {
        public StartArticleSnapshotGenerationMsg(IEnumerable<Chunk> horizontalChunks, IEnumerable<Chunk> verticalChunks)
        {
            HorizontalChunks = horizontalChunks;
            VerticalChunks = verticalChunks;
        }

        public IEnumerable<Chunk> HorizontalChunks { get; }
        public IEnumerable<Chunk> VerticalChunks { get; }
    }

    public class LoadImageInArticleThreadMsg
    {
        public LoadImageInArticleThreadMsg(Action action)
        {
            Action = action;
        }

        public Action Action { get; }
    }

    public class LoadImageInIndexThreadMsg
    {
        public LoadImageInIndexThreadMsg(Action action)
        {
            Action = action;
        }

        public Action Action { get; }
    }

    public class StartIndexSnapshotGenerationMsg
    {
        public StartIndexSnapshotGenerationMsg(IEnumerable<Section> sections)
        {
            Sections = sections;
        }

        public IEnumerable<Section> Sections { get; }
    }

    public class IndexSnapshotReadyMsg
    {
        public IndexSnapshotReadyMsg(IndexSnapshotId indexSnapshotId, int fileNumber)
        {
            IndexSnapshotId = indexSnapshotId;
            FileNumber = fileNumber;
        }

        public IndexSnapshotId IndexSnapshotId { get; }
        public int FileNumber { get; }
    }

    public class TopStoriesButtonImageReadyMsg
    {
        public TopStoriesButtonImageReadyMsg(IndexSnapshotId snapshotId, int fileNumber)
        {
            SnapshotId = snapshotId;
            FileNumber = fileNumber;
        }

        public IndexSnapshotId SnapshotId { get; }
        public int FileNumber { get; }
    }
}
