namespace BrilaRo.Models
{
    /// <summary>
    /// PNG bytes of an image with its size in pixels.
    /// </summary>
    public class ImageData
    {
        public ImageData(int height, int width, byte[] rawImage)
        {
            Height = height;
            Width = width;
            RawImage = rawImage;
        }

        public int Height { get; private set; }

        public int Width { get; private set; }

        public byte[] RawImage { get; private set; }
    }
}
