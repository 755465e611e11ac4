/*
 * Bundles a section, an image request choice and an orientation into one message; the constructor
 * is the only place the three values are set, since the class has no other members that write
 * them.
 */
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Messages;

namespace Wpf.UI
{
    /// <summary>
    /// Asks IndexViewRasterizer for a snapshot of one section in one orientation.
    /// </summary>
    public class StartIndexSnapshotGenerationForOneSectionMsg
    {
        public StartIndexSnapshotGenerationForOneSectionMsg(Section section, ImageRequestBehaviour imageRequestBehaviour, ViewType orientation)
        {
            Section = section;
            ImageRequestBehaviour = imageRequestBehaviour;
            Orientation = orientation;
        }

        public Section Section { get; private set; }
        public ImageRequestBehaviour ImageRequestBehaviour { get; private set; }
        /// <summary>
        /// The orientation is given as a ViewType, not as a ScreenOrientation.
        /// </summary>
        public ViewType Orientation { get; private set; }
    }
}
