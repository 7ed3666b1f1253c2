/*
 * Turns a block of text into synthesized audio held in memory and exposes it as an audio input
 * stream described by an RTP payload type. Voice settings and the encoding come from defaults in
 * InitializeProperties, from the DataManager option settings, from XML or from a hashtable, and
 * can be written back to each of these. The encoding is kept as one RtpPayload value, and
 * initializeEncoding and initializeRtpPayload convert between that value and the separate format
 * fields (encoding, rate, sample size, channels, byte rate, block align). Open builds a styled
 * prompt, renders it all into a MemoryStream with the configured format, and then opens and resets
 * the base stream so the data reads as ready at once.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Speech.Synthesis;
using System.Speech.AudioFormat;
using CommonLibrary;


namespace NAudio.Telvotec.AudioIo
{
	/// <summary>
	/// This class implements the ability to read and play
	/// audio from text to speech.
	/// </summary>

	[XmlRoot("AudioInputTextToSpeechStream")]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AudioInputTextToSpeechStream : AudioInputStream
	{
		/// <summary>
		/// Prefixes every trace message and is also assigned to ReadXmlEndElementName in
		/// InitializeProperties.
		/// </summary>
		internal const string	className = "AudioInputTextToSpeechStream" ;

		public const CompressionTypesSupportedType	DEFAULT_COMPRESSION_TYPE = CompressionTypesSupportedType.PCM;
		public const SampleRatesSupportedType		DEFAULT_SAMPLE_RATE = SampleRatesSupportedType.eightK;

		// Hashtable XML Names
		private const string	XML_EncodingFormat		= "Encoding";

		// Xml Tag Names
		private const string	XML_VoiceGender			= "Gender";
		private const string	XML_VoiceAge			= "Age";
		private const string	XML_VoiceAlternate		= "Alternate";
		private const string	XML_VoiceEmphasis		= "Emphasis";
		private const string	XML_VoiceRate			= "Rate";
		private const string	XML_VoiceVolume			= "Volume";


		[XmlIgnore]     	// Only used internally, not useful for XML
		public int				AudioStartIndex { get ; private set ; }

		[XmlElement("Encoding", IsNullable = false)]
		public EncodingFormat	EncodingFormat { get ; private set ; }

		/// <summary>
		/// Set only in InitializeProperties and initializeEncoding, together with SampleRate,
		/// BytesPerSample, AverageBytesPerSecond and BlockAlign, so these fields always describe
		/// one consistent format.
		/// </summary>
		[XmlIgnore]     // calculated by EncodingFormat
		public int				ChannelCount { get ; private set ; }
		[XmlIgnore]     // calculated by EncodingFormat
		public SampleRatesSupportedType	SampleRate { get ; private set ; }

		[XmlIgnore]     // calculated by EncodingFormat
		public int				BytesPerSample { get ; private set ; }

		/// <summary>
		/// Text that Open renders; it is not serialized or saved with the settings. It must be set
		/// before Open, and a null value makes Open fail at the latest when it reads
		/// TextToSpeech.Length, ending in the catch block and Close.
		/// </summary>
		[XmlIgnore]
		public string			TextToSpeech { get; set ; }

		/// <summary>
		/// Worked example: 32000 bytes synthesized at 16000 average bytes per second give 2.0
		/// seconds.
		/// </summary>
		[XmlIgnore]     // calculated from the synthesized stream length
		public double			TotalSeconds { get ; private set ; }


		/// <summary>
		/// The six voice settings below get defaults in InitializeProperties, round-trip through
		/// DataManager in LoadOptionSettings and SaveOptionSettings, and through WriteXml/ParseXml
		/// and ToHashtable/FromHashtable.
		/// </summary>
		[XmlElement("Gender", IsNullable = false)]
		public VoiceGender		VoiceGender { get ; private set ; }	// For text to speach dictation

		[XmlElement("Age", IsNullable = false)]
		public VoiceAge			VoiceAge { get ; private set ; }	// For text to speach dictation

		[XmlElement("Alternate", IsNullable = false)]
		public int				VoiceAlternate { get ; private set ; }	// For text to speach dictation

		[XmlElement("Emphasis", IsNullable = false)]
		public PromptEmphasis	VoiceEmphasis { get ; private set ; }	// For text to speach dictation

		[XmlElement("Rate", IsNullable = false)]
		public PromptRate		VoiceRate { get ; private set ; }	// For text to speach dictation

		[XmlElement("Volume", IsNullable = false)]
		public PromptVolume		VoiceVolume { get ; private set ; }	// For text to speach dictation


		// Constructors/Destructors
		public AudioInputTextToSpeechStream()
		{
			String	strMethodName = "::AudioInputTextToSpeechStream()" ;

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 
							 EventIdentifier.METHOD_ENTER, 
							 className + strMethodName) ;
		}


		// Setters/Getters
		public void LoadOptionSettings()
		{
			// Reads the stored voice and encoding settings. Each enum setting uses TryParse, so a
			// missing or unrecognized name leaves the current value unchanged. An exception part
			// way through is only traced, and any settings applied before it stay applied.
			String	strMethodName = "::LoadOptionSettings" ;

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 
							 EventIdentifier.METHOD_ENTER, 
							 className + strMethodName) ;

			try
			{
				VoiceGender				voiceGender	;


				if (Enum.TryParse<VoiceGender>(DataManager.Instance.SettingVoiceGender, out voiceGender) == true)
				{
					VoiceGender			= voiceGender ;
				}


				VoiceAge				voiceAge ;

				if (Enum.TryParse<VoiceAge>(DataManager.Instance.SettingVoiceAge, out voiceAge) == true)
				{
					VoiceAge			= voiceAge ;
				}

				// The alternate index is copied as stored, with no range check.
				VoiceAlternate			= DataManager.Instance.SettingVoiceAlternate ;


				PromptEmphasis			voiceEmphasis	;

				if (Enum.TryParse<PromptEmphasis>(DataManager.Instance.SettingVoiceEmphasis, 
														out voiceEmphasis) == true)
				{
					VoiceEmphasis		= voiceEmphasis ;
				}


				PromptRate				voiceRate ;

				if (Enum.TryParse<PromptRate>(DataManager.Instance.SettingVoiceRate, out voiceRate) == true)
				{
					VoiceRate			= voiceRate ;
				}


				PromptVolume			voiceVolume ;

				if (Enum.TryParse<PromptVolume>(DataManager.Instance.SettingVoiceVolume, out voiceVolume) == true)
				{
					VoiceVolume			= voiceVolume ;
				}

				Int32					compressionType = DataManager.Instance.SettingVoiceEncodingFormat ;

				// A negative stored encoding means no encoding is saved, so the current encoding
				// and payload are kept.
				if (compressionType < 0)
				{
					return ;
				}

				// The byte cast keeps only the low 8 bits in the default unchecked context, so 264
				// would become 8 before the enum cast. initializeEncoding then sets all format
				// fields and the payload from that value.
				initializeEncoding((RtpPayloadType) ((Byte) compressionType)) ;

			}
			catch (Exception ex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, 
								 EventIdentifier.ERROR_EVENT, 
								 className + strMethodName + ": Error loading option settings: " + ex.ToString()) ;
			}
		}


		public void SaveOptionSettings()
		{
			// Writes the enum settings as their names, which LoadOptionSettings parses back with
			// TryParse, and then persists the DataManager. Failures are traced and not rethrown.
			String	strMethodName = "::SaveOptionSettings" ;

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 
							 EventIdentifier.METHOD_ENTER, 
							 className + strMethodName) ;

			try
			{
				DataManager.Instance.SettingVoiceGender		= VoiceGender.ToString() ;

				DataManager.Instance.SettingVoiceAge		= VoiceAge.ToString() ;

				DataManager.Instance.SettingVoiceAlternate	= VoiceAlternate ;

				DataManager.Instance.SettingVoiceEmphasis	= VoiceEmphasis.ToString() ;

				DataManager.Instance.SettingVoiceRate		= VoiceRate.ToString() ;

				DataManager.Instance.SettingVoiceVolume		= VoiceVolume.ToString() ;

				// The encoding is stored as its RTP payload number and read back in LoadOptionSettings
				// as an RtpPayloadType.
				DataManager.Instance.SettingVoiceEncodingFormat	= (Int32) RtpPayload ;

				DataManager.Instance.Save() ;
			}
			catch (Exception ex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, 
								 EventIdentifier.ERROR_EVENT, 
								 className + strMethodName + ": Error saving option settings: " + ex.ToString()) ;
			}
		}


		// Public methods
		public override void Open()
		{
			// Synthesizes the whole text up front into a new MemoryStream, then opens the base
			// stream over it. On any exception it traces the error and calls Close, which does
			// nothing further if InputStream is still null.
			String			strMethodName = "::Open" ;

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 
							 EventIdentifier.METHOD_ENTER, 
							 className + strMethodName) ;

			try
			{
				// Clean up if necessary
				if (InputStream != null)
				{
					// A previous rendering is disposed so repeated Open calls do not leave the
					// earlier buffer alive.
					InputStream.Dispose() ;
					InputStream		= null ;
				}

				InputStream			= new MemoryStream() ;

				// The synthesizer is local to this call; it is only needed while rendering into
				// InputStream.
				SpeechSynthesizer		synthesizer = new SpeechSynthesizer() ;

				// Configure the audio format
				SpeechAudioFormatInfo	formatInfo = new SpeechAudioFormatInfo(
					EncodingFormat, (Int32) SampleRate, (BytesPerSample * 8), ChannelCount, 
					AverageBytesPerSecond, BlockAlign, null) ;

				// Synthesize the text speech
				PromptBuilder		promptBuilder = new PromptBuilder() ;

				// Emphasis, rate and volume apply to the whole prompt through one style, while
				// gender, age and the alternate index select the voice inside it.
				PromptStyle			promptStyle = new PromptStyle() ;
				promptStyle.Emphasis	= VoiceEmphasis ;
				promptStyle.Rate		= VoiceRate ;
				promptStyle.Volume		= VoiceVolume ;

				promptBuilder.StartStyle(promptStyle) ;
				promptBuilder.StartParagraph() ;

				promptBuilder.StartVoice(VoiceGender, VoiceAge, VoiceAlternate) ;
				promptBuilder.StartSentence() ;

				promptBuilder.AppendText(TextToSpeech) ;

				// The End calls mirror the Start calls in reverse order, so each element closes
				// inside the element that opened it.
				promptBuilder.EndSentence() ;
				promptBuilder.EndVoice() ;

				promptBuilder.EndParagraph() ;
				promptBuilder.EndStyle() ;

				// The output format must be set before Speak. Speak is synchronous, so when it
				// returns the full utterance is in InputStream and its Length is final.
				synthesizer.SetOutputToAudioStream(InputStream, formatInfo) ;
				synthesizer.Speak(promptBuilder) ;

				// Free up the speech synthesizer
				synthesizer.SetOutputToNull() ;
				synthesizer.Dispose() ;
				synthesizer			= null ;



				// Duration is the byte count divided by the format's byte rate, which
				// InitializeProperties or initializeEncoding set to match the format passed to the
				// synthesizer.
				TotalSeconds		= (Double) InputStream.Length / (Double) formatInfo.AverageBytesPerSecond ;
				RecordFileName		= "TextToSpeech_" ;

				// Reset is called after base.Open, and this class's Reset also marks the data as
				// ready, since everything was rendered before the stream opened.
				base.Open() ;

				// Manually reset
				Reset() ;

				Int32 notificationCount = 0 ;

				// The integer value of SampleRate, divided by four and multiplied by the channel
				// count. For an integer value of 8000 and one channel this gives 2000, and for
				// 48000 with two channels it gives 24000.
				notificationCount	= (Int32) ((Int32) SampleRate / 4.0) ;
				notificationCount	*= ChannelCount;

				String		strExtendedMethodName = ": RtpPayload: " + RtpPayload.ToString() + 
														", FrameSize: " + FrameSize.ToString() + 
														", BlockAlign: " + BlockAlign.ToString() + 
														", RtpTimeStamp: " + RtpTimeStamp.ToString() + 
														", FramePosition: " + FramePosition.ToString() + 
														", AudioFramesSent: " + AudioFramesSent.ToString() + 
														", FrameSize: " + FrameSize.ToString() + 
														", BlockAlign: " + BlockAlign.ToString() + 
														", RtpTimeStamp: " + RtpTimeStamp.ToString() + 
														", FramePosition: " + FramePosition.ToString() + 
														", AudioFramesSent: " + AudioFramesSent.ToString() + 
														", VoiceGender: " + VoiceGender.ToString() + 
														", VoiceAge: " + VoiceAge.ToString() + 
														", VoiceRate: " + VoiceRate.ToString() + 
														", VoiceVolume: " + VoiceVolume.ToString() + 
														", VoiceEmphasis: " + VoiceEmphasis.ToString() + 
														", VoiceAlternate: " + VoiceAlternate.ToString() + 
														", TextToSpeech length: " + TextToSpeech.Length.ToString() ;

				// The notification count is assigned to the SampleAggregator only after the stream
				// has been opened and reset.
				SampleAggregator.NotificationCount	= notificationCount ;

				Debugging.TRACE_EVENT(TraceEventType.Start, 
							 EventIdentifier.START_EVENT, 
							 className + strMethodName + strExtendedMethodName) ;
			}
			catch(Exception ex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, 
								 EventIdentifier.ERROR_EVENT, 
								 className + strMethodName + ": " + ex.ToString()) ;

				Close() ;
			}
		}

		
		public override void Close()
		{
			String		strMethodName = "::Close" ;

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 
							 EventIdentifier.METHOD_ENTER, 
							 className + strMethodName) ;

			// Close on a stream that was never opened, or that failed before InputStream was
			// created, returns without tracing a stop or calling base.Close.
			if (InputStream == null)
			{
				return ;
			}


			String		strExtendedMethodName = ": RtpPayload: " + RtpPayload.ToString() + 
													", RtpTimeStamp: " + RtpTimeStamp.ToString() + 
													", FramePosition: " + FramePosition.ToString() + 
													", AudioFramesSent: " + AudioFramesSent.ToString() ;

			Debugging.TRACE_EVENT(TraceEventType.Stop, 
								EventIdentifier.STOP_EVENT, 
								className + strMethodName + strExtendedMethodName) ;


			base.Close() ;
		}


		public override void Reset()
		{
			String		strMethodName = "::Reset" ;

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 
							 EventIdentifier.METHOD_ENTER, 
							 className + strMethodName) ;

			base.Reset() ;
			// The audio is fully synthesized before the stream is opened, so after a reset the
			// data counts as ready without waiting for input.
			DataReady		= true ;
		}


		// IXmlSerializable methods

		public override void WriteXml(XmlWriter writer)
		{
			String	strMethodName = "::WriteXml" ;

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 
							 EventIdentifier.METHOD_ENTER, 
							 className + strMethodName) ;

			// The encoding is written as the RtpPayload name rather than as the separate format
			// fields. ParseXml reads it back through initializeEncoding, which rebuilds those
			// fields.
			WriteString(writer, XML_EncodingFormat, RtpPayload.ToString()) ;
			WriteString(writer, XML_VoiceAge, VoiceAge.ToString()) ;
			WriteString(writer, XML_VoiceAlternate, VoiceAlternate.ToString()) ;
			WriteString(writer, XML_VoiceEmphasis, VoiceEmphasis.ToString()) ;
			WriteString(writer, XML_VoiceGender, VoiceGender.ToString()) ;
			WriteString(writer, XML_VoiceRate, VoiceRate.ToString()) ;
			WriteString(writer, XML_VoiceVolume, VoiceVolume.ToString()) ;
		}


		// Protected methods

		protected override void InitializeProperties()
		{
			String		strMethodName = "::InitializeProperties" ;

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 
							 EventIdentifier.METHOD_ENTER, 
							 className + strMethodName) ;

			// The base defaults are set first, then the defaults for this class.
			base.InitializeProperties() ;

			ReadXmlEndElementName	= className ;

			// Regular Members
			VoiceGender				= VoiceGender.Male ;
			VoiceAge				= VoiceAge.Adult ;
			VoiceAlternate			= 2 ;
			VoiceEmphasis			= PromptEmphasis.None ;
			VoiceRate				= PromptRate.Medium ;
			VoiceVolume				= PromptVolume.ExtraLoud ;

			AudioStartIndex			= 0 ;
			// Defaults describe 16-bit mono PCM at eightK. The byte rate is 8000 samples × 2 bytes
			// × 1 channel = 16000, and the block align is 2 bytes × 1 channel = 2.
			EncodingFormat			= EncodingFormat.Pcm ;
			SampleRate				= SampleRatesSupportedType.eightK ;

			BytesPerSample			= 2 ;
			ChannelCount			= 1 ;
			AverageBytesPerSecond	= 16000 ;
			BlockAlign				= 2 ;

			TextToSpeech			= string.Empty ;
			TotalSeconds			= 0.0 ;


			// Derives RtpPayload from the default encoding and rate. Pcm with eightK maps to
			// PCM16bitBigEndianMono8kHz.
			initializeRtpPayload() ;
		}


		/// <summary>
		/// Handles one element at a time, keyed by the reader's current element name. Enum.Parse
		/// throws ArgumentException and int.Parse throws FormatException on text they cannot
		/// convert, so a malformed value ends the parse with an exception rather than falling back
		/// to a default.
		/// </summary>
		protected override void ParseXml(XmlReader reader)
		{
			String	strMethodName	= "::ParseXml" ;

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 
							 EventIdentifier.METHOD_ENTER, 
							 className + strMethodName) ;

			String			textValue	= String.Empty ;
			String			elementName	= reader.Name ;

			switch(elementName)
			{
				case XML_EncodingFormat:
					textValue			= GetXmlText(reader) ;
					// Goes through initializeEncoding so the encoding, rate, sample size,
					// channels, byte rate and block align all follow from the one payload name.
					initializeEncoding((RtpPayloadType) Enum.Parse(typeof(RtpPayloadType), textValue)) ;
					Debugging.TRACE_EVENT(TraceEventType.Information, 
									 EventIdentifier.METHOD_ENTER, 
									 className + strMethodName + ": " + reader.Name + textValue) ;
					return ;

				case XML_VoiceAge:
					textValue			= GetXmlText(reader) ;
					VoiceAge = (VoiceAge) Enum.Parse(typeof(VoiceAge), textValue) ;
					Debugging.TRACE_EVENT(TraceEventType.Information, 
									 EventIdentifier.METHOD_ENTER, 
									 className + strMethodName + ": " + reader.Name + textValue) ;
					return ;

				case XML_VoiceAlternate:
					textValue			= GetXmlText(reader) ;
					VoiceAlternate		= int.Parse(textValue);
					Debugging.TRACE_EVENT(TraceEventType.Information, 
									 EventIdentifier.METHOD_ENTER, 
									 className + strMethodName + ": " + reader.Name + textValue) ;
					return ;

				case XML_VoiceEmphasis:
					textValue			= GetXmlText(reader) ;
					VoiceEmphasis		= (PromptEmphasis) Enum.Parse(typeof(PromptEmphasis), textValue) ;
					Debugging.TRACE_EVENT(TraceEventType.Information, 
									 EventIdentifier.METHOD_ENTER, 
									 className + strMethodName + ": " + reader.Name + textValue) ;
					return ;

				case XML_VoiceGender:
					textValue			= GetXmlText(reader) ;
					VoiceGender		= (VoiceGender) Enum.Parse(typeof(VoiceGender), textValue) ;
					Debugging.TRACE_EVENT(TraceEventType.Information, 
									 EventIdentifier.METHOD_ENTER, 
									 className + strMethodName + ": " + reader.Name + textValue) ;
					return ;

				case XML_VoiceRate:
					textValue			= GetXmlText(reader) ;
					VoiceRate			= (PromptRate) Enum.Parse(typeof(PromptRate), textValue) ;
					Debugging.TRACE_EVENT(TraceEventType.Information, 
									 EventIdentifier.METHOD_ENTER, 
									 className + strMethodName + ": " + reader.Name + textValue) ;
					return ;

				case XML_VoiceVolume:
					textValue			= GetXmlText(reader) ;
					VoiceVolume		= (PromptVolume) Enum.Parse(typeof(PromptVolume), textValue) ;
					Debugging.TRACE_EVENT(TraceEventType.Information, 
									 EventIdentifier.METHOD_ENTER, 
									 className + strMethodName + ": " + reader.Name + textValue) ;
					return ;

				default:
					break ;
			}


			// Elements that no case matches are only traced, with their text, and are otherwise
			// ignored.
			Debugging.TRACE_EVENT(TraceEventType.Information, 
							 EventIdentifier.METHOD_ENTER, 
							 className + strMethodName + ": " + reader.Name + ": " + GetXmlText(reader)) ;
		}


		protected override void ToHashtable(Hashtable hashtable)
		{
			const String	strMethodName = "::ToHashtable" ;

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 
							 EventIdentifier.METHOD_ENTER, 
							 className + strMethodName) ;

			// Hashtable.Add throws ArgumentException on a duplicate key, so the keys added here
			// must not also be added by the base class.
			base.ToHashtable(hashtable) ;

			// The enum values are stored boxed as their enum types.
			hashtable.Add(XML_EncodingFormat, RtpPayload) ;
			hashtable.Add(XML_VoiceAge, VoiceAge) ;
			hashtable.Add(XML_VoiceAlternate, VoiceAlternate) ;
			hashtable.Add(XML_VoiceEmphasis, VoiceEmphasis) ;
			hashtable.Add(XML_VoiceGender, VoiceGender) ;
			hashtable.Add(XML_VoiceRate, VoiceRate) ;
			hashtable.Add(XML_VoiceVolume, VoiceVolume) ;
		}


		/// <summary>
		/// Each value is unboxed as a Double before the integer or byte cast, so entry.Value must
		/// be a boxed Double; any other boxed type throws InvalidCastException. Keys that no case
		/// matches are passed to the base class.
		/// </summary>
		protected override void FromHashtable(DictionaryEntry entry)
		{
			const String	strMethodName = "::FromHashtable" ;

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 
							 EventIdentifier.METHOD_ENTER, 
							 className + strMethodName) ;

			String		key = (String) entry.Key ;

			switch(key)
			{
				case XML_EncodingFormat:
					// The fractional part is dropped by the casts. For example, 8.0 becomes byte 8
					// and is then treated as an RtpPayloadType.
					initializeEncoding((RtpPayloadType) (Byte) (Double) entry.Value) ;
					break ;

				case XML_VoiceAge:
					VoiceAge = (VoiceAge) (Int32) (Double) entry.Value ;
					break ;

				case XML_VoiceAlternate:
					VoiceAlternate = (Int32) (Double) entry.Value ;
					break ;

				case XML_VoiceEmphasis:
					VoiceEmphasis = (PromptEmphasis) (Int32) (Double) entry.Value ;
					break ;

				case XML_VoiceGender:
					VoiceGender = (VoiceGender) (Int32) (Double) entry.Value ;
					break ;

				case XML_VoiceRate:
					VoiceRate = (PromptRate) (Int32) (Double) entry.Value ;
					break ;

				case XML_VoiceVolume:
					VoiceVolume = (PromptVolume) (Int32) (Double) entry.Value ;
					break ;

				default:
					base.FromHashtable(entry) ;
					break ;
			}
		}


		// Private methods
		private void initializeRtpPayload()
		{
			String		strMethodName = "::initializeRtpPayload" ;

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 
							 EventIdentifier.METHOD_ENTER, 
							 className + strMethodName) ;

			// Maps the current EncodingFormat and SampleRate to one payload type. Examples: ALaw
			// at twentyfourK gives a_law8bitMono24kHz, and Pcm at fortyfourK gives
			// RtpPayloadType.PCM. A rate that does not fit the encoding throws
			// ArgumentOutOfRangeException, and an encoding with no case throws
			// NotSupportedException, after tracing the error in both cases.
			RtpPayloadType	rtpPayload = RtpPayloadType.unknown ;

			switch(EncodingFormat)
			{
				case EncodingFormat.ALaw:
					if (SampleRate == SampleRatesSupportedType.eightK)
					{
						rtpPayload = RtpPayloadType.a_law ;
					}
					else if (SampleRate == SampleRatesSupportedType.twentyfourK)
					{
						rtpPayload = RtpPayloadType.a_law8bitMono24kHz ;
					}
					else
					{
						String		strError = "Invalid a-law sample rate: " + SampleRate.ToString() ;

						Debugging.TRACE_EVENT(TraceEventType.Error, 
										 EventIdentifier.ERROR_EVENT, 
										 className + strMethodName + ": " + strError) ;

						throw new ArgumentOutOfRangeException(strError) ;
					}
					break ;

				case EncodingFormat.ULaw:
					if (SampleRate == SampleRatesSupportedType.eightK)
					{
						rtpPayload = RtpPayloadType.μ_law ;
					}
					else if (SampleRate == SampleRatesSupportedType.twentyfourK)
					{
						rtpPayload = RtpPayloadType.μ_law8bitMono24kHz ;
					}
					else
					{
						String		strError = "Invalid μ-law sample rate: " + SampleRate.ToString() ;

						Debugging.TRACE_EVENT(TraceEventType.Error, 
										 EventIdentifier.ERROR_EVENT, 
										 className + strMethodName + ": " + strError) ;

						throw new ArgumentOutOfRangeException(strError) ;
					}
					break ;

				case EncodingFormat.Pcm:
					if (SampleRate == SampleRatesSupportedType.eightK)
					{
						rtpPayload = RtpPayloadType.PCM16bitBigEndianMono8kHz ;
					}
					else if (SampleRate == SampleRatesSupportedType.twentyfourK)
					{
						rtpPayload = RtpPayloadType.PCM16bitBigEndianMono24kHz ;
					}
					else if (SampleRate == SampleRatesSupportedType.fortyfourK)
					{
						rtpPayload = RtpPayloadType.PCM ;
					}
					else if (SampleRate == SampleRatesSupportedType.fortyeightK)
					{
						rtpPayload = RtpPayloadType.PCM16bitBigEndianStereo48kHz ;
					}
					else
					{
						String		strError = "Invalid PCM-law sample rate: " + SampleRate.ToString() ;

						Debugging.TRACE_EVENT(TraceEventType.Error, 
										 EventIdentifier.ERROR_EVENT, 
										 className + strMethodName + ": " + strError) ;

						throw new ArgumentOutOfRangeException(strError) ;
					}
					break ;

				default:
					Debugging.TRACE_EVENT(TraceEventType.Error, 
									 EventIdentifier.ERROR_EVENT, 
									 className + strMethodName + ": Unknown compression type: " + 
														EncodingFormat.ToString()) ;
					throw new NotSupportedException(EncodingFormat.ToString()) ;
			}


			// Both payload fields get the same value here.
			UnCompandedRtpPayload	= rtpPayload ;
			RtpPayload				= rtpPayload ;
		}


		/// <summary>
		/// Sets every format field from a payload type, then calls initializeRtpPayload to derive
		/// RtpPayload from those fields again. Each case sets an encoding and rate pair that
		/// initializeRtpPayload accepts, so this path does not throw from there. In each case the
		/// byte rate is rate × bytes per sample × channels and the block align is bytes per sample
		/// × channels.
		/// </summary>
		private void initializeEncoding(RtpPayloadType rtpPayload)
		{
			String		strMethodName = "::initializeEncoding" ;

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 
							 EventIdentifier.METHOD_ENTER, 
							 className + strMethodName) ;

			switch(rtpPayload)
			{
				case RtpPayloadType.a_law:
					EncodingFormat			= EncodingFormat.ALaw ;
					SampleRate				= SampleRatesSupportedType.eightK ;
					BytesPerSample			= 1 ;
					ChannelCount			= 1 ;
					AverageBytesPerSecond	= 8000 ;
					BlockAlign				= 1 ;

					break ;

				case RtpPayloadType.a_law8bitMono24kHz:
					EncodingFormat			= EncodingFormat.ALaw ;
					SampleRate				= SampleRatesSupportedType.twentyfourK ;
					BytesPerSample			= 1 ;
					ChannelCount			= 1 ;
					AverageBytesPerSecond	= 24000 ;
					BlockAlign				= 1 ;

					break ;

				// MPEG falls back to 16-bit mono PCM at eightK, so the RtpPayload derived
				// afterwards is PCM16bitBigEndianMono8kHz and not MPEG.
				case RtpPayloadType.MPEG:
					Debugging.TRACE_EVENT(TraceEventType.Warning, 
									 EventIdentifier.WARNING_EVENT, 
									 className + strMethodName + 
												": format not supported: " + 
												rtpPayload.ToString()) ;

					// We'll use the PCM defaults instead
					EncodingFormat			= EncodingFormat.Pcm ;
					SampleRate				= SampleRatesSupportedType.eightK ;
					BytesPerSample			= 2 ;
					ChannelCount			= 1 ;
					AverageBytesPerSecond	= 16000 ;
					BlockAlign				= 2 ;

					break ;

				case RtpPayloadType.PCM:
					EncodingFormat			= EncodingFormat.Pcm ;
					SampleRate				= SampleRatesSupportedType.fortyfourK ;
					BytesPerSample			= 2 ;
					ChannelCount			= 2 ;
					// 44100 samples × 2 bytes × 2 channels = 176400 bytes per second, with a
					// 4-byte block align.
					AverageBytesPerSecond	= 176400 ;
					BlockAlign				= 4 ;

					break ;

				case RtpPayloadType.PCM16bitBigEndianMono24kHz:
					EncodingFormat			= EncodingFormat.Pcm ;
					SampleRate				= SampleRatesSupportedType.twentyfourK ;
					BytesPerSample			= 2 ;
					ChannelCount			= 1 ;
					AverageBytesPerSecond	= 48000 ;
					BlockAlign				= 2 ;

					break ;

				case RtpPayloadType.PCM16bitBigEndianMono8kHz:
					EncodingFormat			= EncodingFormat.Pcm ;
					SampleRate				= SampleRatesSupportedType.eightK ;
					BytesPerSample			= 2 ;
					ChannelCount			= 1 ;
					AverageBytesPerSecond	= 16000 ;
					BlockAlign				= 2 ;

					break ;

				case RtpPayloadType.PCM16bitBigEndianStereo48kHz:
					EncodingFormat			= EncodingFormat.Pcm ;
					SampleRate				= SampleRatesSupportedType.fortyeightK ;
					BytesPerSample			= 2 ;
					ChannelCount			= 2 ;
					// 48000 samples × 2 bytes × 2 channels = 192000 bytes per second, with a
					// 4-byte block align.
					AverageBytesPerSecond	= 192000 ;
					BlockAlign				= 4 ;

					break ;

				case RtpPayloadType.unknown:
					Debugging.TRACE_EVENT(TraceEventType.Warning, 
									 EventIdentifier.WARNING_EVENT, 
									 className + strMethodName + 
												": format not supported: " + 
												rtpPayload.ToString()) ;

					// We'll use the PCM defaults instead
					EncodingFormat			= EncodingFormat.Pcm ;
					// Same fallback as MPEG: unknown becomes PCM16bitBigEndianMono8kHz once
					// initializeRtpPayload runs.
					SampleRate				= SampleRatesSupportedType.eightK ;
					BytesPerSample			= 2 ;
					ChannelCount			= 1 ;
					AverageBytesPerSecond	= 16000 ;
					BlockAlign				= 2 ;

					break ;

				case RtpPayloadType.μ_law:
					EncodingFormat			= EncodingFormat.ULaw ;
					SampleRate				= SampleRatesSupportedType.eightK ;
					BytesPerSample			= 1 ;
					ChannelCount			= 1 ;
					AverageBytesPerSecond	= 8000 ;
					BlockAlign				= 1 ;

					break ;

				case RtpPayloadType.μ_law8bitMono24kHz:
					EncodingFormat			= EncodingFormat.ULaw ;
					SampleRate				= SampleRatesSupportedType.twentyfourK ;
					BytesPerSample			= 1 ;
					ChannelCount			= 1 ;
					AverageBytesPerSecond	= 24000 ;
					BlockAlign				= 1 ;

					break ;

				default:
					Debugging.TRACE_EVENT(TraceEventType.Warning, 
									 EventIdentifier.WARNING_EVENT, 
									 className + strMethodName + 
												": format not supported: " + 
												rtpPayload.ToString()) ;

					// Any other payload value, including one produced by casting an out-of-range
					// byte, also falls back to 16-bit mono PCM at eightK.
					EncodingFormat			= EncodingFormat.Pcm ;
					SampleRate				= SampleRatesSupportedType.eightK ;
					BytesPerSample			= 2 ;
					ChannelCount			= 1 ;
					AverageBytesPerSecond	= 16000 ;
					BlockAlign				= 2 ;

					break ;
			}

			// Recomputing the payload from the fields makes RtpPayload agree with the format
			// actually selected, which differs from the argument for the fallback cases.
			initializeRtpPayload() ;
		}
	}
}
