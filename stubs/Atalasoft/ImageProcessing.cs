// Stand-in for Atalasoft dotImage: image commands, computed with System.Drawing, written from
// r2Atalasoft's calls.
namespace Atalasoft.Imaging.ImageProcessing
{
    using System.Drawing;

    /// <summary>
    /// A change to a page; it gives a new page and leaves the one it was given as it is.
    /// </summary>
    public abstract class ImageCommand
    {
        public bool ApplyToAnyPixelFormat { get; set; }

        public AtalaImage ApplyToImage(AtalaImage image)
        {
            return new AtalaImage(Apply(image));
        }

        internal abstract Bitmap Apply(AtalaImage image);
    }

    public enum InterpolationMode
    {
        NearestNeighbor,
        Bilinear
    }

    /// <summary>
    /// The part of a page that a command is limited to.
    /// </summary>
    public class RegionOfInterest
    {
        public RegionOfInterest(Region region)
        {
            Region = region;
        }

        public Region Region { get; private set; }
    }
}

namespace Atalasoft.Imaging.ImageProcessing.Residual
{
    // The viewer imports this namespace and uses none of it; a namespace without a type does
    // not reach another assembly.
    internal static class NamespaceMarker
    {
    }
}

namespace Atalasoft.Imaging.ImageProcessing.Transforms
{
    using System;
    using System.Drawing;

    /// <summary>
    /// Turns the page clockwise about its centre onto a canvas that holds all of it, the exposed
    /// corners filled with the colour.
    /// </summary>
    public class RotateCommand : ImageCommand
    {
        private static readonly RotateFlipType[] QuarterTurns = { RotateFlipType.RotateNoneFlipNone, RotateFlipType.Rotate90FlipNone, RotateFlipType.Rotate180FlipNone, RotateFlipType.Rotate270FlipNone };
        private readonly double _degrees;
        private readonly InterpolationMode _interpolation;
        private readonly Color _fill;

        public RotateCommand(double degrees, Color fillColor) : this(degrees, InterpolationMode.Bilinear, fillColor)
        {
        }

        public RotateCommand(double degrees, InterpolationMode interpolation, Color fillColor)
        {
            _degrees = degrees;
            _interpolation = interpolation;
            _fill = fillColor;
        }

        internal override Bitmap Apply(AtalaImage image)
        {
            Bitmap source = image.Bitmap;
            double quarters = _degrees / 90;
            if (quarters == Math.Floor(quarters))
            {
                Bitmap turned = AtalaImage.Copy(source);
                turned.RotateFlip(QuarterTurns[((int)quarters % 4 + 4) % 4]);
                return turned;
            }
            double radians = _degrees * Math.PI / 180;
            double cos = Math.Abs(Math.Cos(radians)), sin = Math.Abs(Math.Sin(radians));
            int width = (int)Math.Ceiling(source.Width * cos + source.Height * sin - 0.001);
            int height = (int)Math.Ceiling(source.Width * sin + source.Height * cos - 0.001);
            Bitmap result = AtalaImage.Blank(width, height, _fill, source);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.InterpolationMode = _interpolation == InterpolationMode.NearestNeighbor ? System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor : System.Drawing.Drawing2D.InterpolationMode.Bilinear;
                graphics.TranslateTransform(width / 2f, height / 2f);
                graphics.RotateTransform((float)_degrees);
                graphics.DrawImage(source, -source.Width / 2f, -source.Height / 2f, source.Width, source.Height);
            }
            return result;
        }
    }

    /// <summary>
    /// The part of the page inside the rectangle.
    /// </summary>
    public class CropCommand : ImageCommand
    {
        private readonly Rectangle _bounds;

        public CropCommand(Rectangle bounds)
        {
            _bounds = bounds;
        }

        internal override Bitmap Apply(AtalaImage image)
        {
            Rectangle inside = Rectangle.Intersect(_bounds, new Rectangle(Point.Empty, image.Bitmap.Size));
            return image.Bitmap.Clone(inside, image.Bitmap.PixelFormat);
        }
    }

    public enum ResampleMethod
    {
        AlphaSupersample
    }

    /// <summary>
    /// The page scaled to a size.
    /// </summary>
    public class ResampleCommand : ImageCommand
    {
        private readonly Size _size;

        public ResampleCommand(Size size, ResampleMethod method)
        {
            _size = size;
        }

        internal override Bitmap Apply(AtalaImage image)
        {
            Bitmap result = AtalaImage.Blank(_size.Width, _size.Height, Color.Transparent, image.Bitmap);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                graphics.DrawImage(image.Bitmap, new Rectangle(Point.Empty, _size));
            }
            return result;
        }
    }

    /// <summary>
    /// Trims the rows and columns on each side that are all of the top left corner's colour.
    /// </summary>
    public class AutoCropCommand : ImageCommand
    {
        internal override Bitmap Apply(AtalaImage image)
        {
            int[] pixels = image.GetPixels();
            int width = image.Bitmap.Width, height = image.Bitmap.Height, corner = pixels[0];
            int top = 0, bottom = height - 1, left = 0, right = width - 1;
            while (top <= bottom && IsBorder(pixels, width, corner, 0, top, width, 1))
                top++;
            if (top > bottom)
                return AtalaImage.Copy(image.Bitmap);
            while (IsBorder(pixels, width, corner, 0, bottom, width, 1))
                bottom--;
            while (IsBorder(pixels, width, corner, left, top, 1, bottom - top + 1))
                left++;
            while (IsBorder(pixels, width, corner, right, top, 1, bottom - top + 1))
                right--;
            return new CropCommand(Rectangle.FromLTRB(left, top, right + 1, bottom + 1)).Apply(image);
        }

        private static bool IsBorder(int[] pixels, int stride, int corner, int x, int y, int width, int height)
        {
            for (int row = y; row < y + height; row++)
                for (int column = x; column < x + width; column++)
                    if (pixels[row * stride + column] != corner)
                        return false;
            return true;
        }
    }
}
