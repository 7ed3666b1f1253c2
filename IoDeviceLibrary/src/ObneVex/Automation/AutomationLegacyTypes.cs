namespace ObneVex.Automation
{
    /// <summary>
    /// Trigger kinds of older saved events ("TriggerType" key): the input and audio playback
    /// triggers now keep them as their state (InputState, AudioPlaybackState).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum TriggerType
    {
        InputActivate = 0,
        InputDeactivate = 1,
        AudioPlaybackStart = 2,
        AudioPlaybackStop = 3,
    }

    /// <summary>
    /// Fault trigger kinds of older saved events ("TriggerType" key); now FaultActiveState.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum AutomationTriggerType
    {
        FAULT_ACTIVATED_WITHIN_BRIDGE = 0,
        FAULT_CLEARED_WITHIN_BRIDGE = 1,
    }

    /// <summary>
    /// Action kinds of older saved actions ("ActionType" key); now OutputState.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class AutomationTools
    {
        public enum ActionType
        {
            DeviceTurnRelayOn = 0,
            DeviceTurnRelayOff = 1,
        }
    }
}
