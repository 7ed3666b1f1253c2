/*--------------------------------------------------------------------*/
namespace VideoStreamerLibrary.Protocol.Axis
{
/*--------------------------------------------------------------------*/
    /// <summary>
    /// Axis Audio Fields: the audio URLs and transmit settings of the media control.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AudioFieldsType : IAudioFieldsType
    {
        /// <summary>
        /// Plain auto-properties with no checks: the URLs start as null and are kept exactly as
        /// given.
        /// </summary>
        public string                       AudioConfigURL          { get; set; }

        public string                       AudioReceiveURL         { get; set; }

        public string                       AudioTransmitURL        { get; set; }

        /// <summary>
        /// Mute and volume are separate; muting leaves AudioTransmitVolume as it is, and the volume
        /// starts at 0 with no range check here.
        /// </summary>
        public bool                         AudioTransmitMute       { get; set; }

        public int                          AudioTransmitVolume     { get; set; }
    }
}
/*--------------------------------------------------------------------*/
