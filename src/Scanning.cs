using System;
using System.Collections.Generic;
using Velneto.RISr2.r2Common.Scanning;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.Lib.Scanning;
using System.ServiceModel;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec.Tiff;
using System.Drawing;
using System.Drawing.Imaging;
using Atalasoft.Imaging.Codec;
using System.IO;
using Atalasoft.Imaging.Metadata;

namespace r2Atalasoft
{
    // Single instance with re-entrancy because AcquireFinished is a callback to this class!
    /// <summary>
    /// Scanning front end for the records system; every device call is forwarded to the
    /// Atalasoft32Tunneling helper created with this instance as the callback target.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public class Scanning : IScanningSystem, IServiceCallback
    {
        private float mDefaultResolution;
        /// <summary>
        /// Last resolution returned by the helper, so GetCurrentDeviceDPI makes no device call; it
        /// stays 0 until a device or resolution is chosen.
        /// </summary>
        private float _currentDeviceDPI;
        
        /// <summary>
        /// Property - Default resolution for the currently selected device.
        /// </summary>
        public float DefaultResolution
        {
            get
            {
                return mDefaultResolution;
            }
            set
            {
                this.mDefaultResolution = value;
            }
        }

        /// <summary>
        /// Static Constructor - Static constructor must be used to initialize the environment running Atalasoft.
        /// Create a dummy Atalasoft Image and then dispose it.  The static constructor
        /// will force the environment construction.
        /// </summary>
        static Scanning()
        {
            // The image is created only to force Atalasoft to set itself up once per process
            // before any instance is used.
            AtalaImage image = new AtalaImage();
            image.Dispose();
        }


        public Scanning()
        {
            _acquiredImages = new List<Bitmap>();
        }

        void _acquisition_Disposed(object sender, EventArgs e)
        {
        }

		/// <summary>
		/// Returns device names using the FAST mode for atalasoft.
		/// This method will return all of the devices.  Unlike the normal enumeration of devices
		/// It does not return the twain driver names.  Instead it uses full names.
		/// </summary>
		/// <returns></returns>
		public override List<ScanDevice> GetDeviceNames_FAST()
		{
			return Atalasoft32Tunneling.getInstance(this).GetDeviceNames_FAST();
		}

		/// <summary>
		/// The Atalasoft driver can also return device names using an actual hardware poll which is represented
		/// by this function.  This will actually touch all of the installed devices and enumerate each of their
		/// services to retrieve the device name..  Unfortunately it also spits out a lot of manufacturer driver
		/// noise into the console - if this is an issue then use the FAST mode instead.
		/// </summary>
		/// <returns></returns>
		public override List<ScanDevice> GetDeviceNames()
		{
			return Atalasoft32Tunneling.getInstance(this).GetDeviceNames();
		}

        public override string GetDefaultDevice()
        {
            return Atalasoft32Tunneling.getInstance(this).GetDefaultDevice();
        }

        public override float SetSourceDevice(string aDevice)
        {
            // The helper returns the resolution picked for the new device, and that value becomes
            // the current DPI.
            _currentDeviceDPI = Atalasoft32Tunneling.getInstance(this).SetSourceDevice(aDevice);
            return _currentDeviceDPI;
        }

        public override float GetCurrentDeviceDPI()
        {
            return _currentDeviceDPI;
        }


        public override float SelectClosestDeviceResolution(float aDPI)
        {
            _currentDeviceDPI = Atalasoft32Tunneling.getInstance(this).SelectClosestDeviceResolution(aDPI);
            return _currentDeviceDPI;
        }

        public override string SelectSource()
        {
            return Atalasoft32Tunneling.getInstance(this).SelectSource();

        }

        /// <summary>
        /// This function will set up and run the acquisition.
        /// This function is the only hard binding between r2 and Atalasoft acquire.
        /// </summary>
        /// <param name="aScanDocType">Any instance of the concrete ScanDocType - provides the ability to get the currently set configuration</param>
        /// <param name="palette">Sets the palette if the driver supports palette at all regardless at runtime</param>
        public override void AcquireImage(ScanDocType aScanDocType, decimal palette)
        {
            // The requested DPI is snapped to the nearest one the device supports before scanning,
            // so the resolution used can differ from aScanDocType.DPI.
            _currentDeviceDPI = Atalasoft32Tunneling.getInstance(this).SelectClosestDeviceResolution(aScanDocType.DPI);
            string useOldAtalasoftSettings = "N";
            try
            {
                // If the setting cannot be read, scanning falls back to the new settings; only an
                // exact "Y" selects the old ones.
                useOldAtalasoftSettings = GUIConfiguration.getInstance().UseOldAtalasoftSettings;
            }
            catch { }
            Boolean useOldSettings = useOldAtalasoftSettings == "Y";

            Boolean atalasoftUse1BitForBandW = GUIConfiguration.getInstance().AtalasoftUse1BitForBandW;

            Atalasoft32Tunneling.getInstance(this).AcquireImage(aScanDocType, palette, useOldSettings, atalasoftUse1BitForBandW);
        }

        public override void AcquireImage(ScanDocType aScanDocType)
        {
            AcquireImage(aScanDocType, aScanDocType.PALETTE);
        }

        public override void close()
        {
            Atalasoft32Tunneling.getInstance(this).close();
        }

        public override MemoryStream ConvertJPEG_to_TIFF(MemoryStream img)
        {
            // The EXIF data is read before decoding, so it can be copied onto the TIFF, which
            // would otherwise lose it.
            ExifParser parser = new ExifParser();
            ExifCollection exif = parser.ParseFromImage(img);

            // CCITT4 holds only 1-bit images, so a colour or grey JPEG is reduced to black and
            // white here.
            TiffFile tiff = new TiffFile();
            //convert to an Atalasoft image object using CCITT4 TIFF compression
            AtalaImage image = new AtalaImage(img);
            tiff.Images.Add(new TiffDirectory(image, TiffCompression.CCITT4));

            tiff.Images[0].ExifTags = exif;

            //Output to a stream where r2 can process it however they want.
            MemoryStream tiffStream = new MemoryStream();
            // The stream is returned positioned at its end; callers have to rewind it before
            // reading.
            tiff.Save(tiffStream);
            image.Dispose();
            return tiffStream;
        }

        public override float GetDefaultResolution(string aDeviceName)
        {
            return Atalasoft32Tunneling.getInstance(this).GetDefaultResolution(aDeviceName);
        }

        public override List<float> GetDeviceDPIs(string aDeviceName)
        {
            return Atalasoft32Tunneling.getInstance(this).GetDeviceDPIs(aDeviceName);
        }

        /// <summary>
        /// Called back by the helper when a scan finishes; the list replaces the previous images
        /// before listeners are told.
        /// </summary>
        public void AcquireFinished(object sender, List<System.Drawing.Bitmap> acquiredImages)
        {
            _acquiredImages = acquiredImages;
            RaiseImageAcquired();
        }
    }
}
