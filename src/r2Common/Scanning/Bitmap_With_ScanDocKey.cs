namespace Velneto.RISr2.r2Common.Scanning
{
    using System.Drawing;

    /// <summary>
    /// One scanned page handed to a viewer.
    /// </summary>
    public class Bitmap_With_ScanDocKey
    {
        public Bitmap Scan { get; set; }
    }
}
