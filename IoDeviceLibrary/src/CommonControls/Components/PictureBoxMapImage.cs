using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CommonLibrary;
using CommonLibrary.BaseTypes;

namespace CommonControls.Components
{
    /// <summary>
    /// The picture of a map: shows the map's image at ZoomFactor and converts between places
    /// (latitude, longitude) and pixels through the map's anchors (MapProperties). While FixMap is
    /// false, the picture can be dragged with the left mouse button.
    /// </summary>
    public class PictureBoxMapImage : PictureBox
    {
        private const string className = "PictureBoxMapImage";
        private const int MINIMUM_ZOOM_LEVEL = 1;

        private readonly MapProperties mapProperties = new MapProperties();
        private Image mapImage;
        private int zoomLevel = MapProperties.DEFAULT_ZOOM_LEVEL;
        private Point dragStart;
        private bool dragging;

        public PictureBoxMapImage()
        {
            SizeMode = PictureBoxSizeMode.StretchImage;
            FixMap = true;
        }

        /// <summary>
        /// The map shown.
        /// </summary>
        public MapProperties MapProperties
        {
            get { return mapProperties; }
        }

        /// <summary>
        /// True: the map cannot be dragged.
        /// </summary>
        public bool FixMap { get; set; }

        /// <summary>
        /// The zoom step; the image is shown at ZoomFactor times its size.
        /// </summary>
        public int ZoomLevel
        {
            get { return zoomLevel; }
            set
            {
                zoomLevel = Math.Max(MINIMUM_ZOOM_LEVEL, value);
                updateSize();
                Invalidate();
            }
        }

        public double ZoomFactor
        {
            get { return zoomLevel; }
        }

        /// <summary>
        /// The last mouse position over the picture.
        /// </summary>
        public Point MouseLocation { get; private set; }

        /// <summary>
        /// The place under the mouse.
        /// </summary>
        public SpatialCoordinatesDataType MouseCoordinates
        {
            get { return PointToCoordinate(MouseLocation); }
        }

        /// <summary>
        /// Shows the map: its image (if the file exists), zoom and location; the map's anchors
        /// give the conversion between places and pixels (null: an empty map).
        /// </summary>
        public void InitializeProperties(MapProperties map)
        {
            const string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + methodName);

            mapProperties.InitializeProperties(map);

            Image image = null;
            try
            {
                if (mapProperties.ShowMapImage && !string.IsNullOrEmpty(mapProperties.ImagePath) && File.Exists(mapProperties.ImagePath))
                {
                    using (Image file = Image.FromFile(mapProperties.ImagePath))
                        image = new Bitmap(file);
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)CommonControlsEventId.ProgramException, className + methodName + ": " + ex.Message);
            }

            Image old = mapImage;
            mapImage = image;
            Image = image;
            if (old != null)
                old.Dispose();

            zoomLevel = Math.Max(MINIMUM_ZOOM_LEVEL, mapProperties.ZoomLevel);
            Location = mapProperties.Location;
            updateSize();
            Invalidate();
        }

        /// <summary>
        /// The pixel of the picture that shows the place.
        /// </summary>
        public Point CoordinateToPoint(double latitude, double longitude)
        {
            SpatialCoordinatesDataType corner = mapProperties.TopLeftCornerLocation ?? new SpatialCoordinatesDataType();
            double x = (longitude - corner.Longitude) / mapProperties.LongitudeDegreesPerPixel;
            double y = (latitude - corner.Latitude) / mapProperties.LatitudeDegreesPerPixel;
            return new Point((int)Math.Round(x * ZoomFactor), (int)Math.Round(y * ZoomFactor));
        }

        /// <summary>
        /// The place a pixel of the picture shows.
        /// </summary>
        public SpatialCoordinatesDataType PointToCoordinate(Point point)
        {
            SpatialCoordinatesDataType corner = mapProperties.TopLeftCornerLocation ?? new SpatialCoordinatesDataType();
            return new SpatialCoordinatesDataType(
                corner.Latitude + point.Y / ZoomFactor * mapProperties.LatitudeDegreesPerPixel,
                corner.Longitude + point.X / ZoomFactor * mapProperties.LongitudeDegreesPerPixel);
        }

        private void updateSize()
        {
            if (mapImage != null)
                Size = new Size((int)(mapImage.Width * ZoomFactor), (int)(mapImage.Height * ZoomFactor));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && !FixMap)
            {
                dragging = true;
                dragStart = e.Location;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            MouseLocation = e.Location;
            if (dragging)
                Location = new Point(Location.X + e.X - dragStart.X, Location.Y + e.Y - dragStart.Y);
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            dragging = false;
            base.OnMouseUp(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && mapImage != null)
            {
                Image = null;
                mapImage.Dispose();
                mapImage = null;
            }
            base.Dispose(disposing);
        }
    }
}
