using System.Runtime.InteropServices;

namespace SnmpSharpNet
{
    [ComVisible(false)]
    public enum AsyncRequestResult
    {
        // structure zeroed out no request made yet can be reused for a new request.
        NoError = 0,

        // a request is in queue
        RequestInProgress = 1,

        // a request timeout occured (timeout should be increased)
        Timeout = 2,

        // request failed to send.
        SocketSendError = 3,

        // socket error while waiting for the reponse (receive)
        SocketReceiveError = 4,

        // request was terminated prematurely by the sender
        Terminated = 5,

        // zero-length data received 
        NoDataReceived = 6,

        // authentication error
        AuthenticationError = 7,

        // privacy error
        PrivacyError = 8,

        // encode error
        EncodeError = 9,

        // decode error
        DecodeError = 10
    }

    [ComVisible(false)]
    public enum AuthenticationDigests
    {
        // no authentication digest
        None = 0,

        // MD5 digest (128 bit)
        MD5 = 1,

        // NIST SHA-1
        SHA1 = 2
    }

    /// <summary>
    /// Values are SNMP error-status codes: 0 to 5 come from SNMPv1, and 6 to 18 were added in
    /// SNMPv2. Do not renumber.
    /// </summary>
    [ComVisible(false)]
    public enum PduErrorStatus
    {
        noError = 0,
        tooBig = 1,
        noSuchName = 2,
        badValue = 3,
        readOnly = 4,
        genErr = 5,
        noAccess = 6,
        wrongType = 7,
        wrongLength = 8,
        wrongEncoding = 9,
        wrongValue = 10,
        noCreation = 11,
        inconsistentValue = 12,
        resourceUnavailable = 13,
        commitFailed = 14,
        undoFailed = 15,
        authorizationError = 16,
        notWritable = 17,
        inconsistentName = 18
    }

    /// <summary>
    /// Each tag is 0x80 (context-specific class) plus 0x20 (constructed) plus the PDU number. For
    /// example, GetBulk 0xA5 is 0x80 | 0x20 | 5.
    /// </summary>
    [ComVisible(false)]
    public enum PduType : byte
    {
        // First byte in an SNMP PDU identifies the type.
        // V1/V2 Protocol data unit (PDU) definitions
        Get = 0xA0, // V1/V2
        GetNext = 0xA1, // V1/V2
        Response = 0xA2, // V1/V2
        Set = 0xA3, // V1/V2
        Trap = 0xA4, // V1

        // SNMP v2c and SNMPv2u
        GetBulk = 0xA5, //    V2
        Inform = 0xA6, //    V2
        V2Trap = 0xA7, //    V2
        Report = 0xA8, //    V2
    }

    [ComVisible(false)]
    public enum PrivacyProtocols
    {
        /// <summary>
        /// The AES members are named by key size in bits.
        /// </summary>
        None = 0,
        DES = 1,
        AES128 = 2,
        AES192 = 3,
        AES256 = 4,
        TripleDES = 5
    }
}
