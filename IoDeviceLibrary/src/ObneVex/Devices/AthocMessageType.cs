/*
 * Lists three message kinds: Ack 0, Error 1 and Update 2. Their description attributes name
 * ITelvotecBaseDescriptions rather than DiscreteIoDescriptions.
 */
using CommonLibrary.LocalizedStrings;
using ObneVex.Devices;

namespace ObneVex.Devices
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum AthocMessageType 
    {
        [LocalizedDescription("ATHOC_ACK", typeof(ITelvotecBaseDescriptions))]
        Ack = 0,
        [LocalizedDescription("ATHOC_ERROR ", typeof(ITelvotecBaseDescriptions))]
        Error = 1,
        [LocalizedDescription("ATHOC_UPDATE  ", typeof(ITelvotecBaseDescriptions))]
        Update = 2
    }
}
