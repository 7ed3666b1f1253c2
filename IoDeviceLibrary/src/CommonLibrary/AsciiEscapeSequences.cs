/*
 * Gives names to C# escape characters as char constants: bell, backspace, the tabs, line feed,
 * form feed, carriage return, both quote marks and backslash.
 */
namespace CommonLibrary
{
    public static class AsciiEscapeSequences
    {
        public const char BELL = '\a';
        public const char BACKSPACE = '\b';
        public const char HORIZONTAL_TAB = '\t';
        public const char LINE_FEED = '\n';
        public const char VERTICAL_TAB = '\v';
        public const char FORM_FEED = '\f';
        public const char CARRIAGE_RETURN = '\r';
        public const char SINGLE_QUOTATION_MARK = '\'';
        public const char DOUBLE_QUOTATION_MARK = '\"';
        public const char BACKSLASH = '\\';
    }
}
