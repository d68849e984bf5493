namespace Velneto.RISr2.Lib.Scanning
{
    using System.Drawing;
    using System.Runtime.Serialization;

    /// <summary>
    /// A scanner as the helper reports it: its name, its bed and whether it crops by itself.
    /// </summary>
    [DataContract]
    public class ScanDevice
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public RectangleF DeviceFrame { get; set; }
        [DataMember]
        public bool CanSetScanRegion { get; set; }
    }
}
