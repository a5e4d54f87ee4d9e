using System.Collections.Generic;

namespace BrilaRo.Models
{
    /// <summary>
    /// The upper or lower tool of one station: its segments, position and image.
    /// </summary>
    public class ToolSetup
    {
        public ToolSetup(string name, ToolPosition toolPosition, List<ToolSegment> segments, ImageData toolImage)
        {
            Name = name;
            ToolPosition = toolPosition;
            Segments = segments;
            ToolImage = toolImage;
        }

        public string Name { get; private set; }

        public ToolPosition ToolPosition { get; private set; }

        public List<ToolSegment> Segments { get; private set; }

        public ImageData ToolImage { get; private set; }
    }
}
