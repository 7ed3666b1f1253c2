/*
 * SNMP authentication digest contract: derive keys from passwords and engine IDs, sign outgoing
 * messages, check incoming ones and hash byte ranges. DigestLength gives the output size.
 */
using System.Runtime.InteropServices;

namespace SnmpSharpNet
{
    [ComVisible(false)]
    public interface IAuthenticationDigest
    {
        byte[] authenticate(byte[] userPassword, byte[] engineId, byte[] wholeMessage);

        byte[] authenticate(byte[] authKey, byte[] wholeMessage);

        int DigestLength { get; }

        bool authenticateIncomingMsg(byte[] authentiationSecret,
            byte[] engineId,
            byte[] authenticationParameters,
            MutableByte wholeMessage);

        /// <summary>
        /// This overload takes a key directly instead of a secret plus engine ID.
        /// </summary>
        bool authenticateIncomingMsg(byte[] authKey, byte[] authenticationParameters, MutableByte wholeMessage);

        byte[] PasswordToKey(byte[] passwordString, byte[] engineID);

        byte[] ComputeHash(byte[] data, int offset, int count);

        string Name { get; }
    }
}
