// Stand-in for the Microsoft.SceReader framework: an issue's section snapshots and story position files under the local cache folder.
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.SceReader.SnapshotReadiness;

namespace Microsoft.SceReader
{
    /// <summary>
    /// Section snapshots are PNG files in &lt;LocalCacheFolder&gt;\&lt;issueId&gt;\index, named
    /// &lt;viewType&gt;_&lt;sectionIndex&gt;_&lt;fileNumber&gt;.png. Each new snapshot of a section takes the next file
    /// number, so a file that an image still shows is never overwritten.
    /// </summary>
    public class LocalIssueStorage
    {
        private readonly string _issueFolder;

        public LocalIssueStorage(string issueId)
        {
            _issueFolder = Path.Combine(SceReaderSettings.LocalCacheFolder, issueId);
        }

        private string IndexFolder
        {
            get { return Path.Combine(_issueFolder, "index"); }
        }

        /// <summary>
        /// An image of the file's own size, not stretched. The file is read at once and not kept open.
        /// </summary>
        public static Image LoadSnapshot(string imageFilePath)
        {
            var bitmap = LoadBitmap(imageFilePath);
            return new Image { Source = bitmap, Width = bitmap.Width, Height = bitmap.Height, Stretch = Stretch.None };
        }

        public void LoadSnapshot(Image target, IndexSnapshotId snapshotId, int fileNumber)
        {
            target.Source = LoadBitmap(GetSnapshotPath(snapshotId, fileNumber));
        }

        public void CopySnapshot(IndexSnapshotId snapshotId, int fileNumber, string destinationPath)
        {
            File.Copy(GetSnapshotPath(snapshotId, fileNumber), destinationPath, true);
        }

        /// <summary>
        /// Deletes every snapshot of the issue, article snapshots included.
        /// </summary>
        public void ClearCache()
        {
            if (Directory.Exists(_issueFolder))
            {
                Directory.Delete(_issueFolder, true);
            }
        }

        /// <summary>
        /// One more than the highest number saved for the snapshot id, 0 for the first.
        /// </summary>
        public int GetNextIndexViewSnapshotFileNumber(IndexSnapshotId snapshotId)
        {
            if (!Directory.Exists(IndexFolder))
            {
                return 0;
            }
            string prefix = GetFilePrefix(snapshotId);
            return Directory.GetFiles(IndexFolder, prefix + "*.png")
                            .Select(path => int.Parse(Path.GetFileNameWithoutExtension(path).Substring(prefix.Length)))
                            .DefaultIfEmpty(-1)
                            .Max() + 1;
        }

        /// <summary>
        /// Renders the laid-out control, its margins included, to a PNG file.
        /// </summary>
        public void SaveIndexSnapshot(IndexSnapshotId snapshotId, int fileNumber, FrameworkElement control)
        {
            Directory.CreateDirectory(IndexFolder);
            var bitmap = new RenderTargetBitmap(
                (int)Math.Ceiling(control.ActualWidth + control.Margin.Left + control.Margin.Right),
                (int)Math.Ceiling(control.ActualHeight + control.Margin.Top + control.Margin.Bottom),
                96, 96, PixelFormats.Pbgra32);
            bitmap.Render(control);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = File.Create(GetSnapshotPath(snapshotId, fileNumber)))
            {
                encoder.Save(stream);
            }
        }

        public string GetIndexViewStoryPositionsXmlPath(IndexSnapshotId snapshotId)
        {
            return Path.Combine(IndexFolder, GetFilePrefix(snapshotId) + "positions.xml");
        }

        private string GetSnapshotPath(IndexSnapshotId snapshotId, int fileNumber)
        {
            return Path.Combine(IndexFolder, GetFilePrefix(snapshotId) + fileNumber + ".png");
        }

        private static string GetFilePrefix(IndexSnapshotId snapshotId)
        {
            return string.Format("{0}_{1}_", (int)snapshotId.ViewType, snapshotId.SectionIndex);
        }

        internal static BitmapImage LoadBitmap(string path)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = new Uri(path);
            bitmap.EndInit();
            return bitmap;
        }
    }
}
