// Stand-in for the ONVIF service types of the ONVIF Device Manager library onvif.services (no
// package is served): the media profile, its video encoder configuration and the stream setup
// that VideoPanelControl reads and builds. Only the members it uses are here.
namespace onvif.services
{
    public enum StreamType
    {
        RTPUnicast,
        RTPMulticast
    }

    public enum TransportProtocol
    {
        UDP,
        TCP,
        RTSP,
        HTTP
    }

    public class Transport
    {
        public TransportProtocol protocol { get; set; }
    }

    public class StreamSetup
    {
        public StreamType stream { get; set; }
        public Transport transport { get; set; }
    }

    public class VideoResolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class VideoEncoderConfiguration
    {
        public VideoResolution resolution { get; set; }
    }

    public class Profile
    {
        public string token { get; set; }
        public VideoEncoderConfiguration videoEncoderConfiguration { get; set; }
    }

    public class MediaUri
    {
        public string uri { get; set; }
    }
}
