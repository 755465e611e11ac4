/*
 * Defines a first-in, first-out queue of sections, each paired with an image request behaviour,
 * with an Enqueue overload that builds the pair from its two parts.
 */
using System.Collections.Generic;
using Microsoft.SceReader.Data;

namespace Wpf.Reading
{
    public class SectionImageRequestBehaviourPair
    {
        public Section Section;
        public UI.ImageRequestBehaviour ImageRequestBehaviour;

        public SectionImageRequestBehaviourPair(Section section, UI.ImageRequestBehaviour imageRequestBehaviour)
        {
            Section = section;
            ImageRequestBehaviour = imageRequestBehaviour;
        }
    }

    public class IndexSnapshotQueue : Queue<SectionImageRequestBehaviourPair>
    {
        public void Enqueue(Section section, UI.ImageRequestBehaviour imageRequestBehaviour)
        {
            // Passing the pair resolves to the base Queue<T>.Enqueue, not back to this overload.
            Enqueue(new SectionImageRequestBehaviourPair(section, imageRequestBehaviour));
        }
    }
}
