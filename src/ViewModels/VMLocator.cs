/*
 * Acts as a process-wide, lazily created registry that hands out view models and services. Some
 * entries are plain holders filled by their Set methods and read back unchanged, others forward to
 * each view model's own static Instance, and CountriesVM, LanguagesVM, MainWindowVM and DataFeedVM
 * create that instance on first read. The newspaper factory set through SetNewspaperFactory feeds
 * the delegated lookups and the first reads of CountriesVM and LanguagesVM, so it has to be set
 * before those are used.
 */
using System.Collections.Generic;
using Microsoft.SceReader;
using Microsoft.SceReader.Newspapers;
using Wpf.ImageWall.Thumbs;
using Wpf.Reading;

namespace Wpf.ViewModels
{
    public class VMLocator
    {
        #region Properties

        public static VMLocator Instance
        {
            // Created on first read and reused afterwards.
            get { return _instance ?? (_instance = new VMLocator()); }
        }

        public void SetNewspaperFactory(NewspaperFactory newspaperFactory)
        {            
            // Replacing the factory later changes the delegated lookups, but CountriesVM and
            // LanguagesVM keep the data they were first built from.
            _factory = newspaperFactory;        
        }
        #region Delegated Methods
        public IEnumerable<Newspaper> GetAllNewspapers()
        {
            return _factory.GetAllNewspapers();
        }
        public NewspaperFactory NewspaperFactory
        {
            get { return _factory; }
        }
        public Newspaper GetIssueByCid(string cid)
        {
            return _factory.GetIssueByCid(cid);        
        }
        #endregion

        /// <summary>
        /// ImageWallVM, ThumbNailFileManager, NdRegistry and ThumbDownloader return null until
        /// their setter has run.
        /// </summary>
        public ImageWallVM ImageWallVM
        {
            get { return _imageWallVM; }
        }

        public void SetImageWallVM(ImageWallVM imageWallVM)
        {
            _imageWallVM = imageWallVM;        
        }

        public WallThumbnailFileManager ThumbNailFileManager
        {
            get { return _thumbNailManager; }
        }

        public void SetThumbNailFileManager(WallThumbnailFileManager thumbManager)
        {
            _thumbNailManager = thumbManager;        
        }


        public NdRegistry NdRegistry { get; private set; }

        public void SetNdRegistry(NdRegistry ndRegistry)
        {
            NdRegistry = ndRegistry;
        }

        public ThumbDownloader ThumbDownloader
        {
            get { return _thumbDownloader; }
        }

        public void SetThumbDownloader(ThumbDownloader  thumbDownloader)
        {
            _thumbDownloader = thumbDownloader;        
        }


        public MyLibraryVM MyLibraryVM
        {
            get { return MyLibraryVM.Instance; }
        }

        public DownloadDialogDataVM DownloadDataVM
        {
            get { return DownloadDialogDataVM.Instance; }
        }

        public SettingsVM SettingsVM
        {
            get { return SettingsVM.Instance; }
        }

        public AuthorizationDataVM AuthorizationDataVM
        {
            get { return AuthorizationDataVM.Instance; }
        }

        public PurchaseConfirmationVM PurchaseConfirmationVM
        {
            get { return PurchaseConfirmationVM.Instance; }
        }

        public CountriesVM CountriesVM
        {
            get
            {
                // Built only once, from the factory's country list at the first read; a null
                // factory at that point throws.
                if (CountriesVM.Instance==null)
                {
                    CountriesVM.Initialize(_factory.GetAllCountries());
                }
                return CountriesVM.Instance; 
            }
        }

        public MainWindowVM MainWindowVM
        {
            get
            {
                // Unlike the countries and languages entries, this one needs no factory data to be
                // created.
                if (MainWindowVM.Instance == null)
                {
                    MainWindowVM.Initialize();
                }
                return MainWindowVM.Instance;
            }
        }

        public DataFeedVM DataFeedVM
        {
            get 
            {
                if (DataFeedVM.Instance == null)
                {
                    DataFeedVM.Initialize();
                }

                return DataFeedVM.Instance; 
            }
        }

        public LanguagesVM LanguagesVM
        {
            get
            {
                if (LanguagesVM.Instance == null)
                {
                    // Same once-only pattern as CountriesVM, using the factory's language list.
                    LanguagesVM.Initialize(_factory.GetAllLanguages());
                }
                return LanguagesVM.Instance;
            }
        }
        #endregion

        /// <summary>
        /// Holds the single locator returned by Instance.
        /// </summary>
        private static VMLocator _instance;
        private NewspaperFactory _factory;
        private ImageWallVM _imageWallVM;
        private WallThumbnailFileManager _thumbNailManager;
        private ThumbDownloader _thumbDownloader;
    }
}
