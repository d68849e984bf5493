// Stand-in for Atalasoft dotImage: document clean-up commands, computed with System.Drawing,
// written from r2Atalasoft's calls.
namespace Atalasoft.Imaging.ImageProcessing.Document
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Atalasoft.Imaging.ImageProcessing.Transforms;

    /// <summary>
    /// Finds the skew of the page's lines within ten degrees from the projection of its dark
    /// pixels, and turns the page back, white filling the corners.
    /// </summary>
    public class AutoDeskewCommand : ImageCommand
    {
        internal override Bitmap Apply(AtalaImage image)
        {
            int[] pixels = image.GetPixels();
            int width = image.Bitmap.Width;
            List<Point> dark = new List<Point>();
            for (int i = 0; i < pixels.Length; i++)
                if (AtalaImage.Luminance(pixels[i]) < 128)
                    dark.Add(new Point(i % width, i / width));

            double skew = BestAngle(dark, image.Bitmap.Size, -10, 10, 0.5);
            skew = BestAngle(dark, image.Bitmap.Size, skew - 0.5, skew + 0.5, 0.05);
            return new RotateCommand(-skew, InterpolationMode.Bilinear, Color.White).Apply(image);
        }

        /// <summary>
        /// The angle whose sheared rows gather the dark pixels most tightly.
        /// </summary>
        private static double BestAngle(List<Point> dark, Size size, double from, double to, double step)
        {
            double best = 0, bestScore = 0;
            int margin = size.Width / 4 + 1;
            for (double degrees = from; degrees <= to + step / 2; degrees += step)
            {
                double slope = Math.Tan(degrees * Math.PI / 180);
                long[] rows = new long[size.Height + 2 * margin];
                foreach (Point point in dark)
                    rows[(int)Math.Round(point.Y - point.X * slope) + margin]++;
                double score = 0;
                foreach (long count in rows)
                    score += (double)count * count;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = degrees;
                }
            }
            return best;
        }
    }

    /// <summary>
    /// A 3 by 3 median of each colour channel: removes salt-and-pepper noise and keeps edges.
    /// </summary>
    public class DocumentMedianCommand : ImageCommand
    {
        internal override Bitmap Apply(AtalaImage image)
        {
            int[] pixels = image.GetPixels(), result = new int[pixels.Length];
            int width = image.Bitmap.Width, height = image.Bitmap.Height;
            int[][] channels = { new int[9], new int[9], new int[9], new int[9] };
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int n = 0;
                    for (int dy = -1; dy <= 1; dy++)
                        for (int dx = -1; dx <= 1; dx++, n++)
                        {
                            int pixel = pixels[Math.Min(Math.Max(y + dy, 0), height - 1) * width + Math.Min(Math.Max(x + dx, 0), width - 1)];
                            for (int c = 0; c < 4; c++)
                                channels[c][n] = (pixel >> (8 * c)) & 255;
                        }
                    int median = 0;
                    for (int c = 0; c < 4; c++)
                    {
                        Array.Sort(channels[c]);
                        median |= channels[c][4] << (8 * c);
                    }
                    result[y * width + x] = median;
                }
            return AtalaImage.FromPixels(result, image.Bitmap);
        }
    }

    /// <summary>
    /// Turns dark specks of one or two pixels that touch no other dark pixel white.
    /// </summary>
    public class DocumentDespeckleCommand : ImageCommand
    {
        internal override Bitmap Apply(AtalaImage image)
        {
            int[] pixels = image.GetPixels();
            int width = image.Bitmap.Width, height = image.Bitmap.Height;
            bool[] seen = new bool[pixels.Length];
            for (int start = 0; start < pixels.Length; start++)
            {
                if (seen[start] || AtalaImage.Luminance(pixels[start]) >= 128)
                    continue;
                List<int> speck = new List<int> { start };
                seen[start] = true;
                for (int i = 0; i < speck.Count; i++)
                {
                    int x = speck[i] % width, y = speck[i] / width;
                    for (int ny = Math.Max(y - 1, 0); ny <= Math.Min(y + 1, height - 1); ny++)
                        for (int nx = Math.Max(x - 1, 0); nx <= Math.Min(x + 1, width - 1); nx++)
                        {
                            int next = ny * width + nx;
                            if (!seen[next] && AtalaImage.Luminance(pixels[next]) < 128)
                            {
                                seen[next] = true;
                                speck.Add(next);
                            }
                        }
                }
                if (speck.Count <= 2)
                    foreach (int pixel in speck)
                        pixels[pixel] = Color.White.ToArgb();
            }
            return AtalaImage.FromPixels(pixels, image.Bitmap);
        }
    }
}
