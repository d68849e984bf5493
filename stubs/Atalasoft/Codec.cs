// Stand-in for Atalasoft dotImage: TIFF writing and EXIF reading, written from r2Atalasoft's
// calls. The TIFF is written by BitMiracle.LibTiff.NET.
namespace Atalasoft.Imaging.Codec.Tiff
{
    using System.Collections.Generic;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Text;
    using Atalasoft.Imaging.Metadata;
    using BitMiracle.LibTiff.Classic;

    public enum TiffCompression
    {
        /// <summary>CCITT Group 4: the page is made 1-bit, dark pixels black.</summary>
        CCITT4
    }

    /// <summary>
    /// One page of a TIFF, with the EXIF tags to write as its TIFF tags.
    /// </summary>
    public class TiffDirectory
    {
        // The EXIF tags, all ASCII, that a TIFF's directory holds under the same numbers.
        private static readonly int[] TiffTextTags = { 0x010E, 0x010F, 0x0110, 0x0131, 0x0132, 0x013B, 0x013C, 0x8298 };
        private readonly AtalaImage _image;

        public TiffDirectory(AtalaImage image, TiffCompression compression)
        {
            _image = image;
        }

        public ExifCollection ExifTags { get; set; }

        internal void Write(BitMiracle.LibTiff.Classic.Tiff tiff)
        {
            int width = _image.Bitmap.Width, height = _image.Bitmap.Height;
            tiff.SetField(TiffTag.IMAGEWIDTH, width);
            tiff.SetField(TiffTag.IMAGELENGTH, height);
            tiff.SetField(TiffTag.BITSPERSAMPLE, 1);
            tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
            tiff.SetField(TiffTag.COMPRESSION, Compression.CCITTFAX4);
            tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
            tiff.SetField(TiffTag.ROWSPERSTRIP, height);
            tiff.SetField(TiffTag.XRESOLUTION, _image.Bitmap.HorizontalResolution);
            tiff.SetField(TiffTag.YRESOLUTION, _image.Bitmap.VerticalResolution);
            tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
            if (ExifTags != null)
                foreach (PropertyItem tag in ExifTags)
                    if (tag.Type == 2 && System.Array.IndexOf(TiffTextTags, tag.Id) >= 0)
                        tiff.SetField((TiffTag)tag.Id, Encoding.ASCII.GetString(tag.Value).TrimEnd('\0'));

            int[] pixels = _image.GetPixels();
            byte[] row = new byte[(width + 7) / 8];
            for (int y = 0; y < height; y++)
            {
                System.Array.Clear(row, 0, row.Length);
                for (int x = 0; x < width; x++)
                    if (AtalaImage.Luminance(pixels[y * width + x]) < 128)
                        row[x / 8] |= (byte)(0x80 >> (x % 8));
                tiff.WriteScanline(row, y);
            }
            tiff.WriteDirectory();
        }
    }

    /// <summary>
    /// A TIFF of one or more pages.
    /// </summary>
    public class TiffFile
    {
        public TiffFile()
        {
            Images = new List<TiffDirectory>();
        }

        public List<TiffDirectory> Images { get; private set; }

        /// <summary>
        /// Writes the TIFF to the stream and leaves it open, positioned at its end.
        /// </summary>
        public void Save(Stream stream)
        {
            // LibTiff closes the stream it writes to, so it writes to one of its own.
            MemoryStream written = new MemoryStream();
            using (BitMiracle.LibTiff.Classic.Tiff tiff = BitMiracle.LibTiff.Classic.Tiff.ClientOpen("TiffFile", "w", written, new TiffStream()))
                foreach (TiffDirectory directory in Images)
                    directory.Write(tiff);
            byte[] bytes = written.ToArray();
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}

namespace Atalasoft.Imaging.Metadata
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;

    /// <summary>
    /// An image's EXIF tags.
    /// </summary>
    public class ExifCollection : List<PropertyItem>
    {
    }

    public class ExifParser
    {
        /// <summary>
        /// Reads the EXIF tags of the image in the stream and puts the stream back where it was.
        /// libgdiplus reads them from a file only, so the image is copied to one.
        /// </summary>
        public ExifCollection ParseFromImage(Stream stream)
        {
            long position = stream.Position;
            string file = Path.GetTempFileName();
            using (FileStream copy = File.Create(file))
                stream.CopyTo(copy);
            stream.Position = position;
            ExifCollection tags = new ExifCollection();
            using (Image image = Image.FromFile(file))
                tags.AddRange(image.PropertyItems);
            File.Delete(file);
            return tags;
        }
    }
}
