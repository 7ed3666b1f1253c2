using System.Drawing;
using VideoStreamerControls.Onvif.Helpers;
using Xunit;

namespace GalteRex.Tests.VideoStreamerLibrary
{
    /// <summary>
    /// Coordinates of the ONVIF video panel: a 640 x 480 video of a 1280 x 960 image, centred in an
    /// 800 x 600 host control, so 80 px of margin lie left and right and 60 px above and below.
    /// </summary>
    public class CoordinatesConverterTests
    {
        private static readonly Size videoSize = new Size(640, 480);
        private static readonly Size imageRes = new Size(1280, 960);
        private static readonly Size hostSize = new Size(800, 600);

        [Fact]
        public void ImageCentreIsTheMousePositionAtTheVideoCentre()
        {
            CoordinatesConverter converter = new CoordinatesConverter();

            Point mouse = converter.ImageToMouseCoordinates(new Point(640, 480), videoSize, imageRes, hostSize);

            Assert.Equal(new Point(400, 300), mouse);
            Assert.Equal(new Point(640, 480), converter.MouseToImageCoordinates(mouse, 640, 480, 1280, 960, 800, 600));
        }

        [Fact]
        public void ClickAtTheVideoCentreHasNoOffset()
        {
            CoordinatesConverter converter = new CoordinatesConverter();

            Assert.Equal(new Point(0, 0), converter.MouseToOffsetCoordinates(new Point(400, 300), videoSize, hostSize));
            Assert.Equal(new Point(40, 40), converter.MouseToOffsetCoordinates(new Point(440, 260), videoSize, hostSize));
        }
    }
}
