// Stand-in for the Microsoft.SceReader framework: the file names of an article page's snapshot, its cropped copy and its chunk's layout XML.
using System.IO;

namespace Microsoft.SceReader.SnapshotReadiness
{
    /// <summary>
    /// Files live in &lt;LocalCacheFolder&gt;\&lt;issueId&gt;\articles\&lt;font size&gt;, so a change of text size does
    /// not reuse pages laid out in the old size. Names carry the chunk's first story index and "vertical" or
    /// "horizontal": &lt;storyIndex&gt;_&lt;orientation&gt;_&lt;page&gt;.png, ..._cropped.png, and
    /// &lt;storyIndex&gt;_&lt;orientation&gt;.xml for the whole chunk.
    /// </summary>
    public class SnapshotFileManager
    {
        private readonly string _folder;
        private readonly string _name;

        public SnapshotFileManager(int storyIndex, int page, bool isVertical, string issueId)
        {
            PageNo = page;
            _folder = Path.Combine(SceReaderSettings.LocalCacheFolder, issueId, "articles", Preferences.Instance.FontSize.ToString());
            _name = string.Format("{0}_{1}", storyIndex, isVertical ? "vertical" : "horizontal");
        }

        public int PageNo { get; }

        public string FileName
        {
            get { return Path.Combine(_folder, string.Format("{0}_{1}.png", _name, PageNo)); }
        }

        public string CroppedPath
        {
            get { return Path.Combine(_folder, string.Format("{0}_{1}_cropped.png", _name, PageNo)); }
        }

        public string XmlPath
        {
            get { return Path.Combine(_folder, _name + ".xml"); }
        }

        public void CreateDirectory()
        {
            Directory.CreateDirectory(_folder);
        }
    }
}
