/*
 * Tests the image wall: thumbnail and flag downloads, TileBoard layouts for both orientations, and
 * WallHotSpotMap hit testing. It also covers how CountriesVM and LanguagesVM split popular from
 * other entries, and how a country or language filter reorders the large thumbnails. NewFactory
 * builds the title registry from a base path and registers the factory and registry on VMLocator's
 * shared instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader;
using Microsoft.SceReader.Newspapers;
using Wpf.ImageWall;
using Wpf.ImageWall.Flags;
using Wpf.ImageWall.Thumbs;
using Wpf.ViewModels;
using Xunit;

namespace Wpf.Tests
{
    public class WallTests
    {
        private static NewspaperFactory NewFactory(string basePath)
        {
            // MainWindow.InitializeNewspaperFactory.
            var factory = new NewspaperFactory();
            factory.CreateNdRegistry(basePath);
            VMLocator.Instance.SetNewspaperFactory(factory);
            VMLocator.Instance.SetNdRegistry(factory.NdRegistry);
            return factory;
        }

        [Fact]
        public void ThumbDownloaderAnnouncesOnlyTheThumbnailsTheServerHas()
        {
            var folder = StartTests.NewBaseFolder();
            var found = Path.Combine(folder, "0101_110.jpg");
            var missing = Path.Combine(folder, "9999_110.jpg");
            var announced = new List<string>();
            var done = new ManualResetEventSlim();
            var recipient = new object();
            Messenger.Default.Register<DownloadThumbnailCompletedMsg>(recipient, m =>
            {
                // Downloads from other tests may announce on the shared messenger, so only files
                // in this test's folder are recorded.
                if (Path.GetDirectoryName(m.Filename) != folder)
                    return;
                lock (announced)
                    announced.Add(m.Filename);
                if (m.Filename == found)
                    done.Set();
            });
            var downloader = new ThumbDownloader(folder, new List<Thumbnail>());
            try
            {
                Messenger.Default.Send(new DownloadThumbnailMsg(missing));
                Messenger.Default.Send(new DownloadThumbnailMsg(found));
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
                // Half a second after the known thumbnail arrives gives any late announcement for
                // the unknown one time to show up before the checks.
                Thread.Sleep(500);
            }
            finally
            {
                Messenger.Default.Unregister(downloader);
                Messenger.Default.Unregister(recipient);
            }

            Assert.True(new FileInfo(found).Length > 0);
            // The unknown thumbnail leaves no file and no announcement; Distinct allows the found
            // file to be announced more than once.
            Assert.False(File.Exists(missing));
            lock (announced)
                Assert.Equal(new[] { found }, announced.Distinct());
        }

        [Fact]
        public void UpdateAllFlagsWritesEachCountrysFlagAndSkipsOneTheServerLacks()
        {
            var files = new WallThumbnailFileManager(StartTests.NewBaseFolder());
            files.CreateDirectories();
            // The registry is read from the images folder's parent, which is the base folder.
            var countries = NewFactory(Path.GetDirectoryName(files.ImagesPath)).GetAllCountries().Select(o => o.Key).ToList();
            var flags = Path.Combine(files.ImagesPath, "Flags");

            // An extra "zz" country puts one flag the server lacks into the run; it must be
            // skipped while the other flags are still written.
            new FlagDownloader(flags, countries.Concat(new[] { new Country("zz", "Nowhere") })).UpdateAllFlags();

            Assert.NotEmpty(countries);
            foreach (var country in countries)
                Assert.True(new FileInfo(Path.Combine(flags, country.IsoCode + ".png")).Length > 0, country.IsoCode);
            Assert.False(File.Exists(Path.Combine(flags, "zz.png")));
        }

        private static List<WallCell> LoadBoard(TileBoard board, ScreenOrientation orientation)
        {
            // ContentDimensions.SetContentDimensions reads the screen (PresentationFramework), which Mono lacks.
            var property = typeof(ContentDimensions).GetProperty("ScreenOrientation");
            // ContentDimensions.Instance is shared, so the orientation is swapped only for the
            // load and restored even if the load throws.
            var before = property.GetValue(ContentDimensions.Instance);
            property.SetValue(ContentDimensions.Instance, orientation);
            try
            {
                board.LoadWallParameters();
            }
            finally
            {
                property.SetValue(ContentDimensions.Instance, before);
            }
            // The cells are computed during the load, so reading them after the restore still
            // reflects the chosen orientation.
            return board.GetCells().ToList();
        }

        [Fact]
        public void TileBoardLaysOutTheCellsOfEachOrientation()
        {
            // GetEmptyTileRectangles and the Tile rectangles go through ScreenDPIResolver, which needs a display.
            var board = new TileBoard();

            var cells = LoadBoard(board, ScreenOrientation.Landscape);
            Assert.Equal(7, board.RowsNumber);
            Assert.Equal(82, cells.Count);
            Assert.Equal(new WallCell { X = 0, Y = 0, HorizontalTiles = 2, VerticalTiles = 3 }, cells[0]);
            Assert.Equal(new WallCell { X = 25, Y = 6, HorizontalTiles = 1, VerticalTiles = 1 }, cells.Last());

            // Reloading the same board replaces its layout, giving 66 cells rather than 82 plus
            // 66.
            cells = LoadBoard(board, ScreenOrientation.Portrait);
            Assert.Equal(11, board.RowsNumber);
            Assert.Equal(66, cells.Count);
            Assert.Equal(new WallCell { X = 0, Y = 9, HorizontalTiles = 2, VerticalTiles = 2 }, cells[5]);
            Assert.Equal(new WallCell { X = 12, Y = 10, HorizontalTiles = 1, VerticalTiles = 1 }, cells.Last());
        }

        [Fact]
        public void HotSpotMapFindsTheThumbnailUnderAPointAndMissesTheGaps()
        {
            var map = new WallHotSpotMap();
            var big = new Rect(3, 3, 226, 282);
            var small = new Rect(235, 3, 110, 90);
            map.Register("0101_225.jpg", big);
            map.Register("0103_110.jpg", small);

            // The big rect covers x 3 to 229 and the small one covers 235 to 345. So x 236 hits
            // the small thumbnail and x 232 falls in the gap.
            Assert.Equal("0103_110.jpg", map.GetImagePath(new Point(236, 4)));
            Assert.Null(map.GetImagePath(new Point(232, 4)));
            Assert.Equal(big, map.GetRect("0101_225.jpg"));

            map.Clear();
            // After Clear, a point inside the old big rect finds nothing.
            Assert.Null(map.GetImagePath(new Point(4, 4)));
        }

        [Fact]
        public void CountriesAndLanguagesSplitIntoPopularAndOtherInTheirOrder()
        {
            var basePath = StartTests.NewBaseFolder();
            var titles = new[]
            {
                "0201 French fr France", "0202 German it Italy", "0203 German de Germany", "0204 English us USA",
                "0205 English us USA", "0206 English es Spain", "0207 Italian it Italy", "0208 Spanish es Spain",
                "0209 Dutch nl Netherlands"
            }.Select(t => t.Split(' '));
            // Each entry splits into cid, language, iso code and country name, and becomes one
            // title element in the titles XML file that CreateNdRegistry reads from the base path.
            File.WriteAllText(Path.Combine(basePath, "titles_BrareVik.com.xml"), "<titles>" + string.Concat(titles.Select(t =>
                $"<title cid='{t[0]}' name='T{t[0]}' language='{t[1]}' rate='1'><country iso='{t[2]}' name='{t[3]}'/></title>")) + "</titles>");
            var factory = new NewspaperFactory();
            factory.CreateNdRegistry(basePath);

            CountriesVM.Initialize(factory.GetAllCountries());
            LanguagesVM.Initialize(factory.GetAllLanguages());

            // USA has 2 (0204, 0205), Italy 2 (0202, 0207) and Germany 1. The popular list also
            // holds null keys, printed as "-".
            Assert.Equal("USA2 - - - Germany1 Italy2", string.Join(" ", CountriesVM.Instance.PopularCountries.Select(p => p.Key == null ? "-" : p.Key.Name + p.Value)));
            // Spain has 2 (0206, 0208), while France and Netherlands have 1 each.
            Assert.Equal("France1 Netherlands1 Spain2", string.Join(" ", CountriesVM.Instance.OtherCountries.Select(p => p.Key.Name + p.Value)));
            // English has 3 and German 2. French and Italian at 1 are popular, but Dutch and
            // Spanish at 1 are not, so the split is not made by count alone.
            Assert.Equal("English3 German2 French1 Italian1", string.Join(" ", LanguagesVM.Instance.PopularLanguages.Select(p => p.Key.Name + p.Value)));
            Assert.Equal("Dutch1 Spanish1", string.Join(" ", LanguagesVM.Instance.OtherLanguages.Select(p => p.Key.Name + p.Value)));
        }

        private static string[] FirstLargeAfterFilter(WallThumbnailFileManager files, IEnumerable<string> cids, int count)
        {
            // MainWindow.DisplayOnWall over the wall's provider from InitializeReaderObjects.
            var provider = new ThumbnailProvider(new ThumbnailRegistry().CreateThumbnailsFromLargeAndSmall(files.Cids()), files.ImagesPath);
            // The provider starts from the shipped CIDs, and InsertRange places the filtered ones
            // ahead, so the first GetNextLarge calls return the matches.
            provider.InsertRange(new ThumbnailRegistry().CreateThumbnailsFromCids(cids));
            return Enumerable.Range(0, count).Select(i => Path.GetFileName(provider.GetNextLarge())).ToArray();
        }

        [Fact]
        public void FilteringByCountryOrLanguagePutsTheMatchingTitlesFirstOnTheWall()
        {
            var files = new WallThumbnailFileManager(StartTests.NewBaseFolder());
            files.CreateDirectories();
            // The returned factory is unused here; the call registers it and its registry on
            // VMLocator before the static CID lookups run.
            NewFactory(Path.GetDirectoryName(files.ImagesPath));

            // Two titles match each filter, and the third name, 0101_225.jpg, follows them in both
            // cases.
            Assert.Equal(new[] { "0108_225.jpg", "0109_225.jpg", "0101_225.jpg" }, FirstLargeAfterFilter(files, WallThumbnailFileManager.CidsByCountry("de"), 3));
            Assert.Equal(new[] { "0104_225.jpg", "0112_225.jpg", "0101_225.jpg" }, FirstLargeAfterFilter(files, WallThumbnailFileManager.CidsByLanguage("French"), 3));
        }
    }
}
