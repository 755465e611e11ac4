/*
 * Work item passed to a rasterizer's work queue. It pairs a DoActionType with the payload that
 * type needs. Each constructor sets the type and one payload shape, and leaves the other
 * properties null or default.
 */
using System;
using Microsoft.SceReader;
using Microsoft.SceReader.Data;
using Wpf;
using Wpf.UI;

namespace Wpf.Reading
{
    public class ThreadActions
    {
        public ThreadActions(DoActionType actionType, Action action)
        {
            ActionType=actionType;
            Action = action;
        }
        public ThreadActions(DoActionType actionType, Chunk chunk)
        {
            ActionType = actionType;
            Chunk = chunk;
        }

        /// <summary>
        /// Payload for snapshot requests: the section to render and how images are requested while
        /// rendering it.
        /// </summary>
        public ThreadActions(DoActionType actionType, Section section, ImageRequestBehaviour imageRequestBehaviour)
        {
            ActionType = actionType;
            Section = section;
            ImageRequestBehaviour = imageRequestBehaviour;
        }

        /// <summary>
        /// For actions that carry no payload, such as the break request.
        /// </summary>
        public ThreadActions(DoActionType actionType)
        {
            ActionType = actionType;
        }

        public Action Action { get; private set; }
        public DoActionType ActionType { get; private set; }
        public Chunk Chunk { get; private set; }
        public Section Section { get; private set; }
        public ImageRequestBehaviour ImageRequestBehaviour { get; private set; }
    }
}
