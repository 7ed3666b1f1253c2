/*
 * Bar orientations; Vertical is 0 and so is the default value.
 */
namespace CommonControls.Components
{
    public enum ProgressBarOrientationType
    {
        Vertical,
        Horzontal
    }
}
