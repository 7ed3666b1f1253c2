/*
 * Control contract that holds a settable event logger from CommonLibrary.Utilities.
 */
using CommonLibrary.Utilities;

namespace CommonControls.UserControls
{
    public interface IEventLoggerUserControl 
    {
        IEventLogger EventLogger { get; set; }
    }
}
