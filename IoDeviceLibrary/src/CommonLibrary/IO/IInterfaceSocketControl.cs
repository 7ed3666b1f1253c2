using System.Runtime.InteropServices;

namespace CommonLibrary.IO
{
    /// <summary>
    /// A socket port that also queues commands and waits for their responses.
    /// </summary>
    [ComVisible(false)]
    public interface IInterfaceSocketControl : IInterfaceSocket, IControlPort
    {
        new int DelayBetweenTransmits { get; set; }
    }
}
