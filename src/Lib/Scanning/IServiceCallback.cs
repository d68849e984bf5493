namespace Velneto.RISr2.Lib.Scanning
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.ServiceModel;

    /// <summary>
    /// What the helper calls back on when a scan finishes.
    /// </summary>
    public interface IServiceCallback
    {
        [OperationContract(IsOneWay = true)]
        void AcquireFinished(object sender, List<Bitmap> acquiredImages);
    }
}
