/*
 * Hosts an imaging workspace viewer in a form and exposes it through the scan viewing and printing
 * interfaces. Pages live in the viewer's image collection: loading replaces and disposes the old
 * pages, and navigation, cleanup commands, resizing and cropping act on the viewer's current page
 * unless a method loops over all pages. When a document type is applied on load, its crop area is
 * cut out using the device and DPI set earlier through SetCurrentDevice and SetCurrentDeviceDPI.
 * Printing sends all pages to one print job and raises ScanPrinted after success. A mouse wheel
 * handler turns wheel turns into vertical scroll messages for the viewer window.
 */
namespace r2Atalasoft
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Drawing;
    using Atalasoft.Imaging;
    using Atalasoft.Imaging.WinControls;
    using Atalasoft.Imaging.ImageProcessing;
    using Atalasoft.Imaging.ImageProcessing.Transforms;
    using Atalasoft.Imaging.ImageProcessing.Residual;
    using Velneto.RISr2.Configuration;
    using Atalasoft.Imaging.ImageProcessing.Document;
    using Velneto.RISr2.Lib.Scanning;
    using Velneto.RISr2.r2Common.Utils;
    using Velneto.RISr2.r2Common.Scanning;
    using Velneto.RISr2.r2Common.Peripherals.Printing;

    public partial class DocumentImaging : Form, IScanDocViewingSystem, IPrintingSystem
    {
        private bool IsMouseInside = false;

        public DocumentImaging()
        {
            InitializeComponent();
            // Under a debugger, cross-thread access checks are switched off so calls from other
            // threads do not throw there.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                Control.CheckForIllegalCrossThreadCalls = false;
            }
        }

        /// <summary>
        /// Hands out the viewer control so a host can place it in its own layout.
        /// </summary>
        public Control ProvideEditorControl()
        {
            return workspaceViewer;
        }

        public void Save()
        {
        }

        public void SaveAs(string aFile)
        {
        }

        /// <summary>
        /// Replaces every page with the given bitmaps. The crop from the document type is applied
        /// only when the flag is set and a document type is given.
        /// </summary>
        public void xOpen(List<Bitmap_With_ScanDocKey> xBitmap, ScanDocType aScanDocType, bool _ApplyScanDocTypeConfig)
        {
            // Old pages are disposed before the new ones are added.
            ClearImages();
            if (aScanDocType != null && _ApplyScanDocTypeConfig)
                CurrentDocument = aScanDocType;

            foreach (Bitmap_With_ScanDocKey bmp in xBitmap)
            {
                AtalaImage atImg = null;

                // The crop path reads the stored device, so SetCurrentDevice must have been called
                // before a document type is applied.
                if (_ApplyScanDocTypeConfig && aScanDocType != null)
                    atImg = AtalaImage.FromBitmap(ApplyScanDocTypeConfig(bmp.Scan, aScanDocType), false);
                else
                    atImg = AtalaImage.FromBitmap(bmp.Scan, false);
                workspaceViewer.Images.Add(atImg);
            }
        }

        /// <summary>
        /// The images are copied out first because Clear empties the collection; disposing only
        /// after removal keeps the viewer from holding disposed images.
        /// </summary>
        private void ClearImages()
        {
            List<AtalaImage> lImages = new List<AtalaImage>();
            foreach (AtalaImage img in workspaceViewer.Images)
            {
                lImages.Add(img);
            }

            workspaceViewer.Images.Clear();

            foreach (AtalaImage lImg in lImages)
            {
                lImg.Dispose();
            }

            CleanMem();
        }

        /// <summary>
        /// Pixels-per-inch value used when the crop area is turned into a pixel rectangle.
        /// </summary>
        private float _currentDeviceDPI;

        public void SetCurrentDeviceDPI(float DPI)
        {
            _currentDeviceDPI = DPI;
        }

        public float GetCurrentDeviceDPI()
        {
            return _currentDeviceDPI;
        }

        private RectangleF _deviceFrame;
        private ScanDevice _currentDevice;
        /// <summary>
        /// Stores the device whose CanSetScanRegion decides whether loaded scans are cropped in
        /// software.
        /// </summary>
        public void SetCurrentDevice(ScanDevice dev)
        {
            _deviceFrame = dev.DeviceFrame;
            _currentDevice = dev;
        }

        /// <summary>
        /// Crops only when the device cannot limit its own scan region and the document type has a
        /// non-empty crop area; otherwise the same bitmap instance is returned. The rectangle comes
        /// from the bitmap's size, the crop area and the stored DPI, and Clone makes a new bitmap
        /// while the original stays with the caller.
        /// </summary>
        private Bitmap ApplyScanDocTypeConfig(Bitmap bmp, ScanDocType aScanDocType)
        {
            if (!_currentDevice.CanSetScanRegion && !aScanDocType.CROP_AREA.IsEmpty)
            {
                RectangleF cropArea = ScanningCommon.DetermineProperSize(bmp.Height, bmp.Width,
                    aScanDocType.CROP_AREA.X, aScanDocType.CROP_AREA.Y, aScanDocType.CROP_AREA.Height, aScanDocType.CROP_AREA.Width, _currentDeviceDPI, true);
                Bitmap cropped = bmp.Clone(cropArea, bmp.PixelFormat);
                return cropped;
            }
            return bmp;
        }

        /// <summary>
        /// Removes the page at the given index, which need not be the current one, disposes it, and
        /// returns how many pages remain.
        /// </summary>
        public int DropCurrentPage(int IndexToDrop)
        {
            AtalaImage selectedImage = workspaceViewer.Images[IndexToDrop];
            workspaceViewer.Images.RemoveAt(IndexToDrop);
            selectedImage.Dispose();
            return workspaceViewer.Images.Count;
        }

        public void OpenImage(byte[] bmp, ScanDocType aScanDocType)
        {
        }

        /// <summary>
        /// Replaces every page with the one image read from the stream; CurrentDocument is set even
        /// when the type is null.
        /// </summary>
        public void OpenImage(System.IO.MemoryStream image, ScanDocType aScanDocType)
        {
            ClearImages();
            workspaceViewer.Images.Add(new AtalaImage(image));

            CurrentDocument = aScanDocType;
        }

        public void MoveToFirstImage()
        {
            CleanMem();
            // With no pages there is nothing to move to.
            if (workspaceViewer.Images.Count > 0)
                workspaceViewer.Images.Current = workspaceViewer.Images[0];
        }

        public void MoveToPreviousImage()
        {
            CleanMem();
            workspaceViewer.Images.MovePrevious();
        }

        public void MoveToNextImage()
        {
            CleanMem();
            workspaceViewer.Images.MoveNext();
        }

        public int MoveToLastImage()
        {
            CleanMem();
            // The last index is Count - 1, so with no pages this is -1 and nothing is moved.
            int lastIndex = workspaceViewer.Images.Count - 1;
            if (lastIndex >= 0)
                workspaceViewer.Images.Current = workspaceViewer.Images[lastIndex];
            return lastIndex;
        }

        /// <summary>
        /// ApplyToAnyPixelFormat lets the command run on any pixel format; Refresh repaints the
        /// changed current page.
        /// </summary>
        public void AutoDeskew()
        {
            AutoDeskewCommand deskew = new AutoDeskewCommand();
            deskew.ApplyToAnyPixelFormat = true;
            workspaceViewer.ApplyCommand(deskew);
            workspaceViewer.Refresh();
        }

        public void RemoveNoise()
        {
            DocumentMedianCommand medianCommand = new DocumentMedianCommand();
            medianCommand.ApplyToAnyPixelFormat = true;
            workspaceViewer.ApplyCommand(medianCommand);
            workspaceViewer.Refresh();
        }

        public void AutoCrop()
        {
            workspaceViewer.ApplyCommand(new AutoCropCommand());
        }

        public void Despeckle()
        {
            DocumentDespeckleCommand despeckle = new DocumentDespeckleCommand();
            despeckle.ApplyToAnyPixelFormat = true;
            workspaceViewer.ApplyCommand(despeckle);
        }

        public void FitToWidth()
        {
            workspaceViewer.AutoZoom = AutoZoomMode.FitToWidth;
        }

        public void FitToScreen()
        {
            workspaceViewer.AutoZoom = AutoZoomMode.BestFit;
        }

        /// <summary>
        /// AutoZoom is cleared first so the fixed 1.0 zoom is not recomputed by a fit mode.
        /// </summary>
        public void FullSize()
        {
            workspaceViewer.AutoZoom = AutoZoomMode.None;
            workspaceViewer.Zoom = 1.0;
        }

        public void Zoom(double zoom)
        {
            workspaceViewer.Zoom = zoom;
        }

        public double GetZoom()
        {
            return workspaceViewer.Zoom;
        }

        /// <summary>
        /// Rotates the current page with white fill, then applies AutoCrop to the result.
        /// </summary>
        public void Rotate(double degrees)
        {
            workspaceViewer.ApplyCommand(new RotateCommand(degrees, InterpolationMode.Bilinear, System.Drawing.Color.White));
            workspaceViewer.ApplyCommand(new AutoCropCommand());
        }
        
        /// <summary>
        /// Unlike Rotate, acts on every page without auto-cropping. Rotated copies are gathered in
        /// a workspace that does not dispose them, then written back by index, e.g. three pages
        /// give rotated images placed at 0, 1 and 2. The first page becomes current.
        /// </summary>
        public void RotateAll(double degrees)
        {
            RotateCommand rotate = new RotateCommand(degrees, System.Drawing.Color.White);
            Workspace wsTemp = new Workspace();
            wsTemp.AutoDispose = false;
            foreach(AtalaImage image in workspaceViewer.Images)
            {
                wsTemp.Images.Add(rotate.ApplyToImage(image));
            }

            for (int i = 0; i < wsTemp.Images.Count; i++)
            {
                workspaceViewer.Images[i] = wsTemp.Images[i];
            }
            if (workspaceViewer.Images.Count > 0)
                workspaceViewer.Images.Current = workspaceViewer.Images[0];
        }

        private RegionOfInterest GetRegionOfInterest()
        {
            if (workspaceViewer.Selection.Visible)
            {
                return new RegionOfInterest(workspaceViewer.Selection.GetRegion());
            }
            else
            {
                return null;
            }
        }

        public void ZoomDocument_Click()
        {
            workspaceViewer.MouseTool = MouseToolType.Zoom;
        }

        public void PanDocument_Click()
        {
            workspaceViewer.MouseTool = MouseToolType.Pan;
        }

        private void workspaceViewer_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        public void DocumentArea_Click()
        {
        }

        /// <summary>
        /// Needs a selection drawn with the selection tool; crops the current page to its bounds,
        /// then ends the tool and the selection.
        /// </summary>
        public void CropArea_Apply()
        {
            workspaceViewer.ApplyCommand(new CropCommand(workspaceViewer.Selection.Bounds));
            workspaceViewer.MouseTool = MouseToolType.None;
            workspaceViewer.Selection.Cancel();
        }

        /// <summary>
        /// All pages go into one print job, centered. The scale mode comes from configuration.
        /// </summary>
        private void PrintImage_Click(string aPrinter, int aNumCopies)
        {
            ImagePrintDocument pDoc = new ImagePrintDocument();

            AtalaImage[] images = new AtalaImage[workspaceViewer.Images.Count];
            workspaceViewer.Images.CopyTo(images, 0);
            pDoc.Images = images;




            pDoc.Center = true; //center the image(s) on the page.
            int scaleSetting = GUIConfiguration.getInstance().AtalasoftPrintScaleMode;
            // Values 0 to 2 are cast straight to the enum; anything else, e.g. 5 or -1, falls back
            // to PrintScale.
            if (scaleSetting < 0 || scaleSetting > 2)
                pDoc.ScaleMode = PrintScaleMode.PrintScale; //Don't resize.
            else
                pDoc.ScaleMode = (PrintScaleMode)scaleSetting;

            pDoc.PrinterSettings.PrinterName = aPrinter;
            pDoc.PrinterSettings.Copies = (short)aNumCopies;
            try
            {
                pDoc.Print();
                if (ScanPrinted != null)
                {
                    // The event is raised only after Print returns without an exception. Print
                    // errors go on to the caller.
                    ScanPrinted(this, null, pDoc.PrinterSettings.PrinterName);
                }
            }
            finally
            {
                // Disposed whether or not printing threw.
                pDoc.Dispose();
            }
        }

        public void DefineActionRegion()
        {
            workspaceViewer.MouseTool = MouseToolType.Selection;
        }

        /// <summary>
        /// Resamples the current page to the size of the drawn selection, then ends the tool and
        /// the selection.
        /// </summary>
        public void ReSize_Apply()
        {
            workspaceViewer.ApplyCommand(new ResampleCommand(workspaceViewer.Selection.Bounds.Size,ResampleMethod.AlphaSupersample));
            workspaceViewer.MouseTool = MouseToolType.None;
            workspaceViewer.Selection.Cancel();
        }

        /// <summary>
        /// ApplyCommand acts on the current page, so each page is made current in turn; afterwards
        /// the first page is current again.
        /// </summary>
        public void ReSizeManual_Apply(System.Drawing.Size bounds)
        {
            
            for (int i = 0; i < workspaceViewer.Images.Count; i++)
            {
                workspaceViewer.Images.Current = workspaceViewer.Images[i];
                workspaceViewer.ApplyCommand(new ResampleCommand(bounds, ResampleMethod.AlphaSupersample));
            }
            if (workspaceViewer.Images.Count > 0)
                workspaceViewer.Images.Current = workspaceViewer.Images[0];
        }

        public void ResetMouseTool()
        {
            try
            {
                // Returns the viewer to no mouse tool and drops any selection.
                if (workspaceViewer.MouseTool != MouseToolType.None)
                {
                    workspaceViewer.MouseTool = MouseToolType.None;
                }
                if (workspaceViewer.Selection != null)
                {
                    workspaceViewer.Selection.Cancel();
                }
            }
            catch (NullReferenceException) { /*ignore - possibly there wasn't an image*/}
                
        }

        /// <summary>
        /// Each page becomes a new Bitmap owned by the caller; with no pages the list is empty.
        /// </summary>
        public List<Bitmap> GetBitmaps()
        {
            CleanMem();
            List<Bitmap> lBitmap = new List<Bitmap>();

            AtalaImage[] images = new AtalaImage[workspaceViewer.Images.Count];
            workspaceViewer.Images.CopyTo(images, 0);
            foreach (AtalaImage atImg in images)
            {
                Bitmap newBmp = atImg.ToBitmap();
                lBitmap.Add(newBmp);
            }
            return lBitmap;
        }

        public byte[] GetCurrentImage()
        {
            return null;
        }

        /// <summary>
        /// Document type set by OpenImage and by xOpen when the config flag is given.
        /// </summary>
        public ScanDocType CurrentDocument { get; set; }

        /// <summary>
        /// Forces a full garbage collection; run before navigation, on clearing and before
        /// exporting bitmaps.
        /// </summary>
        private void CleanMem()
        {
            GC.Collect();
        }

        #region Printing
        public event ScanPrintedHandler ScanPrinted;
        public event EventHandler DropPageRequested;
        public void Print(string Printer, int NumCopies)
        {
            PrintImage_Click(Printer, NumCopies);
        }
        #endregion

        #region Mouse Zoom
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// A WM_VSCROLL with SB_LINEUP or SB_LINEDOWN as wParam scrolls the window by one line.
        /// </summary>
        private const int WM_VSCROLL = 0x115;
        private const int SB_LINEUP = 0;
        private const int SB_LINEDOWN = 1;

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// GetWindowLong with this index returns the window style, whose WS_ bits tell which scroll
        /// bars show.
        /// </summary>
        public const int GWL_STYLE = (-16);
        public const int WS_VSCROLL = 0x00200000;
        public const int WS_HSCROLL = 0x00100000;

        /// <summary>
        /// Tests both style bits, e.g. a style with both bits set gives ScrollBars.Both, with
        /// neither ScrollBars.None.
        /// </summary>
        protected static ScrollBars GetVisibleScrollbars(Control ctl)
        {
            // Getting the window style value
            int wndStyle = GetWindowLong(ctl.Handle, GWL_STYLE);

            // Determining the visible scrollbar
            bool horizontalScrollbarVisible = (wndStyle & WS_HSCROLL) != 0;
            bool verticalScrollbarVisible = (wndStyle & WS_VSCROLL) != 0;

            if (horizontalScrollbarVisible)
            {
                return verticalScrollbarVisible ? ScrollBars.Both : ScrollBars.Horizontal;
            }
            else
            {
                return verticalScrollbarVisible ? ScrollBars.Vertical : ScrollBars.None;
            }
        }

        /// <summary>
        /// Acts only when a vertical scroll bar shows. A positive delta sends eight line-up
        /// messages; zero or negative sends eight line-down.
        /// </summary>
        private void workspaceViewer_MouseWheel(object sender, MouseEventArgs e)
        {
            ScrollBars visibleScrollBars = GetVisibleScrollbars(workspaceViewer);

            if (visibleScrollBars == ScrollBars.Both || visibleScrollBars == ScrollBars.Vertical)
            {
                if (e.Delta > 0)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        SendMessage(workspaceViewer.Handle, WM_VSCROLL, (IntPtr)SB_LINEUP, IntPtr.Zero);
                    }
                }
                else
                {
                    for (int i = 0; i < 8; i++)
                    {
                        SendMessage(workspaceViewer.Handle, WM_VSCROLL, (IntPtr)SB_LINEDOWN, IntPtr.Zero);
                    }

                }
            }

        }

        /// <summary>
        /// No WPF control is offered here; both members throw NotSupportedException.
        /// </summary>
        public System.Windows.Controls.UserControl ProvideWPFEditorControl()
        {
            throw new NotSupportedException();
        }

        public void ReleaseViewer()
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
