namespace BrilaRo.Models
{
    /// <summary>
    /// One tool station: its upper and lower tool and the image of the whole setup.
    /// </summary>
    public class ToolStationSetup
    {
        public ToolStationSetup(ToolSetup upperToolSetup, ToolSetup lowerToolSetup, ImageData setupImage)
        {
            UpperToolSetup = upperToolSetup;
            LowerToolSetup = lowerToolSetup;
            SetupImage = setupImage;
        }

        public ToolSetup UpperToolSetup { get; private set; }

        public ToolSetup LowerToolSetup { get; private set; }

        public ImageData SetupImage { get; private set; }
    }
}
