// Stand-in for the Microsoft.SceReader framework: the reader's text size preference and the scale of each size.
namespace Microsoft.SceReader
{
    public enum FontSizes
    {
        Small,
        Medium,
        Large
    }

    public class Preferences
    {
        public static Preferences Instance { get; } = new Preferences();

        public FontSizes FontSize { get; private set; } = FontSizes.Medium;

        public void SetFontSize(FontSizes size)
        {
            FontSize = size;
        }
    }

    public static class FontSizeSettings
    {
        /// <summary>
        /// One scale per FontSizes member, in the order of its values.
        /// </summary>
        public static double[] GetFontScales()
        {
            return new[] { 0.875, 1.0, 1.25 };
        }
    }
}
