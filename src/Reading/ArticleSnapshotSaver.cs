/*
 * Captures a story viewer as an image, crops that image, and can also write an XML description of
 * the stories it shows. Every output location comes from one SnapshotFileManager, built from the
 * snapshot id's story index, page and issue plus the orientation, so all files of a snapshot
 * follow the same naming. A big story is described by a single Story element; small stories get
 * one element per story in the chunk.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SceReader;
using Microsoft.SceReader.Controls;
using Microsoft.SceReader.FlowDocumentGeneration;
using Microsoft.SceReader.Helpers;
using Microsoft.SceReader.SnapshotReadiness;

namespace Wpf.Reading
{
    public class ArticleSnapshotSaver
    {
        private readonly StoryViewer _storyViewer;
        private readonly SnapshotFileManager _fileManager;

        public ArticleSnapshotSaver(ArticleSnapshotId snapshotId, StoryViewer storyViewer, bool isVertical)
        {
            _storyViewer = storyViewer;
            _fileManager = new SnapshotFileManager(snapshotId.StoryIndex, snapshotId.Page, isVertical, snapshotId.IssueId);        
        }

        public void SaveSnapshot(int columns, double columnGap, int numberOfColumnsPerPage, StorySize size, StoriesDisplayContext displayContext, System.Action<System.Action> callMethodInMainThread, Chunk chunk, bool serializeStories)
        {            
            // The directory must exist before the image is written. Cropping then reads the file
            // just saved at FileName and writes its result to CroppedPath.
            _fileManager.CreateDirectory();            
            _storyViewer.SaveImageOfControl(_fileManager.FileName, numberOfColumnsPerPage);           
            _fileManager.FileName.CropImage(columns, columnGap, numberOfColumnsPerPage, _fileManager.CroppedPath);
            if (serializeStories)
            {
                if (size == StorySize.Big)
                    SerializeBigStory(displayContext.GetBigStoryInfo(chunk.Index, chunk.FontSize), chunk.Index, _fileManager.XmlPath);
                else
                    SerializeSmallStories(displayContext.GetSmallStoryChunkMap(chunk), displayContext.GetChunkColumns(chunk), _fileManager.XmlPath);             
            }
        }

        private static void SerializeBigStory(BigStoryInfo storyInfo, int index, string fileName)
        {
            using (var storyWriter = new StreamWriter(fileName))
                storyWriter.Write(GetBigStoryString(storyInfo, index));
        }

        private static void SerializeSmallStories(Dictionary<int, SmallStoryInfo> storyInfoMap, int totalNumberOfColumns, string fileName)
        {
            using (var storyWriter = new StreamWriter(fileName))
                storyWriter.Write(GetSmallStoriesString(storyInfoMap, totalNumberOfColumns));
        }

        private static string GetBigStoryString(BigStoryInfo storyInfo, int index)
        {
            // The title goes through EncodeXml before it is placed in the attribute. In the outer
            // format, placeholder {2} is the column count and {1} is the inner Story element,
            // giving for example Stories size="Big" totalColumns="3" wrapping one Story with index
            // 2.
            var storyString = string.Format("<Story index=\"{0}\" title=\"{1}\" lastColumnAvailableSpace=\"{2}\"/>", index, storyInfo.Title.EncodeXml(), storyInfo.LastColumnAvailableSpace);
            return string.Format("<Stories size=\"{0}\" totalColumns=\"{2}\">{1}</Stories>", StorySize.Big, storyString, storyInfo.NumberOfColumns);
        }

        private static string GetSmallStoriesString(Dictionary<int, SmallStoryInfo> storyInfoMap, int totalNumberOfColumns)
        {
            // Concatenates one Story element per dictionary key, in the dictionary's enumeration
            // order. An empty map yields a Stories element with no children that still carries the
            // totalColumns attribute.
            var storyString = storyInfoMap.Keys.Aggregate("", (current, storyIndex) => current + string.Format("<Story index=\"{0}\" title=\"{1}\" offsetWithinChunk=\"{2}\" />", storyIndex, storyInfoMap[storyIndex].Title.EncodeXml(), storyInfoMap[storyIndex].OffsetWithinChunk));          
            return string.Format("<Stories size=\"{0}\" totalColumns=\"{2}\">{1}</Stories>", StorySize.Small, storyString, totalNumberOfColumns);
        }
    }
}
