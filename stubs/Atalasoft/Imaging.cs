// Stand-in for Atalasoft dotImage: the image and its collections, written from r2Atalasoft's calls.
namespace Atalasoft.Imaging
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Runtime.InteropServices;

    /// <summary>
    /// A page's pixels, always held as a 32 bpp ARGB bitmap of the page's own resolution.
    /// </summary>
    public class AtalaImage : IDisposable
    {
        internal readonly Bitmap Bitmap;

        public AtalaImage() : this(new Bitmap(1, 1, PixelFormat.Format32bppArgb))
        {
        }

        /// <summary>
        /// Decodes a PNG, JPEG, BMP or TIFF from the stream's position.
        /// </summary>
        public AtalaImage(Stream stream)
        {
            using (Bitmap decoded = new Bitmap(stream))
                Bitmap = Copy(decoded);
        }

        internal AtalaImage(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        /// <summary>
        /// The bitmap is copied whatever the flag says; the caller keeps its own.
        /// </summary>
        public static AtalaImage FromBitmap(Bitmap bitmap, bool shared)
        {
            return new AtalaImage(Copy(bitmap));
        }

        public Bitmap ToBitmap()
        {
            return Copy(Bitmap);
        }

        public void Dispose()
        {
            Bitmap.Dispose();
        }

        internal static Bitmap Copy(Image source)
        {
            Bitmap copy = Blank(source.Width, source.Height, Color.Transparent, source);
            using (Graphics graphics = Graphics.FromImage(copy))
                graphics.DrawImage(source, new Rectangle(0, 0, source.Width, source.Height));
            return copy;
        }

        /// <summary>
        /// A page of one colour with the resolution of the given image.
        /// </summary>
        internal static Bitmap Blank(int width, int height, Color color, Image resolutionOf)
        {
            Bitmap blank = Sized(width, height, resolutionOf);
            using (Graphics graphics = Graphics.FromImage(blank))
                graphics.Clear(color);
            return blank;
        }

        /// <summary>
        /// Under Mono a new bitmap has no resolution: its copies get the 96 dpi that Windows gives.
        /// </summary>
        private static Bitmap Sized(int width, int height, Image resolutionOf)
        {
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            if (resolutionOf.HorizontalResolution > 0 && resolutionOf.VerticalResolution > 0)
                bitmap.SetResolution(resolutionOf.HorizontalResolution, resolutionOf.VerticalResolution);
            else
                bitmap.SetResolution(96, 96);
            return bitmap;
        }

        internal int[] GetPixels()
        {
            int[] pixels = new int[Bitmap.Width * Bitmap.Height];
            BitmapData data = Bitmap.LockBits(new Rectangle(0, 0, Bitmap.Width, Bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            Bitmap.UnlockBits(data);
            return pixels;
        }

        internal static Bitmap FromPixels(int[] pixels, Image resolutionOf)
        {
            Bitmap bitmap = Sized(resolutionOf.Width, resolutionOf.Height, resolutionOf);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
            bitmap.UnlockBits(data);
            return bitmap;
        }

        internal static int Luminance(int argb)
        {
            return (((argb >> 16) & 255) * 299 + ((argb >> 8) & 255) * 587 + (argb & 255) * 114) / 1000;
        }
    }

    /// <summary>
    /// The pages of a workspace and which of them is current.
    /// </summary>
    public class ImageCollection : IEnumerable<AtalaImage>
    {
        private readonly List<AtalaImage> _images = new List<AtalaImage>();
        private int _current = -1;

        internal bool AutoDispose = true;
        internal event Action Changed;

        public int Count
        {
            get { return _images.Count; }
        }

        /// <summary>
        /// Replacing an image keeps its place and, if it was current, makes the new one current;
        /// the old one is disposed unless the workspace says otherwise.
        /// </summary>
        public AtalaImage this[int index]
        {
            get { return _images[index]; }
            set
            {
                AtalaImage old = _images[index];
                _images[index] = value;
                if (AutoDispose && old != value)
                    old.Dispose();
                OnChanged();
            }
        }

        public AtalaImage Current
        {
            get { return _current < 0 ? null : _images[_current]; }
            set
            {
                _current = _images.IndexOf(value);
                OnChanged();
            }
        }

        public void Add(AtalaImage image)
        {
            _images.Add(image);
            if (_current < 0)
                _current = 0;
            OnChanged();
        }

        public void Clear()
        {
            _images.Clear();
            _current = -1;
            OnChanged();
        }

        /// <summary>
        /// Removing the current image makes the next one current, or the previous one at the end.
        /// </summary>
        public void RemoveAt(int index)
        {
            _images.RemoveAt(index);
            if (index < _current || _current == _images.Count)
                _current--;
            OnChanged();
        }

        public void MoveNext()
        {
            if (_current < _images.Count - 1)
                Current = _images[_current + 1];
        }

        public void MovePrevious()
        {
            if (_current > 0)
                Current = _images[_current - 1];
        }

        public void CopyTo(AtalaImage[] array, int index)
        {
            _images.CopyTo(array, index);
        }

        public IEnumerator<AtalaImage> GetEnumerator()
        {
            return _images.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnChanged()
        {
            if (Changed != null)
                Changed();
        }
    }

    /// <summary>
    /// A set of pages without a view.
    /// </summary>
    public class Workspace
    {
        public Workspace()
        {
            Images = new ImageCollection();
        }

        public ImageCollection Images { get; private set; }

        /// <summary>
        /// Whether an image replaced in Images is disposed.
        /// </summary>
        public bool AutoDispose
        {
            get { return Images.AutoDispose; }
            set { Images.AutoDispose = value; }
        }
    }
}
