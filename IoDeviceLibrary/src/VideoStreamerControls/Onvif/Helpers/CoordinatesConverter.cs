using CommonLibrary;
using PanTiltLibrary.Protocol.Telvotec;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace VideoStreamerControls.Onvif.Helpers
{
    /// <summary>
    /// Converts between image, mouse, offset and pan/tilt machine coordinates.
    /// </summary>
    [ComVisible(false)]
    public class CoordinatesConverter
    {
        /// <summary>
        /// Pipeline: image pixel to host-control mouse position, then to an offset from the image
        /// centre, then to a pan/tilt delta, and finally to an absolute position from the current
        /// offset.
        /// </summary>
        public Point ImageToMachineCoordinates(Point imagePos, // Coordinates on image
                                               Size videoSize, // Size of video
                                               Size imageRes, // Resolution of image
                                               Size hostControlSize, // size of video stream host
                                               int cameraZoomFactor, // magnification of image from camera
                                               double horizontalAngleOfViewWideEnd, // horizontal field of view
                                               int panInversion, // inversion identifier for pan of camera
                                               int tiltInversion, // inversion identifier for tilt of camera
                                               double aspectRatioInverse, // inversion of aspectratio for vertical angle of field of view
                                               CoordinatesFloatType currentPantiltOffset)
        {
            var offsetCoordinates = ImageToMouseCoordinates(imagePos, videoSize, imageRes, hostControlSize);
            var mousePos = MouseToOffsetCoordinates(offsetCoordinates, videoSize, hostControlSize);
            var telvotecCoordinates = OffsetToTelvotecCoordinates(mousePos, videoSize,
                                                          cameraZoomFactor,
                                                          horizontalAngleOfViewWideEnd,
                                                          panInversion,
                                                          tiltInversion,
                                                          aspectRatioInverse);
            return GetMachineCoordinates(currentPantiltOffset, telvotecCoordinates);
        }

        public Point MouseToImageCoordinates(Point mousePos,                                // mouse position
                                             int videoSizeHorizontal,                       // horizontal video size
                                             int videoSizeVertical,                         // vertical video size
                                             int imageResHorizontal,                        // horizontal image resolution
                                             int imageResVertial,                           // vertical image resolution
                                             int hostControlSizeHorizontal,                 // host control horizontal
                                             int hostControlSizeVertical)                   // host control vertical
        {
            // Image pixels per displayed pixel. Example: 1280 wide shown at 640 gives 2.0. A zero
            // video size gives infinity or NaN, and Convert.ToInt32 then throws.
            var ZoomFactorHorizontal = (double)imageResHorizontal / (double)videoSizeHorizontal;
            var ZoomFactorVertical = (double)imageResVertial / (double)videoSizeVertical;
            // The video is centred in the host, so half of the spare space lies on each side.
            // Example: host 800, video 640, margin 80; mouse X 400 maps to (400-80)*2 = 640.
            var imagePosHorizontal = (hostControlSizeHorizontal - videoSizeHorizontal) / 2;
            var imagePosVertical = (hostControlSizeVertical - videoSizeVertical) / 2;
            return new Point(Convert.ToInt32((mousePos.X - imagePosHorizontal) * ZoomFactorHorizontal),
                             Convert.ToInt32((mousePos.Y - imagePosVertical) * ZoomFactorVertical));
        }

        public Point ImageToOffsetCoordinates(Point imagePos,                               // position on image
                                              Size videoSize,                               // size of video stream start
                                              Size imageRes,                                // resolution of image
                                              Size hostControlSize)
        {
            return MouseToOffsetCoordinates(ImageToMouseCoordinates(imagePos, videoSize, imageRes, hostControlSize), videoSize, hostControlSize);
        }

        public Point ImageToMouseCoordinates(Point imagePos,                               // position on image
                                             Size videoSize,                               // size of video stream start
                                             Size imageRes,                                // resolution of image
                                             Size hostControlSize)
        {
            var zoomFactorHorizontal = (double)imageRes.Width / (double)videoSize.Width;
            var zoomFactorVertical = (double)imageRes.Height / (double)videoSize.Height;
            var imagePosHorizontal = (hostControlSize.Width - videoSize.Width) / 2;
            var imagePosVertical = (hostControlSize.Height - videoSize.Height) / 2;
            return new Point(Convert.ToInt32((imagePos.X / zoomFactorHorizontal + imagePosHorizontal)), 
                             Convert.ToInt32((imagePos.Y / zoomFactorVertical + imagePosVertical)));        
        }

        public Point MouseToOffsetCoordinates(Point mousePos,                               // coordinates of mouseclick
                                              Size videoSize,                               // size of video stream
                                              Size hostControlSize)                         // size of host control
        {
            // Method to convert mouse position to offset position to reference image center
            var offsetHorizontal = 0;
            offsetHorizontal = (hostControlSize.Width - videoSize.Width) / 2;
            // Integer division happens before the subtraction. Example: video 640, host 800,
            // offset 80; 80+640/2 = 400, so mouse X 440 gives 40.
            var coordinateHorizontal = (double)(mousePos.X - (offsetHorizontal + videoSize.Width / 2));

            var offsetVertical = 0;
            var heightImage = hostControlSize.Height;
            offsetVertical = (heightImage - videoSize.Height) / 2;
            // Screen Y grows downward, so Y is subtracted to make points above centre positive.
            // Example: height 480, mouse Y 200 gives 240-200 = 40.
            var coordinateVertical = (double)((offsetVertical + videoSize.Height / 2) - mousePos.Y);

            return new Point((int) coordinateHorizontal, (int) coordinateVertical);
        }

        public Point OffsetToTelvotecCoordinates(Point offsetCoordinates,                       // offset of clicked point to center of image
                                             Size videoSize,                                // size of video stream
                                             int cameraZoomFactor,                          // magnification factor of image
                                             double horizontalAngleOfViewWideEnd,           // Horizontal Field of View
                                             int panInversion,                              // Inversion of pan coordinates
                                             int tiltInversion,                             // Inversion of tilt coordinates
                                             double aspectRatioInverse)                     // Coversion identifier for aspect ratio
        {
            // Convert mouse coordinates to telvotec coordinates, calculate angle per pixel
            var panFactor = horizontalAngleOfViewWideEnd * 100 / (videoSize.Width * cameraZoomFactor); 
            // Angle per pixel, times 100 to reach machine units, is narrowed by zoom. Example: 60
            // degrees over 640 px at zoom 1 is 9.375 per px; X 100 gives 937.5, rounded to 938. A
            // zoom of 0 divides by zero.
            var horizontalMouseAngle = offsetCoordinates.X * panFactor * panInversion;

            // The vertical field of view is derived from the horizontal one times the inverse
            // aspect ratio. Example: 60 * 0.5625 = 33.75.
            var absoluteVerticalAngleOfView = horizontalAngleOfViewWideEnd * aspectRatioInverse; // calculate absolut vertical Field of View from aspect ratio

            var tiltFactor = (absoluteVerticalAngleOfView) * 100 / (videoSize.Height * cameraZoomFactor);
            // The inversion arguments are plain multipliers, so 1 keeps the direction and -1 flips
            // it.
            var verticalMouseAngle = offsetCoordinates.Y * tiltFactor * tiltInversion;
            // Math.Round uses banker's rounding, so exact halves go to the even integer.
            return new Point((int)Math.Round(horizontalMouseAngle), (int)Math.Round(verticalMouseAngle));
        }

        public Point GetMachineCoordinates(CoordinatesFloatType offsetCoordinates,          // current Machine offset
                                           Point telvotecCoordinates)                           // offsetted telvotec coordiantes
        {
            // method to calculate total telvotec coordinates as sum of clicked telvotec coordinates and
            // the current telvotec coordinates offset of the machine.

            var panCoordinate = (int)((offsetCoordinates.Pan).Value * 100 + telvotecCoordinates.X);
            // The current offset is scaled by 100 into the same units as the delta, and the cast
            // truncates toward zero. Example: pan 12.345 gives 1234.5 + 938, which becomes 2172. A
            // null Pan or Tilt throws on Value.
            var tiltCoordinate = (int)((offsetCoordinates.Tilt).Value * 100 + telvotecCoordinates.Y);
            return new Point(panCoordinate, tiltCoordinate);
        }

        public Rectangle MouseRectangleToImageRectangle(Rectangle source,
                                                        Size videoSize,
                                                        Size imageRes,
                                                        Size hostControlSize)
        {
            var zoomFactor = (double)imageRes.Width / (double)videoSize.Width;
            var zoomFactorVertical = (double)imageRes.Height / (double)videoSize.Height;

            // Only the top-left corner gets the centring margin removed. Width and height are
            // scaled alone, since a size is independent of position.
            var p1Converted = MouseToImageCoordinates(new Point(source.Left, source.Top), videoSize.Width, videoSize.Height, imageRes.Width, imageRes.Height, hostControlSize.Width, hostControlSize.Height);           
            var width = Convert.ToInt32(source.Width * zoomFactor);
            var height = Convert.ToInt32(source.Height * zoomFactorVertical);
            return new Rectangle(p1Converted, new Size(width, height));
        }
    }
}
