using AudioStreamerLibrary.Devices;
using global::CommonLibrary.Devices;

namespace GalteRex.Tests.CommonControls
{
    /// <summary>
    /// A multicaster that keeps its endpoint list in memory only; Saved counts the saves asked of it.
    /// </summary>
    internal sealed class MemoryMulticaster : MulticastStreamDevice
    {
        public int Saved;

        public override IMulticastStreamDevice Clone() { return new MemoryMulticaster(); }
        public override void LoadMulticastList() { }
        public override void SaveMulticastList() { Saved++; }
    }

    /// <summary>
    /// A routing scheme manager whose multicaster is a MemoryMulticaster.
    /// </summary>
    internal sealed class MemoryRouting : RoutingSchemeManager
    {
        public MemoryRouting() : this(new MemoryMulticaster())
        {
        }

        public MemoryRouting(MemoryMulticaster multicaster)
        {
            Multicaster = multicaster;
        }
    }
}
