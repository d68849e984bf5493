/*
 * Exercises DocumentImaging through its viewer: in-memory pages are opened, a command runs, and
 * sizes, pixels, the current image or the zoom are checked. xUnit builds a new ViewerTests for
 * each test, so each gets a fresh DocumentImaging; PrintTests reuses Page and Open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Atalasoft.Imaging.WinControls;
using r2Atalasoft;
using Velneto.RISr2.Lib.Scanning;
using Velneto.RISr2.r2Common.Scanning;
using Xunit;

public class ViewerTests
{
    private readonly DocumentImaging imaging = new DocumentImaging();

    private WorkspaceViewer Viewer
    {
        get { return (WorkspaceViewer)imaging.ProvideEditorControl(); }
    }

    /// <summary>
    /// A white page with a black box; Rectangle.Empty fills nothing and gives a blank page.
    /// </summary>
    internal static Bitmap Page(int width, int height, Rectangle box)
    {
        Bitmap page = new Bitmap(width, height);
        using (Graphics graphics = Graphics.FromImage(page))
        {
            graphics.Clear(Color.White);
            graphics.FillRectangle(Brushes.Black, box);
        }
        return page;
    }

    /// <summary>
    /// Red rises with x and green with y, so a pixel's place survives a turn; at width 200, x = 100
    /// gives red 100*255/200 = 127.
    /// </summary>
    private static Bitmap Gradient(int width, int height)
    {
        Bitmap page = new Bitmap(width, height);
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                page.SetPixel(x, y, Color.FromArgb(x * 255 / width, y * 255 / height, 128));
        return page;
    }

    internal static void Open(DocumentImaging imaging, ScanDocType docType, params Bitmap[] pages)
    {
        imaging.xOpen(pages.Select(page => new Bitmap_With_ScanDocKey { Scan = page }).ToList(), docType, docType != null);
    }

    private Size[] Sizes()
    {
        return imaging.GetBitmaps().Select(page => page.Size).ToArray();
    }

    private int CurrentWidth()
    {
        return Viewer.Images.Current.ToBitmap().Width;
    }

    [Fact]
    public void OpenedPagesComeBackAsBitmaps()
    {
        Open(imaging, null, Page(200, 100, Rectangle.Empty), Page(50, 80, Rectangle.Empty));
        Assert.Equal(new[] { new Size(200, 100), new Size(50, 80) }, Sizes());
    }

    [Fact]
    public void OpeningWithTheFlagButNoDocumentTypeKeepsThePagesWhole()
    {
        imaging.xOpen(new List<Bitmap_With_ScanDocKey> { new Bitmap_With_ScanDocKey { Scan = Page(200, 100, Rectangle.Empty) } }, null, true);
        Assert.Equal(new[] { new Size(200, 100) }, Sizes());
    }

    [Fact]
    public void OpeningWithTheDocumentTypeCropsEveryPageToItsArea()
    {
        imaging.SetCurrentDevice(new ScanDevice { CanSetScanRegion = false });
        imaging.SetCurrentDeviceDPI(100);
        // At 100 DPI on a device that cannot set its own region, pages of 200x100 and 150x120 are
        // both expected to come out 50x40, the size of CROP_AREA.
        Open(imaging, new ScanDocType { CROP_AREA = new RectangleF(10, 20, 50, 40) }, Page(200, 100, Rectangle.Empty), Page(150, 120, Rectangle.Empty));
        Assert.Equal(new[] { new Size(50, 40), new Size(50, 40) }, Sizes());
    }

    [Fact]
    public void NavigationStopsAtTheEndsAndDroppingAPageKeepsTheOthers()
    {
        Open(imaging, null, Page(10, 5, Rectangle.Empty), Page(20, 5, Rectangle.Empty), Page(30, 5, Rectangle.Empty));
        // Already on the first page, so stepping back stays there; later, three steps forward from
        // the first stop at the third.
        imaging.MoveToPreviousImage();
        Assert.Equal(10, CurrentWidth());
        imaging.MoveToNextImage();
        imaging.MoveToNextImage();
        imaging.MoveToNextImage();
        Assert.Equal(30, CurrentWidth());
        imaging.MoveToFirstImage();
        Assert.Equal(10, CurrentWidth());
        // With three pages the last is expected at 2, an index from zero.
        Assert.Equal(2, imaging.MoveToLastImage());
        Assert.Equal(30, CurrentWidth());
        // The page removed is the 20-wide one at index 1, though the last page was current, and 2
        // is expected back.
        Assert.Equal(2, imaging.DropCurrentPage(1));
        Assert.Equal(new[] { 10, 30 }, Sizes().Select(size => size.Width));
    }

    [Fact]
    public void ZoomFollowsTheSizeOfTheControl()
    {
        Open(imaging, null, Page(400, 100, Rectangle.Empty));
        imaging.FitToWidth();
        Assert.Equal(Viewer.ClientSize.Width / 400.0, imaging.GetZoom(), 6);
        imaging.FitToScreen();
        // The smaller ratio fits the page; with an 800x300 client, width gives 2 and height 3, so
        // 2.
        Assert.Equal(Math.Min(Viewer.ClientSize.Width / 400.0, Viewer.ClientSize.Height / 100.0), imaging.GetZoom(), 6);
        imaging.FullSize();
        Assert.Equal(1.0, imaging.GetZoom());
    }

    [Fact]
    public void ASelectionCropsThePageAndManualResizeResizesEveryPage()
    {
        Open(imaging, null, Page(200, 100, Rectangle.Empty), Page(120, 90, Rectangle.Empty));
        imaging.DefineActionRegion();
        Viewer.Selection.Bounds = new Rectangle(10, 10, 60, 30);
        Viewer.Selection.Visible = true;
        // Only the current page, the first, is cut to the 60x30 selection; the second stays
        // 120x90.
        imaging.CropArea_Apply();
        Assert.Equal(new[] { new Size(60, 30), new Size(120, 90) }, Sizes());
        // The new size goes to every page, aspect ignored: 60x30 and 120x90 both become 40x20.
        imaging.ReSizeManual_Apply(new Size(40, 20));
        Assert.Equal(new[] { new Size(40, 20), new Size(40, 20) }, Sizes());
    }

    [Fact]
    public void OpenImageShowsThePngOfTheStream()
    {
        Open(imaging, null, Page(10, 10, Rectangle.Empty), Page(10, 10, Rectangle.Empty));
        MemoryStream png = new MemoryStream();
        Page(30, 20, Rectangle.Empty).Save(png, ImageFormat.Png);
        png.Position = 0;
        imaging.OpenImage(png, new ScanDocType());
        Assert.Equal(new[] { new Size(30, 20) }, Sizes());
    }

    [Fact]
    public void RotateTurnsThePageClockwiseAndRotateAllKeepsTheOrder()
    {
        Bitmap page = Gradient(200, 100);
        Open(imaging, null, page);
        imaging.Rotate(90);
        Bitmap turned = imaging.GetBitmaps()[0];
        Assert.Equal(new Size(100, 200), turned.Size);
        // A clockwise quarter turn maps (x, y) to (99 - y, x) here, so the top-left pixel ends
        // top-right.
        Assert.Equal(page.GetPixel(0, 0), turned.GetPixel(99, 0));
        Open(imaging, null, Gradient(200, 100), Gradient(300, 50));
        imaging.RotateAll(90);
        Assert.Equal(new[] { new Size(100, 200), new Size(50, 300) }, Sizes());
    }

    [Fact]
    public void AutoDeskewLevelsRulesDrawnAtThreeDegrees()
    {
        Bitmap page = Page(400, 300, Rectangle.Empty);
        using (Graphics graphics = Graphics.FromImage(page))
        {
            // Turning about the page centre by 3 degrees draws five 300-long, 3-thick rules at y =
            // -90 to 90 in steps of 45, all sloped alike.
            graphics.TranslateTransform(200, 150);
            graphics.RotateTransform(3);
            for (int y = -90; y <= 90; y += 45)
                graphics.FillRectangle(Brushes.Black, -150, y, 300, 3);
        }
        Assert.InRange(DegreesOfDarkPixels(page), 2.5, 3.5);
        Open(imaging, null, page);
        imaging.AutoDeskew();
        Assert.InRange(DegreesOfDarkPixels(imaging.GetBitmaps()[0]), -0.5, 0.5);
    }

    // The slope of the rules, fitted through the dark pixels of each rule about its own centre;
    // rules are told apart by the blank rows between them.
    private static double DegreesOfDarkPixels(Bitmap page)
    {
        // A rule is a run of rows holding dark pixels; at 3 degrees one spans about 300·sin 3° + 3
        // ≈ 19 rows, under the 45-row spacing, so blank rows split them.
        List<List<Point>> rules = new List<List<Point>>();
        bool inRule = false;
        for (int y = 0; y < page.Height; y++)
        {
            List<Point> row = Enumerable.Range(0, page.Width).Where(x => page.GetPixel(x, y).GetBrightness() < 0.5).Select(x => new Point(x, y)).ToList();
            if (row.Count > 0 && !inRule)
                rules.Add(new List<Point>());
            if (row.Count > 0)
                rules.Last().AddRange(row);
            inRule = row.Count > 0;
        }
        // Centring each rule on its own mean keeps the offsets between rules from adding slope;
        // the pooled sums give the least-squares slope, about 0.052 for 3 degrees.
        double covariance = 0, variance = 0;
        foreach (List<Point> rule in rules)
        {
            double meanX = rule.Average(p => p.X), meanY = rule.Average(p => p.Y);
            covariance += rule.Sum(p => (p.X - meanX) * (p.Y - meanY));
            variance += rule.Sum(p => (p.X - meanX) * (p.X - meanX));
        }
        return Math.Atan(covariance / variance) * 180 / Math.PI;
    }

    [Fact]
    public void RemoveNoiseAndDespeckleClearSpecksAndKeepABar()
    {
        foreach (Action clean in new Action[] { imaging.RemoveNoise, imaging.Despeckle })
        {
            Bitmap page = Page(100, 100, new Rectangle(40, 20, 10, 60));
            // Single black pixels every 10 along row 5 and column 5, both hitting (5, 5), are the
            // specks; the bar covers x 40 to 49 and y 20 to 79.
            for (int i = 5; i < 100; i += 10)
            {
                page.SetPixel(i, 5, Color.Black);
                page.SetPixel(5, i, Color.Black);
            }
            Open(imaging, null, page);
            clean();
            Bitmap cleaned = imaging.GetBitmaps()[0];
            for (int i = 5; i < 100; i += 10)
            {
                Assert.True(cleaned.GetPixel(i, 5).GetBrightness() > 0.5);
                Assert.True(cleaned.GetPixel(5, i).GetBrightness() > 0.5);
            }
            // The bar's centre and its left edge column must stay dark, so cleaning may not eat
            // into it.
            Assert.True(cleaned.GetPixel(45, 50).GetBrightness() < 0.5);
            Assert.True(cleaned.GetPixel(40, 50).GetBrightness() < 0.5);
        }
    }

    [Fact]
    public void AutoCropLeavesTheBoxOfAWhitePage()
    {
        Open(imaging, null, Page(200, 150, new Rectangle(50, 40, 60, 30)));
        // Cropping the white margin should leave exactly the 60x30 black box.
        imaging.AutoCrop();
        Assert.Equal(new[] { new Size(60, 30) }, Sizes());
    }
}
