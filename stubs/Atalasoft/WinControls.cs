// Stand-in for Atalasoft dotImage: the Windows Forms viewer and page printing, written from
// r2Atalasoft's calls.
namespace Atalasoft.Imaging.WinControls
{
    using System;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Windows.Forms;
    using Atalasoft.Imaging.ImageProcessing;

    public enum AutoZoomMode
    {
        None,
        BestFit,
        FitToWidth
    }

    public enum MouseToolType
    {
        None,
        Zoom,
        Pan,
        Selection
    }

    public enum AntialiasDisplayMode
    {
        ReductionOnly
    }

    /// <summary>
    /// The look of the viewer's magnifying glass.
    /// </summary>
    public class Magnifier
    {
        public Color BackColor { get; set; }
        public Color BorderColor { get; set; }
        public Size Size { get; set; }
    }

    /// <summary>
    /// A rectangle drawn on the viewer, in the current image's pixels.
    /// </summary>
    public class SelectionRectangle
    {
        private readonly Control _viewer;

        internal SelectionRectangle(Control viewer)
        {
            _viewer = viewer;
        }

        public Rectangle Bounds { get; set; }
        public bool Visible { get; set; }

        public Region GetRegion()
        {
            return new Region(Bounds);
        }

        public void Cancel()
        {
            Bounds = Rectangle.Empty;
            Visible = false;
            _viewer.Invalidate();
        }
    }

    /// <summary>
    /// Shows the current image of its pages at Zoom, with scroll bars when it is larger than the
    /// control, and zooms, pans or draws a selection with the mouse.
    /// </summary>
    public class WorkspaceViewer : ScrollableControl
    {
        private AutoZoomMode _autoZoom;
        private double _zoom = 1;
        private MouseToolType _mouseTool;
        private Point _dragStart, _scrollStart;

        public WorkspaceViewer()
        {
            Images = new ImageCollection();
            Images.Changed += UpdateView;
            Magnifier = new Magnifier();
            AutoScroll = true;
            DoubleBuffered = true;
        }

        public ImageCollection Images { get; private set; }
        public Magnifier Magnifier { get; private set; }
        /// <summary>
        /// This stub keeps the value but never reads it, so painting never smooths an image shown
        /// below full size. Atalasoft's viewer antialiases reduced images under ReductionOnly.
        /// </summary>
        public AntialiasDisplayMode AntialiasDisplay { get; set; }
        /// <summary>
        /// This stub stores both profiles and never uses them, so drawing applies no colour
        /// conversion. Atalasoft's viewer colour-manages with the profiles it is given.
        /// </summary>
        public object DisplayProfile { get; set; }
        public object OutputProfile { get; set; }
        public SelectionRectangle Selection { get; set; }

        public AutoZoomMode AutoZoom
        {
            get { return _autoZoom; }
            set
            {
                _autoZoom = value;
                UpdateView();
            }
        }

        /// <summary>
        /// With an AutoZoom other than None, the zoom that fits the current image to the control.
        /// </summary>
        public double Zoom
        {
            get
            {
                AtalaImage image = Images.Current;
                if (image == null || AutoZoom == AutoZoomMode.None)
                    return _zoom;
                double widthZoom = (double)ClientSize.Width / image.Bitmap.Width;
                if (AutoZoom == AutoZoomMode.FitToWidth)
                    return widthZoom;
                return Math.Min(widthZoom, (double)ClientSize.Height / image.Bitmap.Height);
            }
            set
            {
                _zoom = value;
                UpdateView();
            }
        }

        /// <summary>
        /// The tool that the left mouse button works; choosing Selection makes a selection if
        /// there is none.
        /// </summary>
        public MouseToolType MouseTool
        {
            get { return _mouseTool; }
            set
            {
                _mouseTool = value;
                if (value == MouseToolType.Selection && Selection == null)
                    Selection = new SelectionRectangle(this);
            }
        }

        /// <summary>
        /// Replaces the current image by the command's result.
        /// </summary>
        public void ApplyCommand(ImageCommand command)
        {
            for (int i = 0; i < Images.Count; i++)
                if (Images[i] == Images.Current)
                {
                    Images[i] = command.ApplyToImage(Images[i]);
                    return;
                }
        }

        private void UpdateView()
        {
            AtalaImage image = Images.Current;
            double zoom = Zoom;
            AutoScrollMinSize = image == null ? Size.Empty : new Size((int)(image.Bitmap.Width * zoom), (int)(image.Bitmap.Height * zoom));
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateView();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            AtalaImage image = Images.Current;
            if (image == null)
                return;
            float zoom = (float)Zoom;
            e.Graphics.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            e.Graphics.ScaleTransform(zoom, zoom);
            e.Graphics.DrawImage(image.Bitmap, 0, 0, image.Bitmap.Width, image.Bitmap.Height);
            if (Selection != null && Selection.Visible)
                using (Pen pen = new Pen(Color.Blue, 1 / zoom))
                    e.Graphics.DrawRectangle(pen, Selection.Bounds);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _dragStart = e.Location;
            _scrollStart = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y);
            if (MouseTool == MouseToolType.Zoom && Images.Current != null)
            {
                Point under = ToImage(e.Location);
                double zoom = Zoom * 2;
                AutoZoom = AutoZoomMode.None;
                Zoom = zoom;
                AutoScrollPosition = new Point((int)(under.X * zoom) - e.X, (int)(under.Y * zoom) - e.Y);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button != MouseButtons.Left)
                return;
            if (MouseTool == MouseToolType.Pan)
                AutoScrollPosition = new Point(_scrollStart.X + _dragStart.X - e.X, _scrollStart.Y + _dragStart.Y - e.Y);
            else if (MouseTool == MouseToolType.Selection && Selection != null)
            {
                Point from = ToImage(_dragStart), to = ToImage(e.Location);
                Selection.Bounds = Rectangle.FromLTRB(Math.Min(from.X, to.X), Math.Min(from.Y, to.Y), Math.Max(from.X, to.X), Math.Max(from.Y, to.Y));
                Selection.Visible = true;
                Invalidate();
            }
        }

        private Point ToImage(Point onControl)
        {
            double zoom = Zoom;
            return new Point((int)((onControl.X - AutoScrollPosition.X) / zoom), (int)((onControl.Y - AutoScrollPosition.Y) / zoom));
        }
    }

    public enum PrintScaleMode
    {
        /// <summary>The image's own size by its resolution.</summary>
        PrintScale,
        /// <summary>Reduced to the paper when it is larger.</summary>
        Shrink,
        /// <summary>Fitted to the paper.</summary>
        FitToPaper
    }

    /// <summary>
    /// Prints one page an image, in order, inside the margins.
    /// </summary>
    public class ImagePrintDocument : PrintDocument
    {
        private int _page;

        public AtalaImage[] Images { get; set; }
        public bool Center { get; set; }
        public PrintScaleMode ScaleMode { get; set; }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            _page = 0;
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            Bitmap image = Images[_page].Bitmap;
            Rectangle paper = e.MarginBounds;
            // The page's units are hundredths of an inch.
            SizeF size = new SizeF(image.Width * 100 / image.HorizontalResolution, image.Height * 100 / image.VerticalResolution);
            float fit = Math.Min(paper.Width / size.Width, paper.Height / size.Height);
            if (ScaleMode == PrintScaleMode.FitToPaper || (ScaleMode == PrintScaleMode.Shrink && fit < 1))
                size = new SizeF(size.Width * fit, size.Height * fit);
            PointF origin = paper.Location;
            if (Center)
                origin = new PointF(paper.X + (paper.Width - size.Width) / 2, paper.Y + (paper.Height - size.Height) / 2);
            e.Graphics.DrawImage(image, new RectangleF(origin, size));
            e.HasMorePages = ++_page < Images.Length;
        }
    }
}
