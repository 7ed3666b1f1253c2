/*
 * Gives each single bit of a 32-bit unsigned word its own named value, so one bit can be tested or
 * set with a bitwise AND or OR.
 */
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Enumerations
{
    /// <summary>
    /// Masks of the 32 bits of a drive register word, BIT.ZERO being the least significant.
    /// </summary>
    [ComVisible(false)]
    public enum BIT : uint
    {
        /// <summary>
        /// Each value is 1u shifted left by its bit index; for example, SEVEN is 1u &lt;&lt; 7 =
        /// 128 (0x80).
        /// </summary>
        ZERO = 1u << 0,
        ONE = 1u << 1,
        TWO = 1u << 2,
        THREE = 1u << 3,
        FOUR = 1u << 4,
        FIVE = 1u << 5,
        SIX = 1u << 6,
        SEVEN = 1u << 7,
        EIGHT = 1u << 8,
        NINE = 1u << 9,
        TEN = 1u << 10,
        ELEVEN = 1u << 11,
        TWELVE = 1u << 12,
        THIRTEEN = 1u << 13,
        FOURTEEN = 1u << 14,
        FIFTEEN = 1u << 15,
        SIXTEEN = 1u << 16,
        SEVENTEEN = 1u << 17,
        EIGHTEEN = 1u << 18,
        NINETEEN = 1u << 19,
        TWENTY = 1u << 20,
        TWENTYONE = 1u << 21,
        TWENTYTWO = 1u << 22,
        TWENTYTHREE = 1u << 23,
        TWENTYFOUR = 1u << 24,
        TWENTYFIVE = 1u << 25,
        TWENTYSIX = 1u << 26,
        TWENTYSEVEN = 1u << 27,
        TWENTYEIGHT = 1u << 28,
        TWENTYNINE = 1u << 29,
        THIRTY = 1u << 30,
        /// <summary>
        /// The top bit, 1u &lt;&lt; 31 = 0x80000000 (2,147,483,648), is above int's maximum, so the
        /// enum needs its uint backing type.
        /// </summary>
        THIRTYONE = 1u << 31
    }
}
