/*
 * Holds the byte values used to build and read VISCA packets: header addresses, the terminator,
 * length limits, packet types, message categories, error codes and on/off mode bytes. Headers are
 * built by OR-ing the master bit with the address bits.
 */
namespace CameraControllerLibrary.Protocol.Visca
{
    public static class ViscaConstants
    {
        /// <summary>
        /// 16 is 1 header byte plus 14 message bytes plus 1 terminator, and the minimum of 3 is 1 +
        /// 1 + 1 in the same way.
        /// </summary>
        public const int PACKET_MAX_LENGTH = 16;
        public const int PACKET_MIN_LENGTH = 3;
        public const int MESSAGE_MAX_LENGTH = 14;
        public const int MESSAGE_MIN_LENGTH = 1;

        public const byte THE_MASTER_ID = 0x80;

        public const byte HOST_ADDRESS = 0;
        public const byte DEFAULT_CAMERA_ADDRESS = 1;
        /// <summary>
        /// 0x80 | 0 | 1 gives 0x81, the header for packets sent to camera 1.
        /// </summary>
        public const byte TX_PACKET_HEADER = (byte)(THE_MASTER_ID | HOST_ADDRESS | DEFAULT_CAMERA_ADDRESS);

        public const byte HOST_RESPONSE_ADDRESS = 0;
        public const byte DEFAULT_CAMERA_RESPONSE_ADDRESS = 0x10;
        /// <summary>
        /// 0x80 | 0 | 0x10 gives 0x90, the header used on replies.
        /// </summary>
        public const byte RX_PACKET_HEADER = (byte)(THE_MASTER_ID | HOST_RESPONSE_ADDRESS | DEFAULT_CAMERA_RESPONSE_ADDRESS);

        /// <summary>
        /// 0x80 | 0x08 gives 0x88.
        /// </summary>
        public const byte BROADCAST_HEADER = THE_MASTER_ID | 0x00 | 0x08;

        public const byte PACKET_TERMINATOR = 0xFF;

        /* Packet Types - Used when determining a response type*/
        public const byte PACKET_TYPE_COMMAND = 0x01;
        public const byte PACKET_TYPE_INQUIRY = 0x09;

        /* Packet Message Categories*/
        public const byte CATEGORY_VERSION_INQUIRY = 0x00;
        public const byte CATEGORY_INTRFACE = 0x01;
        public const byte CATEGORY_CAMERA_1 = 0x04;
        public const byte CATEGORY_PAN_TILT = 0x06;
        public const byte CATEGORY_CAMERA_2 = 0x07;

        /* Error Codes*/
        public const int ERROR_MESSAGE_LENGTH = 0x01;
        public const int ERROR_MESSAGE_SYNTAX = 0x02;
        public const int ERROR_BUFFERS_FULL = 0x03;
        public const int ERROR_MSG_CANCELED = 0x04;
        public const int ERROR_SOCKETS_NONE = 0x05;
        public const int ERROR_EXECUTE_FAIL = 0x41;

        public const int INDEX_OF_HEADER = 0;
        public const int INDEX_OF_SOCKET_NUMBER = 1;

        public enum ModeType
        {
            On = 0x02,
            Off = 0x03,
        }
    }
}
