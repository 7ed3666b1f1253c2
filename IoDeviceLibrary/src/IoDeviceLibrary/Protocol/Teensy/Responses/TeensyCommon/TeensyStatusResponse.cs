/*
 * An abstract base that adds nothing to TeensyResponse; all parsing still happens in the base
 * constructor.
 */
using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon {
    [ComVisible(false)]
    public abstract class TeensyStatusResponse : TeensyResponse {
        protected TeensyStatusResponse(string message) : base(message) {
        }
    }
}
