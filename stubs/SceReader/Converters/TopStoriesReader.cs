// Stand-in for the Microsoft.SceReader framework: top stories from RSS feeds, one section per feed, and the cache of the fetched feeds.
//
// Each feed is RSS 2.0: <rss><channel><title>Section title</title><item>...</item>...</channel></rss>; an item has
// <title>, <description> (the story text), <pubDate>, optionally <guid> (a GUID, else one is made up), <cid> (the
// four-digit cid of the newspaper the story comes from), <source> (that newspaper's title, which with the pubDate makes
// the story's byline "<source> - <pubDate>"; no source gives an empty byline) and <enclosure url="..."
// type="image/..."/> (the story's picture).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Microsoft.SceReader.Data;

namespace Microsoft.SceReader.Converters
{
    public static class RssCache
    {
        internal static readonly string Folder = Path.Combine(Path.GetTempPath(), "Microsoft.SceReader", "rss");

        internal static string FeedPath(int feedIndex)
        {
            return Path.Combine(Folder, feedIndex + ".xml");
        }

        public static void CleanupCache()
        {
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }
    }

    public class TopStoriesReader
    {
        private const string IssueId = "TopStories";

        // Story indexes are unique within the issue: section i holds i * StoryIndexStride, i * StoryIndexStride + 1, ...
        private const int StoryIndexStride = 1000;

        private readonly List<string> _rssFeeds;

        public TopStoriesReader(IEnumerable<string> rssFeeds)
        {
            _rssFeeds = rssFeeds.ToList();
            Sections = new List<Section>();
        }

        public List<Section> Sections { get; }

        /// <summary>
        /// Fetches every feed into the RSS cache and makes a section of each, titled by its channel. A feed that cannot
        /// be fetched raises WebException.
        /// </summary>
        public void ReadSections()
        {
            Directory.CreateDirectory(RssCache.Folder);
            using (var client = new WebClient())
            {
                for (var i = 0; i < _rssFeeds.Count; i++)
                {
                    client.DownloadFile(_rssFeeds[i], RssCache.FeedPath(i));
                    var channel = XDocument.Load(RssCache.FeedPath(i)).Root.Element("channel");
                    Sections.Add(new NdSection(i, IssueId, (string)channel.Element("title"), new NdPage[0]));
                }
            }
        }

        /// <summary>
        /// Adds the items of the section's cached feed to the section's stories.
        /// </summary>
        public void ReadSectionStoriesFromRss(int sectionIndex)
        {
            var section = Sections[sectionIndex];
            var items = XDocument.Load(RssCache.FeedPath(sectionIndex)).Root.Element("channel").Elements("item");
            var stories = items.Select((item, i) => new NdStory(section, sectionIndex * StoryIndexStride + i, StoryGuid(item),
                                                                (string)item.Element("title"), (string)item.Element("description"),
                                                                Byline(item), (string)item.Element("pubDate"), (string)item.Element("cid"),
                                                                Pictures(item))).ToList();
            lock (section.Stories)
            {
                section.Stories.AddRange(stories);
            }
        }

        private static string Byline(XElement item)
        {
            var source = (string)item.Element("source");
            return source == null ? string.Empty : string.Format("{0} - {1}", source, (string)item.Element("pubDate"));
        }

        /// <summary>
        /// A feed gives no picture size, so the picture is laid out 4:3.
        /// </summary>
        private static IEnumerable<ImageData> Pictures(XElement item)
        {
            return item.Elements("enclosure").Where(enclosure => ((string)enclosure.Attribute("type") ?? "").StartsWith("image/"))
                       .Select(enclosure => new ImageData(0, 0, 4, 3) { Url = (string)enclosure.Attribute("url") });
        }

        private static Guid StoryGuid(XElement item)
        {
            Guid guid;
            return Guid.TryParse((string)item.Element("guid"), out guid) ? guid : Guid.NewGuid();
        }
    }
}
