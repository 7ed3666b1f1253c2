/*
 * Builds and parses serial frames that carry a CAP alert as XML: a 0x1C begin byte, the UTF-8 XML,
 * an 0x03 end-of-text byte, 40 upper-case hex characters of an HMAC-SHA1 over the XML bytes, and a
 * 0x17 end byte. The alert constructor serializes an Alert, lays out those fields and signs the
 * XML with Key. The buffer constructor copies a received frame, checks the three marker bytes,
 * recomputes the HMAC with Key and only then parses the XML into Alert. Both paths derive the ETX
 * and checksum positions from the total length, so the frame carries no length field.
 */
using CommonLibrary.Protocol.XML.CAP;
using System;
using System.Runtime.InteropServices;

namespace ObneVex.Protocol.Athoc
{
    [ComVisible(false)]
    public class SerialFrame : CommonLibrary.Protocol.DeviceMessage
    {
        const string className = "SerialFrame";

        /// <summary>
        /// The begin marker is always the first byte of Data.
        /// </summary>
        protected byte FrameBegin
        {
            get { return Data[Constants.INDEX_OF_FRAME_BEGIN]; }
            set { Data[Constants.INDEX_OF_FRAME_BEGIN] = value; }
        }

        public string CapData { get; protected set; }

        /// <summary>
        /// Reads through indexOfEtx, so it is only meaningful after a constructor path has set that
        /// index.
        /// </summary>
        protected byte EndOfText
        {
            get { return Data[indexOfEtx]; }
            set { Data[indexOfEtx] = value; }
        }

        /// <summary>
        /// Forty characters because the HMAC-SHA1 result is 20 bytes and each byte is written as
        /// two hex digits.
        /// </summary>
        public const int CHECKSUM_LENGTH = 40;

        /// <summary>
        /// The positions are chained from the end: indexOfFe = DataLength - 1, indexOfChecksum =
        /// indexOfFe - 40, indexOfEtx = indexOfChecksum - 1.
        /// </summary>
        private int indexOfEtx;

        public string Checksum { get; protected set; }

        private int indexOfChecksum;

        public byte FrameEnd
        {
            get { return Data[indexOfFe]; }
            protected set { Data[indexOfFe] = value; }
        }

        private int indexOfFe;

        public CommonLibrary.Protocol.XML.CAP.Alert Alert { get; protected set; }

        /// <summary>
        /// HMAC key used both to sign outgoing frames and to verify incoming ones; sender and
        /// receiver must hold the same key or the checksum comparison fails.
        /// </summary>
        public byte[] Key { get; set; }

        public SerialFrame(byte[] dataBuffer, int startIndex, int dataLength, byte[] key)
            : base()
        {
            const string methodName = "::SerialFrame";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
            // Key must be assigned before UpdateProperties, because the checksum check inside it
            // uses Key.
            Key = key;
            UpdateProperties(dataBuffer, startIndex, dataLength);
        }

        public SerialFrame(CommonLibrary.Protocol.XML.CAP.Alert alert, byte[] key)
            : base()
        {
            const string methodName = "::SerialFrame";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            if (alert == null)
            {
                throw new System.FormatException("Invalid alert format: alert == null");
            }

            Alert = alert;

            Key = key;

            try
            {
                using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                {
                    System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                    settings.Encoding = System.Text.Encoding.UTF8;
                    settings.Indent = true;
                    settings.NewLineChars = "\n";
                    settings.NewLineOnAttributes = true;
                    settings.ConformanceLevel = System.Xml.ConformanceLevel.Document;
                    settings.NewLineOnAttributes = true;

                    System.Xml.Serialization.XmlSerializerNamespaces namespaces = null;
                    System.Xml.Serialization.XmlSerializer xmlserializer = null;

                    using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(memoryStream, settings))
                    {
                        xmlserializer = xmlserializer = new System.Xml.Serialization.XmlSerializer(typeof(CommonLibrary.Protocol.XML.CAP.Alert));

                        namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                        // Registers the alert's namespace as the default one with no prefix, so
                        // the XML carries a plain xmlns declaration.
                        namespaces.Add("", alert.NameSpace); //namespace

                        xmlserializer.Serialize(writer, alert, namespaces);
                    }

                    memoryStream.Position = 0;

                    // Skips every byte before the first '<', such as the byte-order mark that the
                    // UTF-8 encoding setting writes, so the frame's XML starts at the element
                    // itself.
                    while (!(memoryStream.ReadByte() == '<'))
                    {
                        ;
                    }

                    // Steps back one byte so the '<' just consumed is included in the copied XML.
                    memoryStream.Position--;

                    // capLength is one more than the XML bytes left in the stream; the extra slot
                    // becomes the last byte of the signed region.
                    int capLength = (int)(memoryStream.Length - memoryStream.Position) + 1;

                    // Begin byte, ETX, end byte and 40 checksum bytes add 43. Example: capLength
                    // 100 gives DataLength 143, with FB at 0, XML at 1..99, spare byte at 100, ETX
                    // at 101, checksum at 102..141 and FE at 142.
                    DataLength = capLength + CHECKSUM_LENGTH + 2 + 1;

                    Data = new byte[DataLength];// make frame_size one byte longer - to fit zero-termination

                    FrameBegin = Constants.FRAME_BEGIN;

                    indexOfFe = DataLength - 1;
                    FrameEnd = Constants.FRAME_END;

                    indexOfChecksum = indexOfFe - CHECKSUM_LENGTH;

                    if (0 >= indexOfChecksum)
                    {
                        throw new System.FormatException("CHECKSUM: indexOfChecksum<=0: " + indexOfChecksum.ToString());
                    }

                    if (indexOfChecksum >= DataLength)
                    {
                        throw new System.FormatException("CHECKSUM: indexOfChecksum>=DataLength: " + indexOfChecksum.ToString() + ">=" + DataLength.ToString());
                    }

                    indexOfEtx = indexOfChecksum - 1;

                    if (0 >= indexOfEtx)
                    {
                        throw new System.FormatException("EOT: indexOfEtx<=0: " + indexOfEtx.ToString());
                    }

                    if (indexOfEtx >= DataLength)
                    {
                        throw new System.FormatException("EOT: indexOfEtx>=DataLength: " + indexOfEtx.ToString() + ">=" + DataLength.ToString());
                    }

                    EndOfText = Constants.END_OF_TEXT;

                    // Asks for capLength bytes but only capLength - 1 remain, so the spare slot at
                    // index capLength is left at zero.
                    memoryStream.Read(Data, 1, capLength);

                    // The zero spare byte is turned into a line feed, so the signed and
                    // transmitted XML ends with '\n' instead of a NUL.
                    if (0 == Data[indexOfEtx - 1])
                    {
                        Data[indexOfEtx - 1] = 10;
                    }

                    CapData = string.Empty;

                    // Covers Data[1] through Data[capLength - 1], so the added line feed is not
                    // part of CapData; each byte is cast to one char on its own.
                    for (int i = 1; i < capLength; i++)
                    {
                        CapData += ((char)Data[i]).ToString();
                    }

                    Message = string.Empty;

                    // Message is built before the checksum is written, so the checksum bytes are
                    // still zero here: string mode drops them as control bytes, hex mode shows
                    // them as "00".
                    for (int i = 0; i < DataLength; i++)
                    {
                        if (IsString)
                        {
                            if (Data[i] > 31)
                            {
                                Message += ((char)Data[i]).ToString();
                            }
                        }
                        else
                        {
                            Message += Data[i].ToString("X02");
                        }
                    }

                    // The stop argument DataLength - 42 equals indexOfEtx, so the HMAC covers
                    // Data[1] up to just before ETX; with capLength 100 that is bytes 1..100,
                    // including the line feed.
                    Checksum = Constants.CalculateChecksum(Data, 1, DataLength - (1 + CHECKSUM_LENGTH + 1), Key);

                    // The checksum bytes are still zero, so adding each character stores its ASCII
                    // code; the loop runs exactly 40 times, from indexOfChecksum up to indexOfFe.
                    for (int i = 0, j = indexOfChecksum; j < indexOfFe; j++)
                    {
                        if (i >= Checksum.Length)
                        {
                            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, ": index out of range (i >= Checksum.Length): " + i.ToString() + ">=" + Checksum.Length.ToString());
                        }

                        Data[j] += (byte)Checksum[i++];
                    }

                    // Re-checks the three markers after the XML copy and checksum writes,
                    // confirming neither overwrote them.
                    if (EndOfText != Constants.END_OF_TEXT)
                    {
                        throw new System.FormatException("ETX: " + EndOfText.ToString("X02"));
                    }

                    if (FrameEnd != Constants.FRAME_END)
                    {
                        throw new System.FormatException("FE: " + FrameEnd.ToString("X02"));
                    }

                    if (FrameBegin != Constants.FRAME_BEGIN)
                    {
                        throw new System.FormatException("FB: " + FrameBegin.ToString("X02"));
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the failure and rethrows the same exception object, so callers still see
                // its original type.
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, ": failed to serialize CAP alert message. Exception: " + ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// Always renders hex, whatever IsString says.
        /// </summary>
        protected void CreateMessageString()
        {
            const string methodName = "::CreateMessageString";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            Message = string.Empty;
            for (int index = 0; index < DataLength; index++)
            {
                Message += Data[index].ToString("X02");
            }
        }

        /// <summary>
        /// Recomputes only the Checksum property over the same span as the constructors; Data is
        /// not changed.
        /// </summary>
        protected void UpdateChecksum()
        {
            const string methodName = "::UpdateChecksum";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            Checksum = Constants.CalculateChecksum(Data, 1, DataLength - (1 + CHECKSUM_LENGTH + 1), Key);
        }

        protected override void InitializeProperties()
        {
            const string methodName = "::InitializeProperties";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            base.InitializeProperties();
            // With IsString true, UpdateProperties renders printable bytes as text in Message.
            IsString = true;
        }

        protected override void UpdateProperties(byte[] dataBuffer, int startIndex, int dataLength)
        {
            const string methodName = "::UpdateProperties(byte[], int, int)";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            if (dataBuffer == null)
            {
                throw new ArgumentNullException(className + methodName + ": Invalid dataBuffer");
            }

            if (0 >= dataLength)
            {
                throw new ArgumentOutOfRangeException(className + methodName + ": Invalid data length: " + dataLength.ToString());
            }

            // Runs before Data is filled so IsString is already set for the Message loop below.
            InitializeProperties();

            DataLength = dataLength;

            Data = new byte[DataLength];

            indexOfFe = DataLength - 1;

            indexOfChecksum = indexOfFe - CHECKSUM_LENGTH;

            // These checks set the smallest frame at 43 bytes: at 42 indexOfEtx is 0 and at 41
            // indexOfChecksum is 0, both rejected. A 43-byte frame has ETX at index 1 and empty
            // XML, which then fails Alert parsing.
            if (0 >= indexOfChecksum)
            {
                throw new System.FormatException("CHECKSUM: indexOfChecksum<=0: " + indexOfChecksum.ToString());
            }

            if (indexOfChecksum >= DataLength)
            {
                throw new System.FormatException("CHECKSUM: indexOfChecksum>=DataLength: " + indexOfChecksum.ToString() + ">=" + DataLength.ToString());
            }

            indexOfEtx = indexOfChecksum - 1;

            if (0 >= indexOfEtx)
            {
                throw new System.FormatException("EOT: indexOfEtx<=0: " + indexOfEtx.ToString());
            }

            if (indexOfEtx >= DataLength)
            {
                throw new System.FormatException("EOT: indexOfEtx>=DataLength: " + indexOfEtx.ToString() + ">=" + DataLength.ToString());
            }

            Message = string.Empty;
            // Copies dataLength bytes starting at startIndex into Data[0..]; in string mode
            // control bytes such as 0x1C, 0x03 and the line feed appear as two hex digits in
            // Message.
            for (int index = startIndex, i = 0; i < DataLength; i++)
            {
                Data[i] = dataBuffer[index++];
                if (IsString)
                {
                    if (Data[i] > 31)
                    {
                        Message += ((char)Data[i]).ToString();
                    }
                    else
                    {
                        Message += Data[i].ToString("X02");
                    }
                }
                else
                {
                    Message += Data[i].ToString("X02");
                }
            }

            // Markers are checked before the checksum, so a badly framed buffer is reported as a
            // framing error rather than a checksum mismatch.
            if (EndOfText != Constants.END_OF_TEXT)
            {
                throw new System.FormatException("ETX: " + EndOfText.ToString("X02"));
            }

            if (FrameEnd != Constants.FRAME_END)
            {
                throw new System.FormatException("FE: " + FrameEnd.ToString("X02"));
            }

            if (FrameBegin != Constants.FRAME_BEGIN)
            {
                throw new System.FormatException("FB: " + FrameBegin.ToString("X02"));
            }

            for (int i = indexOfChecksum; i < indexOfFe; i++)
            {
                // Collects the received 40 checksum characters as text; concatenating onto an
                // unset string property starts from empty.
                Checksum += ((char)Data[i]).ToString();
            }

            // Hashes the copied Data from index 1, so the span matches for any startIndex.
            string checksum = Constants.CalculateChecksum(Data, 1, DataLength - (1 + CHECKSUM_LENGTH + 1), Key);

            // Ordinal, case-sensitive comparison; it matches because both sender and
            // CalculateChecksum produce upper-case hex.
            if (Checksum != checksum)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + methodName + ": Invalid CHECKSUM (key maybe invalid)");
                throw new FormatException("CHECKSUM: Invalid CHECKSUM (key maybe invalid): " + Checksum + " != " + checksum);
            }


            // Decodes everything between the begin byte and ETX as UTF-8, including the trailing
            // line feed the sender adds.
            CapData = System.Text.Encoding.UTF8.GetString(Data, 1, indexOfEtx - 1);

            try
            {
                // A parse failure is logged and mapped to a null Alert, so every bad payload ends
                // in the same FormatException below.
                Alert = new CommonLibrary.Protocol.XML.CAP.Alert(CapData);
            }
            catch (System.Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, ex.Message);
                Alert = null;
            }

            if (Alert == null)
            {
                throw new System.FormatException("Invalid format: Alert == null");
            }

            if (Alert.Info == null)
            {
                throw new System.FormatException("Invalid format: Alert.Info == null");
            }

            // A parsed alert must carry at least one Info entry to be accepted.
            if (Alert.Info.Length == 0)
            {
                throw new System.FormatException("Invalid format: Alert.Info.Length <= 0");
            }
        }
    }

    static class Constants
    {
        const string className = "Constants";

        public const int INDEX_OF_FRAME_BEGIN = 0;

        public const int INDEX_OF_CAP_DATA = 1;

        public const int MESSAGE_LENGTH_MINIMUM = 5;

        public const byte FRAME_BEGIN = 0x1C;

        public const byte END_OF_TEXT = 0x03;

        public const byte FRAME_END = 0x17;

        /// <summary>
        /// stopIndex is exclusive: the hashed length is stopIndex - startIndex. The result has two
        /// upper-case hex digits per hash byte, 40 characters for SHA-1.
        /// </summary>
        static public string CalculateChecksum(Byte[] dataBuffer, int startIndex, int stopIndex, byte[] key)
        {
            const string methodName = "::CalculateCrc";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            string str = string.Empty;

            using (System.Security.Cryptography.HMACSHA1 hmac = new System.Security.Cryptography.HMACSHA1(key))
            {
                hmac.Initialize();

                int length = stopIndex - startIndex;
                byte[] hash = hmac.ComputeHash(dataBuffer, startIndex, length);

                foreach (byte element in hash)
                {
                    str += element.ToString("X2");
                }

                return str;
            }
        }
    }
}
