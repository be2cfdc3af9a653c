// Stand-in for WriteableBitmapEx: filling a bitmap with one colour.
namespace System.Windows.Media.Imaging
{
    public static class WriteableBitmapExtensions
    {
        /// <summary>
        /// Sets every pixel to the colour, premultiplied by its alpha as the 32-bit BGRA formats
        /// store it; a transparent colour gives all zeros.
        /// </summary>
        public static void Clear(this WriteableBitmap bmp, Color color)
        {
            int a = color.A;
            int pixel = (a << 24) | ((color.R * a / 255) << 16) | ((color.G * a / 255) << 8) | (color.B * a / 255);
            var pixels = new int[bmp.PixelWidth * bmp.PixelHeight];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = pixel;
            }
            bmp.WritePixels(new Int32Rect(0, 0, bmp.PixelWidth, bmp.PixelHeight), pixels, bmp.PixelWidth * 4, 0);
        }
    }
}
