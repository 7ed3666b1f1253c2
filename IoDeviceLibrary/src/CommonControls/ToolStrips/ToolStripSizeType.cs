/*
 * Size choices carry explicit numeric values from 28 to 84, not their ordinal positions.
 */
namespace CommonControls.ToolStrips
{
    public enum ToolStripSizeType
    {
        small = 28,
        medium = 42,
        large = 63,
        extra_large = 84
    }
}
