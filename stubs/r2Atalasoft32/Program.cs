// Stand-in for the scanner helper r2Atalasoft32.exe. It serves IAtalasoftContract on the pipe that
// Atalasoft32Tunneling opens, and its scanner is a stand-in device that gives blank pages.
namespace r2Atalasoft32
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.ServiceModel;
    using System.Threading;
    using Velneto.RISr2.Lib.Scanning;

    static class Program
    {
        /// <summary>
        /// Arguments: the caller's process id and its TWAIN setting. Runs until the caller ends or
        /// close() is called.
        /// </summary>
        static void Main(string[] args)
        {
            Process caller = Process.GetProcessById(int.Parse(args[0]));
            StandInScanner scanner = new StandInScanner();
            NetNamedPipeBinding binding = new NetNamedPipeBinding();
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            ServiceHost host = new ServiceHost(scanner);
            host.AddServiceEndpoint(typeof(IAtalasoftContract), binding, "net.pipe://localhost/AtalasoftContract_" + Process.GetCurrentProcess().Id + "/AtalasoftPipe");
            host.Open();
            new EventWaitHandle(false, EventResetMode.AutoReset, "Atalasoft32FinishLoading").Set();
            while (!scanner.Closed.WaitOne(1000) && !caller.HasExited)
            {
            }
            host.Abort();
        }
    }

    /// <summary>
    /// One stand-in device with a Letter-size bed, in inches, that cannot set a scan region.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    class StandInScanner : IAtalasoftContract
    {
        const string DeviceName = "Stand-in Scanner";
        const float DefaultResolution = 150;
        static readonly List<float> Resolutions = new List<float> { 75, 150, 300, 600 };
        static readonly RectangleF Bed = new RectangleF(0, 0, 8.5f, 11);

        internal readonly ManualResetEvent Closed = new ManualResetEvent(false);
        float currentResolution = DefaultResolution;

        public bool IsPipeAlive()
        {
            return true;
        }

        public List<ScanDevice> GetDeviceNames()
        {
            return new List<ScanDevice> { new ScanDevice { Name = DeviceName, DeviceFrame = Bed, CanSetScanRegion = false } };
        }

        public List<ScanDevice> GetDeviceNames_FAST()
        {
            return GetDeviceNames();
        }

        public string GetDefaultDevice()
        {
            return DeviceName;
        }

        public float SetSourceDevice(string aDevice)
        {
            currentResolution = DefaultResolution;
            return currentResolution;
        }

        public float GetCurrentDeviceDPI()
        {
            return currentResolution;
        }

        public float SelectClosestDeviceResolution(float aDPI)
        {
            foreach (float resolution in Resolutions)
                if (Math.Abs(resolution - aDPI) < Math.Abs(currentResolution - aDPI))
                    currentResolution = resolution;
            return currentResolution;
        }

        public string SelectSource()
        {
            return DeviceName;
        }

        public float GetDefaultResolution(string aDeviceName)
        {
            return DefaultResolution;
        }

        public void close()
        {
            Closed.Set();
        }

        public List<float> GetDeviceDPIs(string aDeviceName)
        {
            return Resolutions;
        }

        /// <summary>
        /// Calls back with one blank page of the bed at the selected resolution.
        /// </summary>
        public void AcquireImage(ScanDocType aScanDocType, decimal palette, bool useOldAtalasoftSettings, bool use1BitForBandW)
        {
            Bitmap page = new Bitmap((int)(Bed.Width * currentResolution), (int)(Bed.Height * currentResolution));
            page.SetResolution(currentResolution, currentResolution);
            using (Graphics graphics = Graphics.FromImage(page))
                graphics.Clear(Color.White);
            OperationContext.Current.GetCallbackChannel<IServiceCallback>().AcquireFinished(null, new List<Bitmap> { page });
        }
    }
}
