/*
 * SNMP agent settings: version, a validity check, packet setup and cloning.
 */
using System.Runtime.InteropServices;

namespace SnmpSharpNet
{
    [ComVisible(false)]
    public interface IAgentParameters
    {
        SnmpVersion Version { get; }

        bool Valid();

        void InitializePacket(SnmpPacket packet);

        object Clone();
    }
}
