/*
 * Manages the local application-data folder behind the thumbnail wall. CreateDirectories copies
 * two data files from the working directory into that folder and makes sure the Images subfolder
 * exists. Cids then reads the cid list file, one cid per line, and ThumbnailPath finds the image
 * whose file name starts with a given cid. The two static methods look up newspaper cids by
 * country or by language through the registry on the shared view-model locator.
 */
namespace Wpf.ImageWall.Thumbs
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Microsoft.SceReader.Newspapers;

    using Wpf.ViewModels;

    public class WallThumbnailFileManager
    {
        #region Fields 

        readonly string _imagesPath;
        readonly string _localAppDataPath;

        #endregion 

        #region Constructors 

        public WallThumbnailFileManager(string localAppDataPath)
        {
            this._localAppDataPath = localAppDataPath;
            this._imagesPath = Path.Combine(localAppDataPath, "Images");
        }

        #endregion 

        #region Properties 

        public string ImagesPath
        {
            get
            {
                return _imagesPath;
            }
        }

        #endregion 

        #region Methods 

        string IssueCollectionFile()
        {
            return Path.Combine(_localAppDataPath, "newspaper_cids.txt");
        }

        /// <summary>
        /// Create directories!
        /// All thumbnails are located under "Images"
        /// </summary>
        public void CreateDirectories()
        {
            CopyFileToLocalApp("titles_BrareVik.com.xml");
            CopyFileToLocalApp("newspaper_cids.txt");
            if (!Directory.Exists(this._imagesPath))
            {
                Directory.CreateDirectory(this._imagesPath);
            }
        }

        private void CopyFileToLocalApp(string fileName)
        {
            var targetFile = Path.Combine(_localAppDataPath, fileName);
            // The relative name is resolved against the current working directory. A missing
            // source is skipped without error, and an existing copy is overwritten.
            var file = Path.GetFullPath(fileName);
            if (File.Exists(file))
            {
                File.Copy(file, targetFile, true);
            }
        }

        public string[] Cids()
        {
            // File.ReadAllLines throws FileNotFoundException if the cid list has not been copied
            // in.
            return File.ReadAllLines(IssueCollectionFile());
        }

        public string ThumbnailPath(string cid)
        {
            // Throws DirectoryNotFoundException unless CreateDirectories has run. Subdirectories
            // are listed along with files.
            var fsArray = new DirectoryInfo(this._imagesPath).GetFileSystemInfos();

            // Matches the text before the first underscore. For cid "abc", "abc_1.jpg" matches,
            // but "abc.jpg" does not. Returns null when nothing matches, or the first match in
            // listing order.
            return (from file in fsArray
                    select new { file, names = file.Name.Split('_') }
                        into entry where entry.names[0] == cid select entry.file.FullName).FirstOrDefault();
        }

        public static IEnumerable<string> CidsByCountry(string countryIsoCode)
        {
            // ToList runs the registry query at once rather than on enumeration.
            return VMLocator.Instance.NdRegistry.SelectByCountry(countryIsoCode).Select(newspaper => newspaper.Cid).ToList();
        }

        public static IEnumerable<string> CidsByLanguage(string language)
        {
            return VMLocator.Instance.NdRegistry.SelectByLanguage(language).Select(newspaper => newspaper.Cid).ToList();
        }

        #endregion
    }
}
