using System.Runtime.InteropServices;

namespace RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.Shared
{
    /// <summary>
    /// Marks a class as the response body ("response" object) of a Pepwave REST API call.
    /// </summary>
    [ComVisible(false)]
    public interface IPepwaveResponsePayload
    {
    }

    /// <summary>
    /// Base of the response bodies that report a cellular modem's state.
    /// </summary>
    [ComVisible(false)]
    public class ModemStatusClass
    {
    }
}
