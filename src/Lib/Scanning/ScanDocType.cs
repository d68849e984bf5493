namespace Velneto.RISr2.Lib.Scanning
{
    using System.Drawing;
    using System.Runtime.Serialization;

    /// <summary>
    /// How a kind of document is scanned: resolution, palette and crop area.
    /// </summary>
    [DataContract]
    public class ScanDocType
    {
        [DataMember]
        public float DPI { get; set; }
        [DataMember]
        public decimal PALETTE { get; set; }
        [DataMember]
        public RectangleF CROP_AREA { get; set; }
    }
}
