using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Simulators
{
    /// <summary>
    /// The TELVOTEC mass notification simulator reached over the network.
    /// </summary>
    [ComVisible(false)]
    public interface ITelvotecMassNotificationSimulatorNetwork
    {
    }
}
