namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Focus lookup raw value constants
    /// </summary>
    internal static class FocusConstants
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "FocusConstants";

        /// <summary>
        /// focus raw value lookup table
        /// </summary>
        public static ushort[] RAW_FOCUS = { 0x1000, 0x2000, 0x3000, 0x4000, 0x5000, 0x6000,
                                                 0x7000, 0x8000, 0x9000, 0xA000, 0xB000, 0xC000 };

        /// <summary>
        /// focus minimum
        /// </summary>
        public const int FOCUS_FACTOR_MINIMUM = 1;
        /// <summary>
        /// focus maximum
        /// </summary>
        public const int FOCUS_FACTOR_MAXIMUM = 12;

        /// <summary>
        /// minimum focus in millimeters
        /// </summary>
        public const int FOCUS_IN_MILLIMETERS_MINIMUM = 10;

        /// <summary>
        /// maximum focus in millimeters
        /// </summary>
        public const int FOCUS_IN_MILLIMETERS_MAXIMUM = 40000;

        /// <summary>
        /// Focus factor to distance in millimeters
        /// </summary>
        public static int[] FOCUS_IN_MILLIMETERS = { 40000, 20000, 10000, 5000, 3000, 2000, 1500, 320, 95, 45, 20, 10 };
    }
}
