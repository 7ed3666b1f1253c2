/*--------------------------------------------------------------------*/
namespace VideoStreamerLibrary.Protocol.Axis
{
/*--------------------------------------------------------------------*/
    /// <summary>
    /// Axis Motion Detection Fields: the motion configuration and data URLs of the media control.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MotionDetectionFieldsType : IMotionDetectionFieldsType
    {
        public string                       MotionConfigURL         { get; set; }

        public string                       MotionDataURL           { get; set; }
    }
}
/*--------------------------------------------------------------------*/
