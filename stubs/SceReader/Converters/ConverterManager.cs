// Stand-in for the Microsoft.SceReader framework: converter lookup and the converter from an issue's layout.xml to DataFeedContent.
//
// Format of layout.xml (smart/<issueId>/layout.xml; the issue id is the name of the folder holding the file):
//   <issue title="Sample Daily" date="2024-01-15">
//     <section title="Front Page">
//       <page index="0"/>                              page numbers (0-based) that belong to the section
//       <story guid="0d6a1c1e-3a52-4c55-9a8e-1b7f6c2b0001" page="0">
//         <title>Headline</title>
//         <byline>By A. Writer</byline>              optional
//         <pubDate>Mon, 15 Jan 2024 06:00:00 GMT</pubDate>
//         <text>Body text.</text>
//         <image x="40" y="120" width="300" height="200"/>   optional, any number; rectangle on the page image
//       </story>
//     </section>
//   </issue>
// Sections are indexed in document order from 0, stories across the whole issue from 0. The story's page attribute is the
// page it is printed on, whose image its pictures are cut from.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Xml.XPath;
using Microsoft.SceReader.Data;

namespace Microsoft.SceReader.Converters
{
    public class ConverterManager
    {
        /// <summary>
        /// Null when no converter handles the pair.
        /// </summary>
        public IValueConverter GetConverter(Type sourceType, Type targetType)
        {
            return typeof(IXPathNavigable).IsAssignableFrom(sourceType) && targetType == typeof(DataFeedContent)
                       ? new LayoutXmlConverter()
                       : null;
        }
    }

    /// <summary>
    /// Converts a layout.xml document to DataFeedContent; the parameter is the path of the layout.xml file.
    /// </summary>
    internal class LayoutXmlConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var issueId = Path.GetFileName(Path.GetDirectoryName((string)parameter));
            var issue = ((IXPathNavigable)value).CreateNavigator().SelectSingleNode("/issue");
            var sections = new SectionCollection();
            var stories = new StoryCollection();
            var guidStore = new GuidStore();
            foreach (XPathNavigator sectionNode in issue.Select("section"))
            {
                var pages = new List<NdPage>();
                foreach (XPathNavigator pageNode in sectionNode.Select("page"))
                {
                    pages.Add(new NdPage(int.Parse(pageNode.GetAttribute("index", ""), CultureInfo.InvariantCulture)));
                }
                var section = new NdSection(sections.Count, issueId, sectionNode.GetAttribute("title", ""), pages);
                foreach (XPathNavigator storyNode in sectionNode.Select("story"))
                {
                    var images = new List<ImageData>();
                    foreach (XPathNavigator imageNode in storyNode.Select("image"))
                    {
                        images.Add(new ImageData(Number(imageNode, "x"), Number(imageNode, "y"),
                                                 Number(imageNode, "width"), Number(imageNode, "height")));
                    }
                    var story = new NdStory(section, stories.Count, new Guid(storyNode.GetAttribute("guid", "")),
                                            Text(storyNode, "title"), Text(storyNode, "text"), Text(storyNode, "byline"),
                                            Text(storyNode, "pubDate"), null, images)
                        { Page = int.Parse(storyNode.GetAttribute("page", ""), CultureInfo.InvariantCulture) };
                    section.Stories.Add(story);
                    stories.Add(story);
                    guidStore.Add(story.Guid, story);
                }
                sections.Add(section);
            }
            var date = DateTime.Parse(issue.GetAttribute("date", ""), CultureInfo.InvariantCulture);
            return new DataFeedContent(issue.GetAttribute("title", ""), "", date, date, guidStore, stories, sections, sections);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static double Number(XPathNavigator node, string attribute)
        {
            return double.Parse(node.GetAttribute(attribute, ""), CultureInfo.InvariantCulture);
        }

        private static string Text(XPathNavigator node, string element)
        {
            var child = node.SelectSingleNode(element);
            return child == null ? null : child.Value;
        }
    }
}
