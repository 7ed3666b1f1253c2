/*
 * Names three audio sources with fixed values 0 to 2; the default value is REMOTE_AUDIO_FILE.
 */
namespace ObneVex.Devices
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum AthocAudioSourceType 
    {
        REMOTE_AUDIO_FILE = 0,
        ANALOG_AUDIO_INPUT = 1,
        LOCAL_AUDIO_STREAM = 2
    }
}
