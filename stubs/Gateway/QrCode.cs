// Gateway stand-in: the QR codes a machine shows, as 8-bit gray frames and binary PGM files.
using ZXing;

namespace Gateway
{
    public static class QrCode
    {
        public static byte[] Gray(string text, out int width, out int height)
        {
            var matrix = new MultiFormatWriter().encode(text, BarcodeFormat.QR_CODE, 240, 240);
            width = matrix.Width;
            height = matrix.Height;
            var pixels = new byte[width * height];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    pixels[y * width + x] = matrix[x, y] ? (byte)0 : (byte)255;
                }
            }
            return pixels;
        }

        public static void WritePgm(string path, string text)
        {
            var pixels = Gray(text, out var width, out var height);
            using var file = File.Create(path);
            var header = System.Text.Encoding.ASCII.GetBytes($"P5\n{width} {height}\n255\n");
            file.Write(header);
            file.Write(pixels);
        }
    }
}
