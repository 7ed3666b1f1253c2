using System;
using System.IO;
using System.Xml.Linq;

namespace AudioStreamerLibrary.Protocol.Barix.StreamingClient.Responses
{
    /// <summary>
    /// Volume file of the streaming client: the VOLUME document; Volume is 0 when it holds no
    /// number.
    /// </summary>
    internal class VolumeResponse : BarixStreamingClientResponse
    {
        public int Volume { get; private set; }

        public VolumeResponse(BarixResponse response)
            : base(response)
        {
            int volume;
            int.TryParse(new VolumeType(XDocument.Load(new StringReader(Message))).Volume, out volume);
            Volume = volume;
        }
    }

    /// <summary>
    /// Buffer file of the streaming client; its content is not used.
    /// </summary>
    internal class BufferResponse : BarixStreamingClientResponse
    {
        public BufferResponse(BarixResponse response)
            : base(response)
        {
        }
    }

    /// <summary>
    /// Configuration file of the streaming client, read as a ConfigType.
    /// </summary>
    internal class ConfigResponse : BarixStreamingClientResponse
    {
        public ConfigType Config { get; private set; }

        public ConfigResponse(BarixResponse response)
            : base(response)
        {
            Config = new ConfigType(XDocument.Load(new StringReader(Message)));
        }
    }

    /// <summary>
    /// Device information file of the streaming client, read as a DeviceInfoType.
    /// </summary>
    internal class DeviceInfoResponse : BarixStreamingClientResponse
    {
        public DeviceInfoType DeviceInfo { get; private set; }

        public DeviceInfoResponse(BarixResponse response)
            : base(response)
        {
            DeviceInfo = new DeviceInfoType(XDocument.Load(new StringReader(Message)));
        }
    }

    /// <summary>
    /// Extensions file (LRADEXTENSIONS document) of the streaming client.
    /// </summary>
    internal class TelvotecExtensions : BarixStreamingClientResponse
    {
        public TelvotecExtensionsType Extensions { get; private set; }

        public TelvotecExtensions(BarixResponse response)
            : base(response)
        {
            Extensions = new TelvotecExtensionsType(XDocument.Load(new StringReader(Message)));
        }
    }
}
