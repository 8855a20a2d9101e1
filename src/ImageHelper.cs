using System.Drawing;

namespace VerifyConfigTool
{
    public static class ImageHelper
    {
        // Each source pixel becomes a times x times block of exactly its colour, alpha included,
        // with no smoothing, so a 15x15 bitmap zoomed 7 times shows 7x7 cells.
        public static Image ZoomImage(Bitmap bmp, int times)
        {
            Bitmap zoomed = new Bitmap(bmp.Width * times, bmp.Height * times);
            for (int y = 0; y < zoomed.Height; y++)
            {
                for (int x = 0; x < zoomed.Width; x++)
                {
                    zoomed.SetPixel(x, y, bmp.GetPixel(x / times, y / times));
                }
            }
            return zoomed;
        }
    }
}
