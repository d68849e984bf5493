/*
 * Starts the DocumentImaging window. When a device name is passed as the first argument, it
 * selects that scanner, starts an acquisition once the window is shown, and loads the acquired
 * pages into the window on its UI thread.
 */
using System;
using System.Windows.Forms;
using Velneto.RISr2.Lib.Scanning;
using Velneto.RISr2.r2Common.Scanning;

namespace r2Atalasoft
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // The first argument is read as a device name; the window then scans from that device.
            String aCalledDevice = "";

            if (args.Length != 0)
            {
                aCalledDevice = args[0];
            }
            else
            {
                aCalledDevice = null;
            }

            DocumentImaging viewer = new DocumentImaging();
            if (aCalledDevice != null)
            {
                Scanning scanning = new Scanning();
                // Find returns null when no listed device has that exact name, and that null is
                // later passed to SetCurrentDevice.
                ScanDevice device = scanning.GetDeviceNames_FAST().Find(d => d.Name == aCalledDevice);
                scanning.SetSourceDevice(aCalledDevice);
                ScanDocType docType = new ScanDocType { DPI = scanning.GetDefaultResolution(aCalledDevice) };
                // BeginInvoke moves the page loading onto the window's thread, whichever thread
                // raises ImageAcquired.
                scanning.ImageAcquired += (sender, pages) => viewer.BeginInvoke((MethodInvoker)delegate
                {
                    viewer.SetCurrentDevice(device);
                    viewer.SetCurrentDeviceDPI(scanning.GetCurrentDeviceDPI());
                    viewer.xOpen(pages.ConvertAll(page => new Bitmap_With_ScanDocKey { Scan = page }), docType, true);
                });
                // Acquisition waits for Shown so the window handle exists before BeginInvoke is
                // used.
                viewer.Shown += delegate { scanning.AcquireImage(docType); };
            }
            Application.Run(viewer);
        }

    }
}
