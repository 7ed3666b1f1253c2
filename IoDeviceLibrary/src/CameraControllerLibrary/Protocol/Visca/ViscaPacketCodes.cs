namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Packet type byte (index 1) of the inquiry commands: 8x 09 ... FF.
    /// </summary>
    public static class ViscaPacketType
    {
        public const byte COMMAND = ViscaConstants.PACKET_TYPE_INQUIRY;
    }

    /// <summary>
    /// Category byte (index 2) of the inquiry commands: camera inquiries are in the 04 category,
    /// the version inquiry in the 00 (interface) category.
    /// </summary>
    public static class ViscaCategoryCode
    {
        public const byte INQUIRY = ViscaConstants.CATEGORY_CAMERA_1;
        public const byte INQ_NETWORK = ViscaConstants.CATEGORY_VERSION_INQUIRY;
    }
}
