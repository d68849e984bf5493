/*
 * Defines the base that scanning back ends derive from. Subclasses implement the device,
 * resolution and acquisition members. When pages arrive, a subclass stores them in _acquiredImages
 * before calling RaiseImageAcquired, which passes that list to each ImageAcquired subscriber.
 */
namespace Velneto.RISr2.r2Common.Scanning
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using Velneto.RISr2.Lib.Scanning;

    /// <summary>
    /// A scanning back end: devices, resolutions and acquisition. Acquired pages reach listeners
    /// through ImageAcquired.
    /// </summary>
    public abstract class IScanningSystem
    {
        /// <summary>
        /// Listeners receive this same list object, not a copy, so clearing or reusing it after
        /// raising the event changes what they hold.
        /// </summary>
        protected List<Bitmap> _acquiredImages;

        public event EventHandler<List<Bitmap>> ImageAcquired;

        protected void RaiseImageAcquired()
        {
            // With no subscriber, nothing happens and the acquired pages go nowhere.
            if (ImageAcquired != null)
                ImageAcquired(this, _acquiredImages);
        }

        public abstract List<ScanDevice> GetDeviceNames_FAST();
        public abstract List<ScanDevice> GetDeviceNames();
        public abstract string GetDefaultDevice();
        public abstract float SetSourceDevice(string aDevice);
        public abstract float GetCurrentDeviceDPI();
        public abstract float SelectClosestDeviceResolution(float aDPI);
        public abstract string SelectSource();
        public abstract void AcquireImage(ScanDocType aScanDocType, decimal palette);
        public abstract void AcquireImage(ScanDocType aScanDocType);
        public abstract void close();
        public abstract MemoryStream ConvertJPEG_to_TIFF(MemoryStream img);
        public abstract float GetDefaultResolution(string aDeviceName);
        public abstract List<float> GetDeviceDPIs(string aDeviceName);
    }
}
