// Stand-in for the Microsoft.SceReader framework: the issue data model (feed content, sections, pages, stories, images).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SceReader.Data
{
    public class DataFeedContent
    {
        public DataFeedContent(string title, string description, DateTime published, DateTime updated, GuidStore guidStore,
                               StoryCollection stories, SectionCollection sections, SectionCollection allSections)
        {
            GuidStore = guidStore;
            Stories = stories;
            Sections = sections;
        }

        public SectionCollection Sections { get; }
        public StoryCollection Stories { get; }
        public GuidStore GuidStore { get; }

        /// <summary>
        /// Replaces Stories with the stories of every section, in section order.
        /// </summary>
        public void CombineStoriesFromAllSections()
        {
            lock (Stories)
            {
                Stories.Clear();
                foreach (var section in Sections)
                {
                    lock (section.Stories)
                    {
                        Stories.AddRange(section.Stories);
                    }
                }
            }
        }
    }

    public class Section
    {
        public Section(int index, string issueId, string title)
        {
            Index = index;
            IssueId = issueId;
            Title = title;
            Stories = new StoryCollection();
        }

        public int Index { get; }
        public string IssueId { get; }
        public string Title { get; }
        public StoryCollection Stories { get; }
    }

    public class NdSection : Section
    {
        public NdSection(int index, string issueId, string title, IEnumerable<NdPage> pageList)
            : base(index, issueId, title)
        {
            PageList = pageList;
        }

        public IEnumerable<NdPage> PageList { get; }
    }

    public class NdPage
    {
        public NdPage(int pageIndex)
        {
            PageIndex = pageIndex;
        }

        public int PageIndex { get; }
    }

    public class SectionCollection : List<Section>
    {
        public SectionCollection()
        {
        }

        public SectionCollection(IEnumerable<Section> sections)
            : base(sections)
        {
        }
    }

    public class NdStory
    {
        public NdStory(Section section, int index, Guid guid, string title, string text, string byline, string pubDate,
                       string cid, IEnumerable<ImageData> images)
        {
            Section = section;
            Index = index;
            Guid = guid;
            Title = title;
            Text = text;
            Byline = byline;
            PubDate = pubDate;
            Cid = cid;
            ImageReferenceCollection = new List<ImageData>(images);
        }

        /// <summary>
        /// Unique within the issue.
        /// </summary>
        public int Index { get; }
        public string IssueId { get { return Section.IssueId; } }
        public Guid Guid { get; }
        public string Cid { get; }
        public string Title { get; }
        public string Text { get; }
        public string Byline { get; set; }
        public string PubDate { get; }
        public Section Section { get; }
        public ICollection ImageReferenceCollection { get; }

        /// <summary>
        /// The page the story is printed on, from which its pictures are cut.
        /// </summary>
        internal int Page { get; set; }
    }

    public class StoryCollection : List<NdStory>
    {
    }

    /// <summary>
    /// The issue's stories by guid.
    /// </summary>
    public class GuidStore : Dictionary<Guid, NdStory>
    {
    }

    public class ImageData
    {
        public ImageData(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }

        /// <summary>
        /// Set for a picture from the web (a feed item's enclosure) rather than a rectangle of the story's page.
        /// </summary>
        internal string Url { get; set; }
    }
}
