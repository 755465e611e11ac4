using Microsoft.SceReader.Data;

namespace Wpf.Reading
{
    /// <summary>
    /// The story the article view is asked to show.
    /// </summary>
    public class ArticlesVM
    {
        public ArticlesVM(NdStory story, Section section, string issueId)
        {
            Story = story;
        }

        public NdStory Story { get; private set; }
    }
}
