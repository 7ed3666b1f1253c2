/*
 * Converts alert audio held in byte arrays into MP3 through NAudio's Media Foundation classes,
 * then builds one playback buffer from a voice message and an optional precursor sound.
 * CreateIpawsAudioFile checks each input's MIME type and passes the subtype to ConvertAudio, which
 * picks an encoder method by the requested output type. Each encoder writes the input to a temp
 * file through saveAudioData, converts it into a second temp file, reads the result back and
 * deletes the files it still holds. The class keeps no per-instance state, so calls do not depend
 * on each other's order. Failures are traced through CommonLibrary.Debugging before an Exception
 * or FormatException is thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.mp3info;
using NAudio.Wave;

namespace AudioStreamerLibrary.AudioIo
{
    /// <summary>
    /// Keeps this type hidden from COM callers, whatever the assembly-wide COM visibility setting
    /// is.
    /// </summary>
    [ComVisible(false)]
    public class IpawsAudioConverter
    {
        /// <summary>
        /// Prefix for every trace message; each method adds its own classMethod suffix to it.
        /// </summary>
        private const string className = "IpawsAudioConverter";

        /// <summary>
        /// The constructor only writes a verbose trace; there are no fields to set up.
        /// </summary>
        public IpawsAudioConverter()
        {
            string classMethod = "::IpawsAudioConverter";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + classMethod);
        }

        /// <summary>
        /// Returns one MP3 buffer: the converted voice message played repeatCount + 1 times, with
        /// the converted precursor sound either once in front or in front of every repeat,
        /// depending on repeatPrecursorSound. Both inputs are converted to MPEG at 64000 before
        /// being joined, and outputRtpPayload reports the payload type of the result.
        /// precursorSound may be null; voiceMessage and its MIME type may not.
        /// </summary>
        public byte[] CreateIpawsAudioFile(byte[] voiceMessage, string voiceMessageMimeType, int repeatCount, byte[] precursorSound, string precursorSoundMimeType, bool repeatPrecursorSound, out RtpPayloadType outputRtpPayload)
        {
            string classMethod = "::CreateIpawsAudioFile";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + classMethod);

            // A null voice message is rejected before any MIME parsing or conversion runs.
            if (voiceMessage == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + classMethod + ": voiceMessage == null");
                throw new Exception("voiceMessage == null");
            }

            if (string.IsNullOrEmpty(voiceMessageMimeType))
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + classMethod + ": null voice message MimeType");
                throw new Exception("null voice message MimeType");
            }

            // Lowercasing lets "Audio/MP3" and "audio/mp3" match the checks below. Later steps
            // only ever see the lowercase subtype.
            voiceMessageMimeType = voiceMessageMimeType.ToLower();
            // Only the first two parts are used. A string without '/', such as "mp3", gives one
            // item and is rejected below.
            string[] items = voiceMessageMimeType.Split('/');
            if (items == null || items.Length < 2)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                    className + classMethod + ": invalid voice message MimeType: " + voiceMessageMimeType);
                throw new Exception("invalid voice message MimeType: " + voiceMessageMimeType);
            }
            // Only the audio top-level type is accepted. For example, "video/mp4" throws here.
            if (items[0] != "audio")
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                    className + classMethod + ": invalid voice message MimeType: " + voiceMessageMimeType);
                throw new Exception("invalid voice message MimeType: " + voiceMessageMimeType);
            }


            // ConvertAudio sets this value. Because the output type requested below is "mpeg", it
            // comes back as MPEG.
            RtpPayloadType voiceMessageRtpPayload = RtpPayloadType.unknown;
            // Both branches make the same call: the lowercase subtype is the input format, and the
            // output is MPEG at 64000. An unknown subtype fails inside saveAudioData with a
            // FormatException.
            if (items[1] == "mp3" || items[1] == "x-ipaws-audio-mp3")
            {
                voiceMessage = ConvertAudio(voiceMessage, items[1], out voiceMessageRtpPayload, outputMimeType: "mpeg", outputBitRate: 64000);
            }
            else
            {
                voiceMessage = ConvertAudio(voiceMessage, items[1], out voiceMessageRtpPayload, outputMimeType: "mpeg", outputBitRate: 64000);
            }

            // Starting from the voice payload means the equality check below passes whenever no
            // precursor sound is given.
            RtpPayloadType precursorSoundRtpPayload = voiceMessageRtpPayload;
            // The precursor MIME type is required and checked only when precursor bytes are
            // present.
            if (precursorSound != null)
            {
                if (string.IsNullOrEmpty(precursorSoundMimeType))
                {
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + classMethod + ": null precursor sound MimeType");
                    throw new Exception("null precursor sound MimeType");
                }

                // Same lowercasing and split as for the voice message; items is reused because the
                // voice subtype is no longer needed.
                precursorSoundMimeType = precursorSoundMimeType.ToLower();
                items = precursorSoundMimeType.Split('/');
                if (items == null || items.Length < 2)
                {
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                        className + classMethod + ": invalid precursor sound MimeType: " + precursorSoundMimeType);
                    throw new Exception("invalid precursor sound MimeType: " + precursorSoundMimeType);
                }
                if (items[0] != "audio")
                {
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                        className + classMethod + ": invalid precursor sound MimeType: " + precursorSoundMimeType);
                    throw new Exception("invalid precursor sound MimeType: " + precursorSoundMimeType);
                }

                // Converted the same way as the voice message, so both byte arrays share one
                // format before they are joined.
                if (items[1] == "mp3" || items[1] == "x-ipaws-audio-mp3")
                {
                    precursorSound = ConvertAudio(precursorSound, items[1], out precursorSoundRtpPayload, outputMimeType: "mpeg", outputBitRate: 64000);
                }
                else
                {
                    precursorSound = ConvertAudio(precursorSound, items[1], out precursorSoundRtpPayload, outputMimeType: "mpeg", outputBitRate: 64000);
                }
            }

            //  Minimum of 1 repeat
            repeatCount += 1;

            //  Make sure voiceMessage and precursorSound have the same RtpPayload
            if (voiceMessageRtpPayload != precursorSoundRtpPayload)
            {

                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                    className + classMethod + ": audio conversion error: voiceMessageRtpPayload != precursorSoundRtpPayload");
                throw new Exception("audio conversion error.");
            }

            // Write position in outData. Each block copy advances it by the length it copied.
            int offset = 0;
            byte[] outData = null;

            //  voiceMessage and precursorSound are MP3
            if (repeatPrecursorSound)
            {
                // With precursor repeats the layout is P V P V ... For example, voice 1000 bytes,
                // precursor 200 bytes and repeatCount 2 (3 after the increment) give 3600 bytes: P
                // V P V P V.
                if (precursorSound != null)
                {
                    // The size is computed in unchecked int arithmetic. A negative total
                    // (repeatCount below -1 makes it negative) throws OverflowException on
                    // allocation.
                    outData = new byte[(voiceMessage.Length + precursorSound.Length) * repeatCount];
                    for (int i = 0; i < repeatCount; i++)
                    {
                        Buffer.BlockCopy(precursorSound, 0, outData, offset, precursorSound.Length);
                        offset += precursorSound.Length;

                        Buffer.BlockCopy(voiceMessage, 0, outData, offset, voiceMessage.Length);
                        offset += voiceMessage.Length;
                    }
                }
                else
                {
                    // Without a precursor, the voice message is repeated back to back. For
                    // example, 1000 bytes and 3 repeats give 3000 bytes.
                    outData = new byte[voiceMessage.Length * repeatCount];
                    for (int i = 0; i < repeatCount; i++)
                    {
                        Buffer.BlockCopy(voiceMessage, 0, outData, offset, voiceMessage.Length);
                        offset += voiceMessage.Length;
                    }
                }
            }
            else
            {
                if (precursorSound != null)
                {
                    // The precursor is copied once at the start. With the figures above, 200 +
                    // 1000 * 3 = 3200 bytes: P V V V.
                    outData = new byte[(voiceMessage.Length * repeatCount) + precursorSound.Length];
                    Buffer.BlockCopy(precursorSound, 0, outData, 0, precursorSound.Length);
                    // The voice repeats start directly after the precursor bytes.
                    offset = precursorSound.Length;
                }
                else
                {
                    // With no precursor, both repeatPrecursorSound modes give the same result.
                    outData = new byte[(voiceMessage.Length * repeatCount)];
                }

                for (int i = 0; i < repeatCount; i++)
                {

                    Buffer.BlockCopy(voiceMessage, 0, outData, offset, voiceMessage.Length);
                    offset += voiceMessage.Length;
                }
            }

            // The returned type is the voice payload, which the check above has made equal to the
            // precursor payload.
            outputRtpPayload = voiceMessageRtpPayload;

            return outData;
        }

        /// <summary>
        /// Dispatches on the requested output type to one encoder and reports the matching RTP
        /// payload. The match is case-sensitive: "mpeg" and "x-ipaws-audio-mp3" give MP3 with MPEG
        /// payload; the five uppercase PCM names give a resampled WAV with PCM payload. Any other
        /// output type throws before anything is written to disk.
        /// </summary>
        public byte[] ConvertAudio(byte[] audioData, string mimeType, out RtpPayloadType rtpPayload, string outputMimeType = "mpeg", int outputBitRate = 64000)
        {
            string classMethod = "::ConvertAudio";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + classMethod);

            byte[] outData = null;
            string outExtension = string.Empty;

            switch (outputMimeType)
            {
                case "mpeg":
                case "x-ipaws-audio-mp3":
                    // mimeType is the input subtype. encodeToMp3 may hand the input array back
                    // unchanged when it is already MP3 at the target bit rate.
                    outData = encodeToMp3(audioData, mimeType, outputBitRate);
                    rtpPayload = RtpPayloadType.MPEG;
                    break;

                case "PCMU":
                case "PCMU-WB":
                case "PCMA":
                case "PCMA-WB":
                case "L16":
                    // encodeToPcm uses outputBitRate as the sample rate of the produced WAV, not
                    // as a bit rate.
                    outData = encodeToPcm(audioData, mimeType, outputBitRate);
                    rtpPayload = RtpPayloadType.PCM;
                    break;

                // The exception text names the input mimeType, not the output type that failed to
                // match.
                default:
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                        className + classMethod + ": CAP Alert resource MimeType not supported: " + mimeType);
                    throw new Exception("CAP Alert resource MimeType not supported: " + mimeType);
            }

            return outData;
        }

        /// <summary>
        /// Returns MP3 bytes at outputBitRate. Input that is already MPEG at that rate is returned
        /// as is; anything else goes through temp files and Media Foundation. Temp files are
        /// deleted only after a successful encode, so a conversion failure leaves them on disk.
        /// </summary>
        private byte[] encodeToMp3(byte[] audioData, string mimeType, int outputBitRate)
        {
            string classMethod = "::encodeToMp3";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + classMethod);

            //  Check bitrate of source audio.  If same as target bitrate, return audioData unchanged
            if (mimeType == "mpeg" || mimeType == "x-ipaws-audio-mp3")
            {
                // Only the "mpeg" and "x-ipaws-audio-mp3" subtypes are probed; "mp3" skips the
                // probe and is always re-encoded.
                using (MemoryStream ms = new MemoryStream(audioData))
                using (Mp3Reader reader1 = new Mp3Reader(ms))
                {
                    // The int cast truncates after 1.0 is added, so a reading of 63999.5 becomes
                    // 64000 and counts as a match.
                    int bitRateKbps = (int)(reader1.BitRate + 1.0);

                    if (bitRateKbps == outputBitRate)
                    {
                        // Returns the caller's own array instance rather than a copy.
                        return audioData;
                    }
                }
            }

            string mp3File = string.Empty;
            // saveAudioData throws FormatException for subtypes it has no extension for, before
            // any encoding starts.
            string sourceDataFile = saveAudioData(audioData, mimeType);
            const string outExtension = ".mp3";

            // A random file name in the temp folder keeps concurrent calls from sharing an output
            // file.
            mp3File = Path.GetTempPath() + Path.GetRandomFileName() + outExtension;

            try
            {
                // The reader is disposed before the source file is deleted below, which releases
                // its hold on the file.
                using (MediaFoundationReader reader = new MediaFoundationReader(sourceDataFile))
                {
                    MediaFoundationEncoder.EncodeToMp3(reader, mp3File, outputBitRate);
                }
            }
            catch (Exception ex)
            {
                // The underlying exception message goes only to the trace; the caller gets a
                // generic FormatException.
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                    className + classMethod + ": Error converting audio format. " + Environment.NewLine + ex.Message);
                throw new FormatException("Error converting audio format.");
            }

            // A failed delete is only traced, so the conversion result is still returned.
            try { if (File.Exists(sourceDataFile)) File.Delete(sourceDataFile); }
            catch (Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                    className + classMethod + ": Error deleting temporary audio files. " + Environment.NewLine + ex.Message);
            }

            // The encoded file is read completely into memory before it is deleted.
            byte[] processedAudioData = File.ReadAllBytes(mp3File);

            try { if (File.Exists(mp3File)) File.Delete(mp3File); }
            catch (Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                    className + classMethod + ": Error deleting temporary audio files. " + Environment.NewLine + ex.Message);
            }

            return processedAudioData;
        }

        /// <summary>
        /// Same conversion as encodeToMp3 without the bit-rate shortcut. It returns the path of the
        /// MP3 temp file instead of its bytes, so the caller must read and delete that file. The
        /// source temp file is deleted here.
        /// </summary>
        private string saveAsMp3(byte[] audioData, string mimeType, int outputBitRate)
        {
            string classMethod = "::encodeToMp3";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + classMethod);

            string mp3File = string.Empty;
            string sourceDataFile = saveAudioData(audioData, mimeType);
            const string outExtension = ".mp3";

            mp3File = Path.GetTempPath() + Path.GetRandomFileName() + outExtension;

            try
            {
                using (MediaFoundationReader reader = new MediaFoundationReader(sourceDataFile))
                {
                    MediaFoundationEncoder.EncodeToMp3(reader, mp3File, outputBitRate);
                }
            }
            catch (Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                    className + classMethod + ": Error converting audio format. " + Environment.NewLine + ex.Message);
                throw new FormatException("Error converting audio format.");
            }

            try { if (File.Exists(sourceDataFile)) File.Delete(sourceDataFile); }
            catch (Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                    className + classMethod + ": Error deleting temporary audio files. " + Environment.NewLine + ex.Message);
            }
            
            // The returned path points to a file that is left on disk.
            return mp3File;
        }

        /// <summary>
        /// Produces WAV bytes resampled to outputBitRate samples per second. The WAV branch reads
        /// the saved file directly; the other branch reads an MP3, converting to one through
        /// saveAsMp3 first. The resampled output goes to a separate temp file, which is read back
        /// and deleted.
        /// </summary>
        private byte[] encodeToPcm(byte[] audioData, string mimeType, int outputBitRate)
        {
            string classMethod = "::encodeToPcm";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + classMethod);

            string wavFile = string.Empty;
            string sourceDataFile = saveAudioData(audioData, mimeType);
            wavFile = Path.GetTempPath() + Path.GetRandomFileName() + ".wav";
            
            try
            {
                // Chooses a reader by the extension that saveAudioData gave the temp file.
                if (Path.GetExtension(sourceDataFile).ToLower() == "wav")
                {
                    using (WaveFileReader reader = new WaveFileReader(sourceDataFile))
                    {
                        // new WaveFormat(rate, channels) describes 16-bit PCM at that sample rate,
                        // so outputBitRate 64000 means 64 kHz, with the source's channel count
                        // kept.
                        var outputFormat = new WaveFormat(outputBitRate, reader.WaveFormat.Channels);
                        // MediaFoundationResampler converts between the reader's format and
                        // outputFormat as the samples are pulled by CreateWaveFile.
                        using (var resampler = new MediaFoundationResampler(reader, outputFormat))
                        {
                            WaveFileWriter.CreateWaveFile(wavFile, resampler);
                        }
                    }
                }
                else
                {
                    if (Path.GetExtension(sourceDataFile).ToLower() != "mp3")
                    {
                        // Writes the original bytes again and encodes them to an MP3 temp file, so
                        // Mp3FileReader below can open them. sourceDataFile then points to that
                        // MP3.
                        sourceDataFile = saveAsMp3(audioData, mimeType, outputBitRate);
                    }

                    using (Mp3FileReader reader = new Mp3FileReader(sourceDataFile))
                    {
                        var outputFormat = new WaveFormat(outputBitRate, reader.WaveFormat.Channels);
                        using (var resampler = new MediaFoundationResampler(reader, outputFormat))
                        {
                            WaveFileWriter.CreateWaveFile(wavFile, resampler);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                    className + classMethod + ": Error converting audio format. " + Environment.NewLine + ex.Message);
                throw new FormatException("Error converting audio format.");
            }

            // Deletes whichever file sourceDataFile holds at this point; after an MP3 conversion,
            // that is the MP3 file from saveAsMp3.
            try { if (File.Exists(sourceDataFile)) File.Delete(sourceDataFile); }
            catch (Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                    className + classMethod + ": Error deleting temporary audio files. " + Environment.NewLine + ex.Message);
            }

            // Read before the delete below; a missing file would throw here rather than return
            // empty data.
            byte[] processedAudioData = File.ReadAllBytes(wavFile);

            try { if (File.Exists(wavFile)) File.Delete(wavFile); }
            catch (Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                    className + classMethod + ": Error deleting temporary audio files. " + Environment.NewLine + ex.Message);
            }

            return processedAudioData;

        }

        /// <summary>
        /// Same temp-file pattern as encodeToMp3, encoding to AAC through
        /// MediaFoundationEncoder.EncodeToAac with the output named ".aac". There is no shortcut
        /// for input that is already AAC.
        /// </summary>
        private byte[] encodeToAac(byte[] audioData, string mimeType, int outputBitRate)
        {
            string classMethod = "::encodeToAac";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + classMethod);

            //  Write audioData to file
            string mp4File = string.Empty;
            string sourceDataFile = saveAudioData(audioData, mimeType);

            mp4File = Path.GetTempPath() + Path.GetRandomFileName() + ".aac";
            
            try
            {
                // A failure here throws FormatException and leaves both temp files in place.
                using (MediaFoundationReader reader = new MediaFoundationReader(sourceDataFile))
                {
                    MediaFoundationEncoder.EncodeToAac(reader, mp4File, outputBitRate);
                }
            }
            catch (Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                    className + classMethod + ": Error converting audio format. " + Environment.NewLine + ex.Message);
                throw new FormatException("Error converting audio format.");
            }
            try { if (File.Exists(sourceDataFile)) File.Delete(sourceDataFile); }
            catch (Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                    className + classMethod + ": Error deleting temporary audio files. " + Environment.NewLine + ex.Message);
            }

            // The AAC file is read completely into memory before it is deleted.
            byte[] processedAudioData = File.ReadAllBytes(mp4File);

            try { if (File.Exists(mp4File)) File.Delete(mp4File); }
            catch (Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                    className + classMethod + ": Error deleting temporary audio files. " + Environment.NewLine + ex.Message);
            }

            return processedAudioData;

        }

        /// <summary>
        /// Same temp-file pattern as encodeToMp3, encoding to WMA through
        /// MediaFoundationEncoder.EncodeToWma with the output named ".wma".
        /// </summary>
        private byte[] encodeToWma(byte[] audioData, string mimeType, int outputBitRate)
        {
            string classMethod = "::encodeToWma";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + classMethod);

            //  Write audioData to file
            string wmaFile = string.Empty;
            string sourceDataFile = saveAudioData(audioData, mimeType);

            wmaFile = Path.GetTempPath() + Path.GetRandomFileName() + ".wma";

            
            try
            {
                // A failure here throws FormatException and leaves both temp files in place.
                using (MediaFoundationReader reader = new MediaFoundationReader(sourceDataFile))
                {
                    MediaFoundationEncoder.EncodeToWma(reader, wmaFile, outputBitRate);
                }
            }
            catch (Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                    className + classMethod + ": Error converting audio format. " + Environment.NewLine + ex.Message);
                throw new FormatException("Error converting audio format.");
            }

            try { if (File.Exists(sourceDataFile)) File.Delete(sourceDataFile); }
            catch (Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                    className + classMethod + ": Error deleting temporary audio files. " + Environment.NewLine + ex.Message);
            }

            // The WMA file is read completely into memory before it is deleted.
            byte[] processedAudioData = File.ReadAllBytes(wmaFile);

            try { if (File.Exists(wmaFile)) File.Delete(wmaFile); }
            catch (Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                    className + classMethod + ": Error deleting temporary audio files. " + Environment.NewLine + ex.Message);
            }

            return processedAudioData;

        }

        /// <summary>
        /// Writes the audio bytes to a new temp file and returns its path. The extension is chosen
        /// from the MIME subtype and is the only format hint the file carries; the caller owns the
        /// file and must delete it.
        /// </summary>
        private string saveAudioData(byte[] audioData, string mimeType)
        {
            string classMethod = "::saveAudioData";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + classMethod);

            string audioDataFile = string.Empty;
            string outExtension = string.Empty;

            // The match is case-sensitive. The PCM names appear in both cases, but "MPA" appears
            // only in uppercase, so a lowercase "mpa" from CreateIpawsAudioFile reaches the
            // default case.
            switch (mimeType)
            {
                case "mpeg":
                case "x-ipaws-audio-mp3":
                    outExtension = ".mp3";
                    break;

                case "PCMU":
                case "PCMU-WB":
                case "PCMA":
                case "PCMA-WB":
                case "L16":
                case "pcmu":
                case "pcmu-wb":
                case "pcma":
                case "pcma-wb":
                case "l16":
                    outExtension = ".wav";
                    break;

                case "aac":
                    outExtension = ".aac";
                    break;

                case "ac3":
                    outExtension = ".ac3";
                    break;

                case "eac3":
                    outExtension = ".eac3";
                    break;

                case "MPA":
                    outExtension = ".mpa";
                    break;

                // The m4a subtypes are saved with the ".mp4" extension, the same as "mp4".
                case "m4a":
                case "x-m4a":
                    outExtension = ".mp4";
                    break;

                case "mp4":
                    outExtension = ".mp4";
                    break;

                case "mp3":
                    outExtension = ".mp3";
                    break;

                // An unknown subtype throws FormatException before any file is created.
                default:
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                        className + classMethod + ": CAP Alert resource MimeType not supported: " + mimeType);
                    throw new FormatException("Invalid Mimetype");
            }

            // Random names keep concurrent calls from writing to the same path.
            audioDataFile = Path.GetTempPath() + Path.GetRandomFileName() + outExtension;

            try
            {
                File.WriteAllBytes(audioDataFile, audioData);
            }
            catch (Exception ex)
            {
                // The file path appears only in the trace; the thrown message is the same for
                // every subtype.
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                    className + classMethod + ": Error writing audio data to file: " + audioDataFile + Environment.NewLine + ex.Message );
                throw new FormatException("Error converting from aac.");
            }

            return audioDataFile;
        }

        /// <summary>
        /// Maps a full MIME type such as "audio/PCMA" to an RTP payload type. It rejects empty
        /// strings, strings without '/', non-audio types and any subtype not listed.
        /// </summary>
        private RtpPayloadType getRtpPayload(string mimeType)
        {
            string classMethod = "::getRtpPayload";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + classMethod);

            // This MPEG default is always either replaced by the switch or followed by a throw.
            RtpPayloadType outputType = RtpPayloadType.MPEG;

            if (string.IsNullOrEmpty(mimeType))
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                    className + classMethod + ": empty CAP Alert resource MimeType");
                throw new Exception("empty CAP Alert resource MimeType");
            }

            // The text is not lowercased here, so the top-level type must be exactly "audio".
            string[] items = mimeType.Split('/');
            if (items == null || items.Length < 2)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                    className + classMethod + ": invalid CAP Alert resource MimeType: " + mimeType);
                throw new Exception("invalid CAP Alert resource MimeType: " + mimeType);
            }
            if (items[0] != "audio")
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                    className + classMethod + ": invalid CAP Alert resource MimeType: " + mimeType);
                throw new Exception("invalid CAP Alert resource MimeType: " + mimeType);
            }

            // The match is case-sensitive: "audio/PCMA" maps to a_law, while "audio/pcma" falls
            // through to the default and throws.
            switch (items[1])
            {
                case "mpeg":
                case "x-ipaws-audio-mp3":
                    outputType = RtpPayloadType.MPEG;
                    break;

                case "PCMA":
                    outputType = RtpPayloadType.a_law;
                    break;

                case "PCMA-WB":
                    outputType = RtpPayloadType.a_law8bitMono24kHz;
                    break;

                case "PCMU":
                    outputType = RtpPayloadType.μ_law;
                    break;

                case "PCMU-WB":
                    outputType = RtpPayloadType.μ_law8bitMono24kHz;
                    break;


                case "L16":
                    outputType = RtpPayloadType.PCM;
                    break;

                // These subtypes are recognised but throw exactly like the default case.
                case "aac":
                case "ac3":
                case "eac3":
                case "MPA":
                case "mp4":
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                        className + classMethod + ": CAP Alert resource MimeType not supported: " + mimeType);
                    throw new Exception("CAP Alert resource MimeType not supported: " + mimeType);

                default:
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                        className + classMethod + ": CAP Alert resource MimeType not supported: " + mimeType);
                    throw new Exception("CAP Alert resource MimeType not supported: " + mimeType);
            }

            return outputType;
        }
    }
}
