/*
 * Pepwave response payload whose body is a settable, ordered List of T.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.Shared
{
    [ComVisible(false)]
    public interface IOrderedListResponsePayload<T> : IPepwaveResponsePayload
    {
        List<T> List { get; set; }
    }
}
