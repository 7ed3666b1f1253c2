/*
 * Holds the degree sign, U+00B0, as a char constant.
 */
namespace CommonLibrary
{
    public static class AsciiCharacters
    {
        public const char Degree = '\u00B0';
    }
}
