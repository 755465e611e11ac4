/*
 * Tests reading-side helpers that need no display. A top-stories RSS reader and IssueData are
 * matched to the newspaper registry. ElementPositionResolver's column bookkeeping,
 * PageDisplayElement equality and the work queue of AbstractViewRasterizer are also checked.
 * NewChunk builds a one-story chunk whose story index is the Id that the resolver tests give page
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.SceReader;
using Microsoft.SceReader.Converters;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Newspapers;
using Wpf.Reading;
using Wpf.Reading.Controls;
using Xunit;

namespace Wpf.Tests
{
    public class ReadingTests
    {
        private static Chunk NewChunk(int storyIndex)
        {
            // Only the story index varies; every other argument is fixed, including cid "0101" and
            // an empty image list.
            var story = new NdStory(null, storyIndex, Guid.NewGuid(), "Story", "", "", "", "0101", new ImageData[0]);
            return new Chunk(new[] { story }, StorySize.Big, FontSizes.Medium, Guid.Empty, Chunk.ChunkOrder.FromCenter);
        }

        [Fact]
        public void TopStoryWithoutCidFindsItsNewspaperByTheBylineTitle()
        {
            // MainWindow's top-stories feed as TopStoryPresenter reads it; the article view's issue button
            // (ArticleAsImageViewer.ButtonExecute) for a story without a cid.
            var reader = new TopStoriesReader(new[] { "http://www.newsfeed.example/services/rssnews.ashx?topstories&ccode=us" });
            reader.ReadSections();
            reader.ReadSectionStoriesFromRss(0);
            // Single throws unless exactly one story in the section lacks a cid.
            var story = reader.Sections[0].Stories.Single(s => s.Cid == null);

            var issue = new IssueData(story, string.Empty);

            var factory = new NewspaperFactory();
            // The registry is built from the test base directory, and IssueData's title is then
            // looked up in it to recover the cid the story lacked.
            factory.CreateNdRegistry(AppDomain.CurrentDomain.BaseDirectory);
            Assert.Equal("Evening Courier", issue.Title);
            Assert.Equal("Mon, 14 Dec 2026 08:30:00 GMT", issue.Date);
            Assert.Equal("0102", factory.NdRegistry.GetAll().FirstAndOnly(n => n.Title == issue.Title).Cid);
        }

        [Fact]
        public void ElementPositionResolverPlacesElementsRightAndLeftOfTheLoadedColumns()
        {
            // ArticleAsImageViewer.AddSnapshot: the first free right or left column, spanning elements.
            var loaded = new ElementPositionResolver();
            // An empty resolver offers column 0 on the right.
            Assert.Equal(0, loaded.GetFirstAvailableRightColumn());

            loaded.Add(new PageDisplayElement { Id = 5, PageIndex = 0, ColumnNumber = 0, Columns = 3 });
            loaded.Add(new PageDisplayElement { Id = 5, PageIndex = 1, ColumnNumber = 3, Columns = 2 });
            // Id 5 spans columns 0–2 on page 0 and 3–4 on page 1, and Id 4 spans −2 and −1. The
            // first free right column is therefore 5 and the first free left column is −3.
            loaded.Add(new PageDisplayElement { Id = 4, PageIndex = 0, ColumnNumber = -2, Columns = 2 });

            Assert.Equal(5, loaded.GetFirstAvailableRightColumn());
            Assert.Equal(-3, loaded.GetFirstAvailableLeftColumn());
            // Enumeration yields one entry per spanned column, so Id 5 on page 0 counts three
            // times.
            Assert.Equal(3, loaded.Count(e => e.Id == 5 && e.PageIndex == 0));
            // Column 4 is already held by Id 5's page 1 span, so the add is refused.
            Assert.Throws<ArgumentException>(() => loaded.Add(new PageDisplayElement { Id = 6, ColumnNumber = 4, Columns = 1 }));

            loaded.Clear();
            Assert.True(loaded.IsEmpty);
            // After Clear the right edge is back at 0.
            Assert.Equal(0, loaded.GetFirstAvailableRightColumn());
        }

        [Fact]
        public void ElementPositionResolverFindsAChunkOnlyByItsFirstPage()
        {
            var loaded = new ElementPositionResolver();
            loaded.Add(new PageDisplayElement { Id = 7, PageIndex = 1, ColumnNumber = 3, Columns = 3 });
            // Only a page 1 element of Id 7 is loaded, and that does not count as the chunk being
            // present.
            Assert.False(loaded.ContainsFirstElementOfChunk(NewChunk(7)));

            loaded.Add(new PageDisplayElement { Id = 7, PageIndex = 0, ColumnNumber = 0, Columns = 3 });
            Assert.True(loaded.ContainsFirstElementOfChunk(NewChunk(7)));
            // The reported column is that of the page 0 element (0), not the page 1 element's 3.
            Assert.Equal(0, loaded.GetFirstColumnOfChunk(NewChunk(7)));
            Assert.False(loaded.ContainsFirstElementOfChunk(NewChunk(8)));
        }

        [Fact]
        public void PageDisplayElementsAreEqualByIdTitleAndPage()
        {
            var first = new PageDisplayElement { Id = 1, Title = "T", PageIndex = 0, ColumnNumber = 0, ImageFilePath = "a.png" };
            var moved = new PageDisplayElement { Id = 1, Title = "T", PageIndex = 0, ColumnNumber = 4, ImageFilePath = "b.png" };

            // The two differ only in ColumnNumber and ImageFilePath, yet the set keeps one, so
            // Equals and GetHashCode both ignore those fields.
            Assert.Single(new HashSet<PageDisplayElement> { first, moved });
            Assert.False(first.Equals(new PageDisplayElement { Id = 1, Title = "T", PageIndex = 1 }));
            Assert.False(first.Equals(new PageDisplayElement { Id = 1, Title = "U", PageIndex = 0 }));
            Assert.False(first.Equals(new PageDisplayElement { Id = 2, Title = "T", PageIndex = 0 }));
        }

        /// <summary>
        /// Opens the base class's WorkQueue to the test, so work can be queued on one thread and
        /// drained on another. It records the type of each action that ProcessAction receives.
        /// </summary>
        private class RecordingRasterizer : AbstractViewRasterizer
        {
            public readonly List<DoActionType> Processed = new List<DoActionType>();

            public void Queue(ThreadActions action)
            {
                WorkQueue.DoWork(action);
            }

            public void Drain()
            {
                WorkQueue.ProcessWorkQueue();
            }

            public override void ProcessAction(ThreadActions actionToProcess)
            {
                Processed.Add(actionToProcess.ActionType);
                // Work queued while an action runs is drained in the same pass.
                if (actionToProcess.ActionType == DoActionType.BreakArticleGeneration)
                    WorkQueue.DoWork(new ThreadActions(DoActionType.InsertImage, () => { }));
            }
        }

        [Fact]
        public void WorkQueueDeliversQueuedActionsToItsRasterizerInOrder()
        {
            var rasterizer = new RecordingRasterizer();
            var chunk = NewChunk(1);
            // All three actions are queued on a pool thread, and Wait ensures they are queued
            // before the test thread drains.
            Task.Run(() =>
            {
                rasterizer.Queue(new ThreadActions(DoActionType.CreateHorizontalArticles, chunk));
                rasterizer.Queue(new ThreadActions(DoActionType.CreateVerticalArticles, chunk));
                rasterizer.Queue(new ThreadActions(DoActionType.BreakArticleGeneration));
            }).Wait();

            rasterizer.Drain();
            // The second Drain must add nothing, since the expected list holds each action once,
            // InsertImage included.
            rasterizer.Drain();

            Assert.Equal(new List<DoActionType>
            {
                DoActionType.CreateHorizontalArticles, DoActionType.CreateVerticalArticles,
                DoActionType.BreakArticleGeneration, DoActionType.InsertImage
            }, rasterizer.Processed);
        }
    }
}
