namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Shutter position lookup constants
    /// </summary>
    internal static class ShutterPositionConstants
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "ShutterPositionConstants";

        /// <summary>
        /// shutter position lookup table
        /// </summary>
        public static ushort[] SHUTTER_POSITION = { 0x0001,
                                                  0x0002,
                                                  0x0004,
                                                  0x0008,
                                                  0x000F,
                                                  0x001E,
                                                  0x003C,
                                                  0x005A,
                                                  0x0064,
                                                  0x007D,
                                                  0x00B4,
                                                  0x00FA,
                                                  0x015E,
                                                  0x01F4,
                                                  0x02D5,
                                                  0x03E8,
                                                  0x05DC,
                                                  0x07D0,
                                                  0x0BB8,
                                                  0x0FA0,
                                                  0x1770,
                                                  0x2710
                                               };

        /// <summary>
        /// Default shutter position index
        /// </summary>
        public const int DEFAULT_SHUTTER_POSITION = 5;

        /// <summary>
        /// shutter position index minimum
        /// </summary>
        public const int SHUTTER_POSITION_MINIMUM = 0;
        /// <summary>
        /// shutter position index maximum
        /// </summary>
        public const int SHUTTER_POSITION_MAXIMUM = 21;  // this value will depend on model

        /// <summary>
        /// max shutter speed in milliseconds
        /// Minimum because speed is 1/x
        /// </summary>
        public const double SHUTTER_SPEED_MINIMUM_IN_MILLISECONDS = 0.1;

        /// <summary>
        /// min shutter speed in milliseconds
        /// Max as a speed is 1/x
        /// </summary>
        public const double SHUTTER_SPEED_MAXIMUM_IN_MILLISECONDS = 1000.0;

        /// <summary>
        /// shutter speed table
        /// </summary>
        public static double[] SHUTTER_SPEED_IN_MILLISECONDS = {1000.0,   // 1/1
                                                               500.0,    // 1/2
                                                               250.0,    // 1/4
                                                               125.0,    // 1/8
                                                               66.7,     // 1/15
                                                               33.3,     // 1/30
                                                               16.7,     // 1/60
                                                               11.1,     // 1/90
                                                               10.0,     // 1/100
                                                               8.0,      // 1/125
                                                               5.0,      // 1/180
                                                               4.0,      // 1/250 
                                                               2.86,     // 1/350
                                                               2.0,      // 1/500
                                                               1.38,     // 1/725
                                                               1.0,      // 1/1000
                                                               0.667,    // 1/1500
                                                               0.5,      // 1/2000
                                                               0.333,    // 1/3000
                                                               0.25,     // 1/4000
                                                               0.167,    // 1/6000
                                                               0.1       // 1/10000
                                                               };
        
    }
}
