/*
 * Declares the duplex WCF contract between this process and the scanning helper. Every operation
 * here is request-reply, so the caller waits for each reply, while scanned pages come back through
 * the callback contract. Because the contract names a callback, WCF will only host it on a binding
 * that supports duplex sessions.
 */
namespace Velneto.RISr2.Lib.Scanning
{
    using System.Collections.Generic;
    using System.ServiceModel;

    /// <summary>
    /// The scanner calls that Atalasoft32Tunneling sends to the r2Atalasoft32 helper over its
    /// named pipe; finished scans come back through IServiceCallback.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IServiceCallback))]
    public interface IAtalasoftContract
    {
        [OperationContract]
        bool IsPipeAlive();
        [OperationContract]
        List<ScanDevice> GetDeviceNames();
        [OperationContract]
        List<ScanDevice> GetDeviceNames_FAST();
        [OperationContract]
        string GetDefaultDevice();
        [OperationContract]
        float SetSourceDevice(string aDevice);
        [OperationContract]
        float GetCurrentDeviceDPI();
        [OperationContract]
        float SelectClosestDeviceResolution(float aDPI);
        [OperationContract]
        string SelectSource();
        [OperationContract]
        float GetDefaultResolution(string aDeviceName);
        [OperationContract]
        void close();
        [OperationContract]
        List<float> GetDeviceDPIs(string aDeviceName);
        /// <summary>
        /// ScanDocType crosses the channel through its DataMember properties only. A member added
        /// without that attribute reaches the helper at its default value.
        /// </summary>
        [OperationContract]
        void AcquireImage(ScanDocType aScanDocType, decimal palette, bool useOldAtalasoftSettings, bool use1BitForBandW);
    }
}
