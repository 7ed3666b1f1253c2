using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Devices
{
    /// <summary>
    /// Setup state of the Lantronix UDS
    /// </summary>
    [ComVisible(false)]
    public enum LantronixStateType
    {
        /// <summary>
        /// waiting to press enter
        /// </summary>
        waiting_to_press_enter = 0,
        /// <summary>
        /// waiting for your choice
        /// </summary>
        waiting_for_your_choice = 1,
        /// <summary>
        /// setup mode
        /// </summary>
        setup_mode = 2,
        /// <summary>
        /// server setup
        /// </summary>
        server_setup = 3,
        /// <summary>
        /// channel setup
        /// </summary>
        channel_setup = 4,
        /// <summary>
        /// expert setup
        /// </summary>
        expert_setup = 5,
        /// <summary>
        /// security setup
        /// </summary>
        security_setup = 6,
        /// <summary>
        /// restore factory defaults
        /// </summary>
        restore_factory_defaults = 7,
        /// <summary>
        /// exit without saving
        /// </summary>
        exit_without_saving = 8,
        /// <summary>
        /// save and exit
        /// </summary>
        save_and_exit = 9
    }
}
