using System.Collections.Generic;
using System.Runtime.InteropServices;
using NAudio.Telvotec.AudioIo;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    /// <summary>
    /// The protocol form of an audio file's information, as SaveFile and GetAllFileInfo send it:
    /// key, name and description, each followed by a zero terminator.
    /// </summary>
    [ComVisible(false)]
    public static class AudioFileInfoTypeExtensions
    {
        /// <summary>
        /// The key, name and (unless suppressed) description bytes, each followed by a 0.
        /// </summary>
        public static byte[] GetData(this AudioFileInfoType audioFileInfo, bool suppressDescription)
        {
            List<byte> data = new List<byte>();
            string[] fields = suppressDescription
                ? new string[] { audioFileInfo.Key, audioFileInfo.Name }
                : new string[] { audioFileInfo.Key, audioFileInfo.Name, audioFileInfo.Description };
            foreach (string field in fields)
            {
                foreach (char c in (field ?? string.Empty))
                {
                    data.Add((byte)c);
                }
                data.Add(0);
            }
            return data.ToArray();
        }

        /// <summary>
        /// Key and name each followed by a separator: as long as their protocol form.
        /// </summary>
        public static string ToStringSuppressDescription(this AudioFileInfoType audioFileInfo)
        {
            return audioFileInfo.Key + "," + audioFileInfo.Name + ",";
        }
    }
}
