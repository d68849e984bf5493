/*
 * Hosts an Atalasoft WPF image viewer named Viewer and exposes it to the records system as a
 * scan-document viewer and a printing system. Each image-processing action builds an Atalasoft
 * command and passes it to Viewer.ApplyCommand, so it changes whatever image is currently shown.
 * Interactive actions install a mouse tool on the viewer. The crop flow depends on call order:
 * DefineActionRegion installs the selection tool, and CropArea_Apply later reads that tool's
 * bounds and removes it. OpenImage disposes the previous image before decoding new bytes, and
 * Print sends the shown image to a named printer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using Atalasoft.Imaging;
using Atalasoft.Imaging.ImageProcessing;
using Atalasoft.Imaging.ImageProcessing.Document;
using Atalasoft.Imaging.ImageProcessing.Transforms;
using Atalasoft.Imaging.Wpf;
using Atalasoft.Imaging.WinControls;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.r2Common.Scanning;
using Velneto.RISr2.r2Common.Peripherals.Printing;
using Velneto.RISr2.Lib.Scanning;

namespace r2Atalasoft
{
    public partial class DocumentImagingUC_WPF : UserControl, IScanDocViewingSystem, IPrintingSystem
    {
        public DocumentImagingUC_WPF()
        {
            InitializeComponent();
        }

        #region Events

        public event EventHandler DropPageRequested;

        /// <summary>
        /// This event will be raised whenever a scan is printed and passing the windows print driver name
        /// </summary>
        public event ScanPrintedHandler ScanPrinted;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Protected/Private Methods

        /// <summary>
        /// The null check covers the case where nothing has subscribed, because the event delegate
        /// is then null.
        /// </summary>
        protected void NotifyPropertyChanged(string info)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        #endregion Protected/Private Methods

        #region PublicMethods

        public void AutoCrop()
        {
            BorderRemovalCommand removeBorders = new BorderRemovalCommand();
            // ApplyToAnyPixelFormat lets the border removal run on pixel formats the command does
            // not accept natively, so colour and grayscale scans are processed too.
            removeBorders.ApplyToAnyPixelFormat = true;
            this.Viewer.ApplyCommand(removeBorders);
        }

        public void AutoDeskew()
        {
        }

        public void CropArea_Apply()
        {
            // Requires DefineActionRegion to have installed a SelectionMouseTool. The as-cast
            // gives null for any other tool, and reading Bounds on that null then throws.
            SelectionMouseTool tool = (this.Viewer.MouseTool as SelectionMouseTool);
            Rect rect = tool.Bounds;
            // A default Rect is all zeros, so when nothing was dragged the bounds equal it and no
            // crop is applied.
            Rect test = new Rect();
            if (!rect.Equals(test))
            {
                // The int casts truncate the double bounds, so X 10.7 and width 99.9 become 10 and
                // 99.
                this.Viewer.ApplyCommand(new CropCommand(new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height)));
            }
            // Clearing the bounds and then removing the tool means the next crop needs a freshly
            // defined region.
            if (this.Viewer.MouseTool != null)
                this.Viewer.MouseTool.Bounds = test;
            this.Viewer.MouseTool = null;
        }

        public void DefineActionRegion()
        {
            // Installs a free-aspect rectangle selection that starts empty and stays active after
            // each drag, so the user can adjust it before CropArea_Apply reads its Bounds.
            SelectionMouseTool defineCropTool = new SelectionMouseTool(new Rect(), SelectionMouseToolType.Rectangle, MouseToolBehavior.Stay, null, Colors.Black, Colors.White, null, true, true, 0, AspectRatioMode.Free, false, new System.Windows.Duration(TimeSpan.FromSeconds(3)), true, null);
            this.Viewer.MouseTool = defineCropTool;
        }

        public void Despeckle()
        {
            DocumentDespeckleCommand cmd = new DocumentDespeckleCommand();
            cmd.ApplyToAnyPixelFormat = true;
            this.Viewer.ApplyCommand(cmd);
        }

        public int DropCurrentPage(int IndexToDrop)
        {
            return 0;
        }

        public void FitToScreen()
        {
            this.Viewer.AutoZoom = Atalasoft.Imaging.Wpf.AutoZoomMode.BestFit;
        }

        public void FitToWidth()
        {
            this.Viewer.AutoZoom = Atalasoft.Imaging.Wpf.AutoZoomMode.FitToWidth;
        }

        /// <summary>
        /// AutoZoom is switched off first so that the fixed 1:1 zoom is not replaced by an
        /// automatic fit.
        /// </summary>
        public void FullSize()
        {
            this.Viewer.AutoZoom = Atalasoft.Imaging.Wpf.AutoZoomMode.None;
            this.Viewer.Zoom = 1;
        }

        public List<Bitmap> GetBitmaps()
        {
            return null;
        }

        public float GetCurrentDeviceDPI()
        {
            return 0;
        }

        public void MoveToFirstImage()
        {
        }

        public int MoveToLastImage()
        {
            return 0;
        }

        public void MoveToNextImage()
        {
        }

        public void MoveToPreviousImage()
        {
        }

        public void OpenImage(byte[] bmp, ScanDocType aScanDocType)
        {
            // Disposing the old image before decoding keeps only one decoded image held by the
            // viewer.
            this.ReleaseViewer();
            Viewer.Image = AtalaImage.FromByteArray(bmp);
        }

        public void PanDocument_Click()
        {
            PanningMouseTool mouseTool = new PanningMouseTool();
            this.Viewer.MouseTool = mouseTool;
        }

        public void Print(string Printer, int NumCopies)
        {
            ImagePrintDocument imagePrintDocument1 = new ImagePrintDocument();
            imagePrintDocument1.Image = this.Viewer.Image;
            imagePrintDocument1.Center = true;

            // A configured value from 0 to 2 is cast straight to PrintScaleMode; any other value
            // falls back to Shrink, so 5 or -1 both print shrunk to fit.
            int mode = GUIConfiguration.getInstance().AtalasoftPrintScaleMode;
            if (mode < 0 || mode > 2)
            {
                imagePrintDocument1.ScaleMode = PrintScaleMode.Shrink;
            }
            else
            {
                imagePrintDocument1.ScaleMode = (PrintScaleMode)mode;
            }
            imagePrintDocument1.PrinterSettings.PrinterName = Printer;
            // The cast to short wraps counts above 32767.
            imagePrintDocument1.PrinterSettings.Copies = (short)NumCopies;

            // Print failures go on to the caller, and ScanPrinted is then not raised.
            try
            {
                imagePrintDocument1.Print();
                //Spool manufacturer messages require the windows print driver name
                //raises the event passing the print driver name used
                if (ScanPrinted != null)
                {
                    ScanPrinted(this, null, imagePrintDocument1.PrinterSettings.PrinterName);
                }

            }
            finally { imagePrintDocument1.Dispose(); }
        }



        /// <summary>
        /// Only WPF hosting is offered, through ProvideWPFEditorControl.
        /// </summary>
        public System.Windows.Forms.Control ProvideEditorControl()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This function provides the ability to get the actual
        /// Object that is loaded in the editor - example
        /// from any barcode reader you just need to view the image
        /// and not be able to manipulate it.  The point is to 
        /// get back the control that r2 will sit on - Not the view floating in almost 
        /// a black space.  Also since there are multiple imaging implementations 
        /// this is provided to be able to get the view as well as the actual
        /// ScanDocEditor object if needed
        /// </summary>
        public UserControl ProvideWPFEditorControl()
        {
            return this;
        }

        public void RemoveNoise()
        {
            DocumentMedianCommand medianCommand = new DocumentMedianCommand();

            medianCommand.ApplyToAnyPixelFormat = true;
            this.Viewer.ApplyCommand(medianCommand);
        }

        /// <summary>
        /// A NullReferenceException, such as when Viewer has not been created yet, is ignored so
        /// that resetting never fails.
        /// </summary>
        public void ResetMouseTool()
        {
            try
            {
                this.Viewer.MouseTool = null;
            }
            catch (System.NullReferenceException) { }

        }

        public void ReSizeManual_Apply(System.Drawing.Size bounds)
        {
        }

        public void ReSize_Apply()
        {
        }

        public void Rotate(double degrees)
        {
            // Rotating by an arbitrary angle enlarges the canvas with white corners, and
            // AutoCropCommand then trims that uniform border. Nearest-neighbour sampling keeps the
            // original pixel values unblended.
            Viewer.ApplyCommand(new RotateCommand(degrees, InterpolationMode.NearestNeighbor, System.Drawing.Color.White));
            Viewer.ApplyCommand(new AutoCropCommand());
        }

        public void RotateAll(double degrees)
        {
        }

        public void Save()
        {
        }

        public void SaveAs(string aFile)
        {
        }

        public void SetCurrentDevice(ScanDevice dev)
        {
            throw new NotSupportedException();
        }

        public void SetCurrentDeviceDPI(float DPI)
        {
        }

        public void xOpen(List<Bitmap_With_ScanDocKey> xBitmap, ScanDocType aScanDocType, bool _ApplyScanDocTypeConfig)
        {
        }

        public void Zoom(double zoom)
        {
            this.Viewer.Zoom = zoom;
        }

        public double GetZoom()
        {
            return this.Viewer.Zoom;
        }

        public void ZoomDocument_Click()
        {
            ZoomMouseTool zoomTool = new ZoomMouseTool(.2, true, true, MouseToolBehavior.Stay, null, Colors.White, null, true);
            this.Viewer.MouseTool = zoomTool;
        }
		
		/// <summary>
		/// Callers that go through IScanDocViewingSystem reach this explicit implementation rather
		/// than the public GetBitmaps.
		/// </summary>
		List<System.Drawing.Bitmap> IScanDocViewingSystem.GetBitmaps()
		{
			return null;
		}
		byte[] IScanDocViewingSystem.GetCurrentImage()
		{
			// Encodes the shown image as JPEG bytes. An image must be loaded, because Viewer.Image
			// is dereferenced directly.
			return Viewer.Image.ToByteArray(new Atalasoft.Imaging.Codec.JpegEncoder());
		}

		#endregion PublicMethods
		#region Internal Methods
		public void ReleaseViewer()
		{
			// Setting Image to null after disposing keeps the viewer from holding a disposed image
			// and makes repeated calls harmless.
			if (this.Viewer.Image != null)
			{
				this.Viewer.Image.Dispose();
				this.Viewer.Image = null;
			}	
		}
		#endregion Internal Methods
	}
}
