/*
 * NewBaseFolder gives each caller its own new folder under the temp path, named by a fresh GUID,
 * so tests that write files never share output. The fact checks the startup chain: file manager,
 * then registry, then provider.
 */
using System;
using System.IO;
using System.Linq;
using Wpf.ImageWall.Thumbs;
using Xunit;

namespace Wpf.Tests
{
    public class StartTests
    {
        public static string NewBaseFolder()
        {
            var path = Path.Combine(Path.GetTempPath(), "wpf-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        [Fact]
        public void StartChainCyclesLargeAndSmallThumbnailsOfTheShippedCids()
        {
            // MainWindow.InitializeReaderObjects: file manager -> registry -> provider.
            var files = new WallThumbnailFileManager(NewBaseFolder());
            files.CreateDirectories();
            var cids = files.Cids();
            // Cids()[0] and Cids()[1] hold the comma-separated large and small CID lists.
            var large = cids[0].Split(',').Select(c => c.Trim()).ToArray();
            var small = cids[1].Split(',').Select(c => c.Trim()).ToArray();

            var provider = new ThumbnailProvider(new ThumbnailRegistry().CreateThumbnailsFromLargeAndSmall(cids), files.ImagesPath);

            Assert.True(Directory.Exists(files.ImagesPath));
            Assert.Equal(Path.Combine(files.ImagesPath, large[0] + "_225.jpg"), provider.GetNextLarge());
            // After large.Length calls the provider wraps around, so the next call returns the
            // first large thumbnail again.
            for (var i = 1; i < large.Length; i++)
                provider.GetNextLarge();
            Assert.Equal(Path.Combine(files.ImagesPath, large[0] + "_225.jpg"), provider.GetNextLarge());
            Assert.Equal(Path.Combine(files.ImagesPath, small[0] + "_110.jpg"), provider.GetNextSmall());
        }
    }
}
