namespace Velneto.RISr2.r2Common.Peripherals.Printing
{
    using System;

    /// <summary>
    /// Raised after a print, with the name of the printer driver that was used.
    /// </summary>
    public delegate void ScanPrintedHandler(object sender, EventArgs e, string printerName);

    /// <summary>
    /// A viewer that prints its pages.
    /// </summary>
    public interface IPrintingSystem
    {
        event ScanPrintedHandler ScanPrinted;
        void Print(string Printer, int NumCopies);
    }
}
