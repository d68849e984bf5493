/*
 * Prints two pages to the PDF queue and checks that ScanPrinted names that printer and that a new
 * two-page PDF appears.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using r2Atalasoft;
using Xunit;

public class PrintTests
{
    // The CUPS queue that .ci/run and the README add; cups-pdf writes its jobs here.
    private static readonly string PdfFolder = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");

    [Fact]
    public void PrintingTwoPagesRaisesScanPrintedAndGivesATwoPagePdf()
    {
        Directory.CreateDirectory(PdfFolder);
        string[] before = Directory.GetFiles(PdfFolder, "*.pdf");
        DocumentImaging imaging = new DocumentImaging();
        ViewerTests.Open(imaging, null, ViewerTests.Page(300, 200, new Rectangle(10, 10, 50, 50)), ViewerTests.Page(200, 300, new Rectangle(100, 100, 50, 50)));
        string printedTo = null;
        imaging.ScanPrinted += (sender, e, printerName) => printedTo = printerName;

        imaging.Print("PDF", 1);

        Assert.Equal("PDF", printedTo);
        int pages = 0;
        // Polls each second for up to 60 seconds, counting page objects in PDFs absent before
        // printing; the \b stops /Type /Pages from matching, so only pages count.
        for (int waited = 0; pages != 2 && waited < 60; waited++)
        {
            Thread.Sleep(1000);
            foreach (string pdf in Directory.GetFiles(PdfFolder, "*.pdf").Except(before))
                pages = Regex.Matches(File.ReadAllText(pdf), @"/Type\s*/Page\b").Count;
        }
        Assert.Equal(2, pages);
    }
}
