/*
 * Declares what the program needs from a page viewer, whatever its toolkit, so callers drive every
 * implementation through the same calls. The calls cover loading pages (OpenImage for encoded
 * bytes, xOpen for a list of bitmaps), moving between them, zooming, cleaning up, and reading
 * pages or the current device resolution back.
 */
namespace Velneto.RISr2.r2Common.Scanning
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using Velneto.RISr2.Lib.Scanning;

    /// <summary>
    /// A viewer of scanned pages, Windows Forms or WPF. ProvideWPFEditorControl is left out: Mono
    /// cannot load an interface method that returns a WPF type.
    /// </summary>
    public interface IScanDocViewingSystem
    {
        event EventHandler DropPageRequested;
        void AutoCrop();
        void AutoDeskew();
        void CropArea_Apply();
        void DefineActionRegion();
        void Despeckle();
        int DropCurrentPage(int IndexToDrop);
        void FitToScreen();
        void FitToWidth();
        void FullSize();
        List<Bitmap> GetBitmaps();
        byte[] GetCurrentImage();
        float GetCurrentDeviceDPI();
        void MoveToFirstImage();
        int MoveToLastImage();
        void MoveToNextImage();
        void MoveToPreviousImage();
        void OpenImage(byte[] bmp, ScanDocType aScanDocType);
        void PanDocument_Click();
        /// <summary>
        /// Every implementer, WPF ones included, must provide this member with a Windows Forms
        /// return type, since it is the only member here that hands out an editor.
        /// </summary>
        Control ProvideEditorControl();
        void ReleaseViewer();
        void RemoveNoise();
        void ResetMouseTool();
        void ReSizeManual_Apply(Size bounds);
        void ReSize_Apply();
        void Rotate(double degrees);
        void RotateAll(double degrees);
        void Save();
        void SaveAs(string aFile);
        void SetCurrentDevice(ScanDevice dev);
        void SetCurrentDeviceDPI(float DPI);
        void xOpen(List<Bitmap_With_ScanDocKey> xBitmap, ScanDocType aScanDocType, bool _ApplyScanDocTypeConfig);
        void Zoom(double zoom);
        double GetZoom();
        void ZoomDocument_Click();
    }
}
