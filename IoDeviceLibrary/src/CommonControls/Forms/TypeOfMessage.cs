/*
 * Message severities, Success through Information, valued 0 to 3 in order.
 */
namespace CommonControls.Forms
{
    public enum TypeOfMessage
    {
        Success,
        Warning,
        Error,
        Information
    }
}
