/*
 * Checks that Scanning.ConvertJPEG_to_TIFF turns a JPEG into a single 1-bit Group 4 TIFF of the
 * same size that keeps EXIF Make and Model. A boxed page is saved as JPEG, a hand-built EXIF
 * segment is spliced in, and LibTiff reads the result back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using BitMiracle.LibTiff.Classic;
using r2Atalasoft;
using Xunit;

public class ConvertTests
{
    [Fact]
    public void AJpegBecomesAOneBitGroup4TiffThatKeepsItsExifTags()
    {
        MemoryStream jpeg = new MemoryStream();
        ViewerTests.Page(120, 80, new Rectangle(20, 20, 40, 30)).Save(jpeg, ImageFormat.Jpeg);

        MemoryStream converted = new Scanning().ConvertJPEG_to_TIFF(new MemoryStream(WithMakeAndModel(jpeg.ToArray(), "TestMake", "TestModel")));

        converted.Position = 0;
        using (Tiff tiff = Tiff.ClientOpen("converted", "r", converted, new TiffStream()))
        {
            Assert.Equal(1, tiff.NumberOfDirectories());
            Assert.Equal(120, tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt());
            Assert.Equal(80, tiff.GetField(TiffTag.IMAGELENGTH)[0].ToInt());
            Assert.Equal(1, tiff.GetField(TiffTag.BITSPERSAMPLE)[0].ToInt());
            Assert.Equal(Compression.CCITTFAX4, (Compression)tiff.GetField(TiffTag.COMPRESSION)[0].ToInt());
            Assert.Equal("TestMake", tiff.GetField(TiffTag.MAKE)[0].ToString());
            Assert.Equal("TestModel", tiff.GetField(TiffTag.MODEL)[0].ToString());
            // In MINISWHITE a set bit is black, so a dark pixel is one whose bit equals darkBit.
            int darkBit = (Photometric)tiff.GetField(TiffTag.PHOTOMETRIC)[0].ToInt() == Photometric.MINISWHITE ? 1 : 0;
            byte[] row = new byte[tiff.ScanlineSize()];
            // Rows 0 to 35 are read in turn, leaving row 35 in the buffer; it crosses the box,
            // which spans x 20 to 59 and y 20 to 49.
            for (int y = 0; y <= 35; y++)
                tiff.ReadScanline(row, y);
            // Pixel x sits in byte x/8, high bit first; x = 40 is the top bit of byte 5.
            Func<int, bool> dark = x => ((row[x / 8] >> (7 - x % 8)) & 1) == darkBit;
            Assert.True(dark(40));
            Assert.False(dark(100));
        }
    }

    // The JPEG with an EXIF segment holding a Make and a Model tag after its start marker.
    private static byte[] WithMakeAndModel(byte[] jpeg, string make, string model)
    {
        List<byte> exif = new List<byte>(Encoding.ASCII.GetBytes("Exif\0\0II*\0\x08\0\0\0\x02\0"));
        // Text values come after the IFD: 8-byte header, 2-byte count, two 12-byte entries and a
        // 4-byte next offset, so Make starts at 38 from the II header.
        int valueOffset = 8 + 2 + 2 * 12 + 4;
        foreach (KeyValuePair<ushort, string> tag in new Dictionary<ushort, string> { { 0x010F, make }, { 0x0110, model } })
        {
            exif.AddRange(BitConverter.GetBytes(tag.Key));
            exif.AddRange(BitConverter.GetBytes((ushort)2));
            exif.AddRange(BitConverter.GetBytes(tag.Value.Length + 1));
            exif.AddRange(BitConverter.GetBytes(valueOffset));
            valueOffset += tag.Value.Length + 1;
        }
        exif.AddRange(new byte[4]);
        exif.AddRange(Encoding.ASCII.GetBytes(make + "\0" + model + "\0"));
        // APP1 marker, then a big-endian length counting its own two bytes plus the EXIF data; it
        // goes right after the start marker.
        byte[] segment = { 0xFF, 0xE1, (byte)((exif.Count + 2) >> 8), (byte)(exif.Count + 2) };
        return jpeg.Take(2).Concat(segment).Concat(exif).Concat(jpeg.Skip(2)).ToArray();
    }
}
