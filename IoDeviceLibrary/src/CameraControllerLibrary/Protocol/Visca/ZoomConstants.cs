/*
 * Lookup tables that turn a 1-based zoom factor into the raw zoom position sent to the camera,
 * with separate tables per camera model and mode. ViscaZoomPositionCommand reads an optical table
 * at index factor - 1, so RAW_ZOOM_OPTICAL (26 entries) and RAW_ZOOM_OPTICAL_HD (30 entries) line
 * up with ZOOM_FACTOR_OPTICAL_MAXIMUM and ZOOM_FACTOR_OPTICAL_MAXIMUM_HD. Each combine-mode
 * digital table has 12 entries, one per step up to ZOOM_FACTOR_DIGITAL_MAXIMUM. Each starts at
 * 0x4000, the last optical entry, so the digital range carries on from full optical zoom. The
 * combined maxima are products: 26 × 12 = 312 and 30 × 12 = 360.
 */
namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Zoom lookup raw value constants
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public static class ZoomConstants
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "ZoomConstants";

        /// <summary>
        /// optical zoom raw value lookup table
        /// </summary>
        public static ushort[] RAW_ZOOM_OPTICAL = { 0x0000, 0x1760, 0x214C, 0x2722,
                                                    0x2B22, 0x2E20, 0x3080, 0x3278,
                                                    0x3426, 0x359E, 0x36EE, 0x381C,
                                                    0x392E, 0x3A26, 0x3B08, 0x3BD4,
                                                    0x3C8C, 0x3D2E, 0x3DBC, 0x3E38,
                                                    0x3EA2, 0x3F00, 0x3F4E, 0x3F92,
                                                    0x3FCC, 0x4000 };

        /// <summary>
        /// optical zoom raw value lookup table for HD cameras
        /// </summary>
        public static ushort[] RAW_ZOOM_OPTICAL_HD = { 0x0000, 0x16A1, 0x2063, 0x2628,
                                                       0x2A1D, 0x2D13, 0x2F6D, 0x3161,
                                                       0x330D, 0x3486, 0x35D7, 0x3709,
                                                       0x3820, 0x3920, 0x3A0A, 0x3ADD,
                                                       0x3B9C, 0x3C46, 0x3CDC, 0x3D60,
                                                       0x3DD4, 0x3E39, 0x3E90, 0x3EDC,
                                                       0x3F1E, 0x3F57, 0x3F8A, 0x3FB6,
                                                       0x3FDC, 0x4000 };

        /// <summary>
        /// digital zoom for combine mode
        /// </summary>
        public static ushort[] RAW_ZOOM_DIGITAL_COMBINE_MODE_EX480C_EX480CP_EX48C_EX48CP = { 0x4000, 0x6000, 0x6A80, 0x7000,
                                                           0x7340, 0x7540, 0x76C0, 0x7800, 0x7900, 0x7980, 0x7A40, 0x7AC0};
        /// <summary>
        /// NTSC variant for the EX980S and EX980SP. From index 1 onward its values sit a little
        /// below the PAL table that follows, for example 0x5E00 against 0x5E80.
        /// </summary>
        public static ushort[] RAW_ZOOM_DIGITAL_COMBINE_MODE_EX980S_SP_NTSC = {0x4000, 0x5E00,  0x6800, 0x6D00,
                                                      0x7000,  0x7200, 0x7380, 0x7480, 0x7580, 0x7600, 0x76C0, 0x7700};
        /// <summary>
        /// PAL variant of the table above. It has the same 12-entry layout starting at 0x4000, so
        /// the same factor index selects the matching step in either video standard.
        /// </summary>
        public static ushort[] RAW_ZOOM_DIGITAL_COMBINE_MODE_EX980S_SP_PAL = { 0x4000, 0x5E80,  0x6880, 0x6DC0,
                                                       0x70C0,  0x72C0, 0x7440, 0x7540, 0x7600, 0x76C0, 0x7740, 0x77C0 };

        /// <summary>
        /// Differs from the EX480C/EX48C combine table only at indexes 4, 8 and 10, for example
        /// 0x7300 here against 0x7340 there.
        /// </summary>
        public static ushort[] RAW_ZOOM_DIGITAL_COMBINE_MODE_EX980_P = { 0x4000, 0x6000, 0x6A80, 0x7000,
                                                       0x7300, 0x7540, 0x76C0, 0x7800, 0x78C0, 0x7980, 0x7A00, 0x7AC0};
        /// <summary>
        /// Holds the same 12 values as the EX980_P table above. A change to one will not carry over
        /// to the other.
        /// </summary>
        public static ushort[] RAW_ZOOM_DIGITAL_COMBINE_MODE_EV7520 = { 0x4000, 0x6000, 0x6A80, 0x7000,
                                                       0x7300, 0x7540, 0x76C0, 0x7800, 0x78C0, 0x7980, 0x7A00, 0x7AC0  };

        /// <summary>
        /// digital zoom factors in separate mode
        /// </summary>
        public static int[] SEPARATE_MODE_DIGITAL_ZOOM_FACTORS = { 1, 2, 4, 8, 12 };
        /// <summary>
        /// separate mode digital zoom raw value lookup table
        /// </summary>
        public static ushort[] RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX480C_EX480CP_EX48C_EX48CP = { 0x0000, 0x0080, 0x00C0, 0x00E0,
                                                                         0x00EB };

        /// <summary>
        /// Separate-mode digital table with five entries, the same count as
        /// SEPARATE_MODE_DIGITAL_ZOOM_FACTORS. For example, factor 4 is at index 2 in both arrays
        /// and gives 0x00B4.
        /// </summary>
        public static ushort[] RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX980S_SP_NTSC = { 0x0000, 0x0078, 0x00B4, 0x00D2,
                                                                         0x00DC };

        /// <summary>
        /// PAL counterpart of the NTSC separate-mode table, offset slightly upward, for example
        /// 0x007A against 0x0078 at factor 2.
        /// </summary>
        public static ushort[] RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX980S_SP_PAL = { 0x0000, 0x007A, 0x00B7, 0x00d5,
                                                                         0x00df };

        /// <summary>
        /// Its five values equal the EX480C/EX48C separate-mode table.
        /// </summary>
        public static ushort[] RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX980_P = { 0x0000, 0x0080, 0x00C0, 0x00E0,
                                                                         0x00EB };

        /// <summary>
        /// Its values are the same as the EX980_P separate-mode table just above.
        /// </summary>
        public static ushort[] RAW_ZOOM_DIGITAL_SEPARATE_MODE_EV7520 = { 0x0000, 0x0080, 0x00C0, 0x00E0,
                                                                         0x00EB };

        /// <summary>
        /// zoom factor minimum
        /// </summary>
        public const int ZOOM_FACTOR_MINIMUM = 1;

        /// <summary>
        /// optical zoom factor maximum
        /// </summary>
        public const int ZOOM_FACTOR_OPTICAL_MAXIMUM = 26;

        /// <summary>
        /// combined maximum with EV7520
        /// </summary>
        public const int ZOOM_FACTOR_COMBINE_MAXIMUM = ZOOM_FACTOR_OPTICAL_MAXIMUM * ZOOM_FACTOR_DIGITAL_MAXIMUM;

        /// <summary>
        /// digital zoom factor maximum
        /// </summary>
        public const int ZOOM_FACTOR_DIGITAL_MAXIMUM = 12;

          /// <summary>
        /// optical zoom factor maximum EV30HD
        /// </summary>
        public const int ZOOM_FACTOR_OPTICAL_MAXIMUM_HD = 30;

        /// <summary>
        /// combined maximum with EV30HD
        /// </summary>
        public const int ZOOM_FACTOR_COMBINE_MAXIMUM_HD = ZOOM_FACTOR_OPTICAL_MAXIMUM_HD * ZOOM_FACTOR_DIGITAL_MAXIMUM;
    }
}
