using System;

namespace VideoStreamerLibrary.Protocol.Axis {
    /// <summary> Data object for passing information concerning media to video player.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible( false )]
    public class MediaFieldsType: IMediaFieldsType {
        #region Private Fields
        /// <summary>
        /// Used as the prefix of every trace message, together with the method name.
        /// </summary>
        private const string className = "MediaFieldsType";
        #endregion

        #region Public Constants
        /// <summary> Default value of <see cref="AudioOnlyRTPDelay"/> property -- Delay in ms between video and sound, normally is not set, use setDelay function.</summary>
	    public const int DefaultAudioOnlyRTPDelay = 150;
        /// <summary> Default value of <see cref="AutoStart"/> property.</summary>
        public const bool DefaultAutoStart = false;
        /// <summary> Default value of <see cref="CurrentPosition64"/> property.</summary>
        public const ulong DefaultCurrentPosition64 = 0;
        /// <summary> Default value of <see cref="Duration64"/> property -- Playing time of file in hundreds of nanoseconds.</summary>
        public const ulong DefaultDuration64 = 0;
        /// <summary> Default value of <see cref="FramesDrawn"/> property -- Number of video frames that has been played but not yet rendered (drawn), only available in VMR9 and EVR.</summary>
        public const int DefaultFramesDrawn = 0;
        /// <summary> Default value of <see cref="FramesPerSecond"/> property -- Frames per second in current video played.</summary>
        public const int DefaultFramesPerSecond = 0;
        /// <summary> Default value of <see cref="H264RTPDelay"/> property -- Delay in ms between H.264 video and metadata, normally is not set, use setDelay function.</summary>
        public const int DefaultH264RTPDelay = 0;
        /// <summary> Default value of <see cref="H264RTPDelayAudio"/> property -- Delay in ms between H.264 video and sound, normally is not set, use setDelay function.</summary>
        public const int DefaultH264RTPDelayAudio = 150;
        /// <summary> Default value of <see cref="H264VideoDecodingMode"/> property -- Specifies what H.264 video frames that should be decoded, is mainly useful for frame grabbing applications, see <b>VideoDecodingMode</b> enumeration for possible values.</summary>
        public const H264VideoDecodingModeType DefaultH264VideoDecodingMode = H264VideoDecodingModeType.decode_all_frames;
        /// <summary> Default value of <see cref="MediaFile"/> property -- local Media file to play.</summary>
        public const string DefaultMediaFile = "";
        /// <summary> Default value of <see cref="MediaPassword"/> property.</summary>
        public const string DefaultMediaPassword = "";
        /// <summary> Default value of <see cref="MediaType"/> property.</summary>
        public const MediaTypeStringType DefaultMediaType = MediaTypeStringType.mjpeg;
        /// <summary> Default value of <see cref="MediaURL"/> property.</summary>
        public const string DefaultMediaURL = "";
        /// <summary> Default value of <see cref="MediaUsername"/> property.</summary>
        public const string DefaultMediaUsername = "";
        /// <summary> Default value of <see cref="MPEG4RTPDelay"/> property -- Delay in ms between MPEG-4 video and metadata, normally is not set, use setDelay function.</summary>
        public const int DefaultMPEG4RTPDelay = 0;
        /// <summary> Default value of <see cref="MPEG4RTPDelayAudio"/> property -- Delay in ms between MPEG-4 video and sound, normally is not set, use setDelay function.</summary>
        public const int DefaultMPEG4RTPDelayAudio = 150;
        /// <summary> Default value of <see cref="MPEG2VideoDecodingMode"/> property -- Specifies what MPEG-2 video frames that should be decoded, is mainly useful for frame grabbing applications, see <b>VideoDecodingMode</b> enumeration for possible values.</summary>
        public const MPEG2VideoDecodingModeType DefaultMPEG2VideoDecodingMode = MPEG2VideoDecodingModeType.decode_all_frames;
        /// <summary> Default value of <see cref="MPEG4VideoDecodingMode"/> property -- Specifies what MPEG-4 video frames that should be decoded, is mainly useful for frame grabbing applications, see <b>VideoDecodingMode</b> enumeration for possible values.</summary>
        public const MPEG4VideoDecodingModeType DefaultMPEG4VideoDecodingMode = MPEG4VideoDecodingModeType.decode_all_frames;
        /// <summary> Default value of <see cref="PlaybackRate"/> property -- Video playback rate, normally decided by server.</summary>
        public const double DefaultPlaybackRate = 1;
        /// <summary> Default value of <see cref="StartPosition64"/> property.</summary>
        public const ulong DefaultStartPosition64 = 0;
        /// <summary> Default value of <see cref="StopPosition64"/> property.</summary>
        public const ulong DefaultStopPosition64 = 9223372036854775807;
        /// <summary> Default value of <see cref="SynchronizeUsingRTCP"/> property.</summary>
        public const bool DefaultSynchronizeUsingRTCP = true;

        /// <summary> Default value of <see cref="Mute"/> property -- If true audio played with video is muted.</summary>
        public const bool DefaultMute = false;
        /// <summary> Default value of <see cref="VideoRenderer"/> property -- Video rendering classes, only for Windows Vista and XP SP2, for Aero (glass) interface <b>Video_Mixing_Renderer_9</b> or <b>Enhanced_Video_Renderer</b> should be used for better performance.  Enable IsModePossible to check if mode is available.</summary>
        public const VideoRendererType DefaultVideoRenderer = VideoRendererType.Video_Mixing_Renderer_7;
        /// <summary> Default value of <see cref="VideoRenderer"/> property -- Video rendering classes, only for Windows Server 2008 and Windows 7.  Enable IsModePossible to check if mode is available.</summary>
        public const VideoRendererType DefaultVideoRendererForGreaterThanVista = VideoRendererType.Enhanced_Video_Renderer;
        /// <summary> Default value of <see cref="Volume"/> property.</summary>
        public const int DefaultVolume = 30;
        /// <summary> Min value of volume property.</summary>
        public const int MinVolume = -1;
        /// <summary> Max value of volume property.</summary>
        public const int MaxVolume = 100;
        #endregion

        #region Public Properties

        /// <summary> Delay in ms between video and sound, normally is not set, use setDelay function. Use DefaultAudioOnlyRTPDelay for default.</summary>
        public int AudioOnlyRTPDelay {
            get;
            set;
        }

        /// <summary> Whether to automatically start, set this to False if using SetMedia function to open file or stream.  Use DefaultAutoStart for default.</summary>
        public bool AutoStart {
            get;
            set;
        }

        /// <summary> Current position in video in hundreds of nanoseconds.  Use DefaultCurrentPosition64 for default.</summary>
        public ulong CurrentPosition64 {
            // Positions are counted in units of hundreds of nanoseconds, so a position two seconds
            // in is 20,000,000.
            get;
            set;
        }

        /// <summary> Number of video frames that has been played but not yet rendered (drawn).  Use DefaultFramesDrawn for default.</summary>
        public int FramesDrawn {
            get;
            // Only the constructors set this property, so outside code can read it but not change
            // it.
            private set;
        }

        /// <summary> Frames per second in current video played.  Use DefaultFramesPerSecond for default.</summary>
        public int FramesPerSecond {
            get;
            set;
        }

        /// <summary> Delay in ms between H.264 video and metadata, normally is not set, use setDelay function.  Use DefaultH264RTPDelay for default.</summary>
        public int H264RTPDelay {
            get;
            set;
        }

        /// <summary> Delay in ms between H264 video and sound, normally is not set, use setDelay function.  Use DefaultH264RTPDelayAudio for default.</summary>
        public int H264RTPDelayAudio {
            get;
            set;
        }

        /// <summary> Specifies what H.264 video frames that should be decoded, is mainly useful for frame grabbing applications, see <b>VideoDecodingMode</b> enumeration for possible values.  Use DefaultH264VideoDecodingMode for default.</summary>
        public H264VideoDecodingModeType H264VideoDecodingMode {
            get;
            set;
        }

        /// <summary> Local Media file to play.  Use DefaultMediaFile for default.</summary>
        /// <remarks>not supported in v2.</remarks>
        public string MediaFile {
            get;
            set;
        }

        /// <summary> Password for connection to media.  Use DefaultMediaPassword for default.</summary>
        public string MediaPassword {
            get;
            set;
        }

        /// <summary> Type of media to open, must match opened type.  Use DefaultMediaType for default.</summary>
        public MediaTypeStringType MediaType {
            get;
            set;
        }

        /// <summary> Network address to media url.  Use DefaultMediaURL for default.</summary>
        public string MediaURL {
            get;
            set;
        }

        /// <summary> Username for connection to media.  Use DefaultMediaUsername for default.</summary>
        public string MediaUsername {
            get;
            set;
        }

        /// <summary> Delay in ms between MPEG-4 video and metadata, normally is not set, use setDelay function.  Use DefaultMPEG4RTPDelay for default.</summary>
        public int MPEG4RTPDelay {
            get;
            set;
        }

        /// <summary> Delay in ms between MPEG-4 video and sound, normally is not set, use setDelay function.  Use DefaultMPEG4RTPDelayAudio for default.</summary>
        public int MPEG4RTPDelayAudio {
            get;
            set;
        }

        /// <summary> Specifies what MPEG-2 video frames that should be decoded, is mainly useful for frame grabbing applications, see <b>VideoDecodingMode</b> enumeration for possible values.  Use DefaultMPEG2VideoDecodingMode for default.</summary>
        public MPEG2VideoDecodingModeType MPEG2VideoDecodingMode {
            get;
            set;
        }

        /// <summary> Specifies what MPEG-4 video frames that should be decoded, is mainly useful for frame grabbing applications, see <b>VideoDecodingMode</b> enumeration for possible values.  Use DefaultMPEG4VideoDecodingMode for default.</summary>
        public MPEG4VideoDecodingModeType MPEG4VideoDecodingMode {
            get;
            set;
        }

        /// <summary> Video playback rate, normally decided by server.  Use DefaultPlaybackRate for default.</summary>
        /// <remarks>not fully supported in v2.</remarks>
        public double PlaybackRate {
            get;
            set;
        }

        /// <summary> Start position in video in hundreds of nanoseconds.  Use DefaultStartPosition64 for default.</summary>
        /// <remarks>not supported in v2.</remarks>
        public ulong StartPosition64 {
            get;
            set;
        }

        /// <summary> Stop position in video in hundreds of nanoseconds.  Use DefaultStopPosition64 for default.</summary>
        /// <remarks>not supported in v2.</remarks>
        public ulong StopPosition64 {
            get;
            set;
        }

        /// <summary> Synchronize video and audio using RTCP.  Use DefaultSynchronizeUsingRTCP for default.</summary>
        public bool SynchronizeUsingRTCP {
            get;
            set;
        }

        /// <summary> If true audio played with video is muted.  Use DefaultMute for default.</summary>
        public bool Mute {
            get;
            set;
        }

        /// <summary> Audio volume. Values between -1 and 100.  Use DefaultVolume for default.</summary>
        public int Volume {
            get;
            set;
        }

        /// <summary> Playing time of file in hundreds of nanoseconds.  Use DefaultDuration64 for default.</summary>
        public ulong Duration64 {
            get;
            // Only the constructors set this property; durations are counted in units of hundreds
            // of nanoseconds, so one second is 10,000,000.
            private set;
        }

        /// <summary> Video rendering classes.  Use DefaultVideoRenderer for default.</summary>
        public VideoRendererType VideoRenderer {
            get;
            set;
        }

        #endregion

        #region Constructors
        /// <summary> Creates new instance with default values for parameters.</summary>
        public MediaFieldsType () {
            // The method name is only used to label the verbose trace event written below.
            String _METHOD_ = "::MediaFieldsType";
            
            // A verbose trace event is written every time an instance is created, and the same is
            // done in every method below.
            CommonLibrary.Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose , CommonLibrary.Debugging.EventId.Values , className + _METHOD_ );

            // Every property is given its Default constant here, so a new instance compares equal
            // to the instance GetDifferences builds when it is given null.
            this.AudioOnlyRTPDelay = DefaultAudioOnlyRTPDelay;
            this.AutoStart = DefaultAutoStart;
            this.CurrentPosition64 = DefaultCurrentPosition64;
            this.FramesDrawn = DefaultFramesDrawn;
            this.FramesPerSecond = DefaultFramesPerSecond;
            this.H264RTPDelay = DefaultH264RTPDelay;
            this.H264RTPDelayAudio = DefaultH264RTPDelayAudio;
            this.H264VideoDecodingMode = DefaultH264VideoDecodingMode;
            this.MediaFile = DefaultMediaFile;
            this.MediaPassword = DefaultMediaPassword;
            this.MediaType = DefaultMediaType;
            this.MediaURL = DefaultMediaURL;
            this.MediaUsername = DefaultMediaUsername;
            this.MPEG4RTPDelay = DefaultMPEG4RTPDelay;
            this.MPEG4RTPDelayAudio = DefaultMPEG4RTPDelayAudio;
            this.MPEG2VideoDecodingMode = DefaultMPEG2VideoDecodingMode;
            this.MPEG4VideoDecodingMode = DefaultMPEG4VideoDecodingMode;
            this.PlaybackRate = DefaultPlaybackRate;
            this.StartPosition64 = DefaultStartPosition64;
            // The default stop position is the largest value of a signed 64-bit integer, even
            // though the property is unsigned, so it stays below ulong.MaxValue.
            this.StopPosition64 = DefaultStopPosition64;
            this.SynchronizeUsingRTCP = DefaultSynchronizeUsingRTCP;
            this.Mute = DefaultMute;
            // Volume is never checked against MinVolume and MaxVolume in this class, so a caller
            // can store a value outside the range from -1 to 100.
            this.Volume = DefaultVolume;
            // Duration64 and FramesDrawn can only be set inside this class, so the defaults given
            // here hold until an instance is built as a copy.
            this.Duration64 = DefaultDuration64;
            // The constructor always sets DefaultVideoRenderer;
            // DefaultVideoRendererForGreaterThanVista is never applied here, so any choice between
            // the two has to be made by the caller.
            this.VideoRenderer = DefaultVideoRenderer;
        }

        /// <summary> Creates new instance with specified values for parameters.</summary>
        /// <param name="axis"> Parameters to copy to new instance.</param>
        public MediaFieldsType ( IMediaFieldsType axis ) {
            String _METHOD_ = "::MediaFieldsType(IMediaFieldsType)";
            
            CommonLibrary.Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose , CommonLibrary.Debugging.EventId.Values , className + _METHOD_ );

            this.AudioOnlyRTPDelay = axis.AudioOnlyRTPDelay;
            this.AutoStart = axis.AutoStart;
            this.CurrentPosition64 = axis.CurrentPosition64;
            // FramesDrawn and Duration64 have private setters, so copying them through this
            // constructor is the only shown way for another instance's values to reach them.
            this.FramesDrawn = axis.FramesDrawn;
            this.FramesPerSecond = axis.FramesPerSecond;
            this.H264RTPDelay = axis.H264RTPDelay;
            this.H264RTPDelayAudio = axis.H264RTPDelayAudio;
            this.H264VideoDecodingMode = axis.H264VideoDecodingMode;
            // Strings are immutable, so sharing the references with the source leaves the two
            // instances independent; the remaining properties are value types and are copied.
            this.MediaFile = axis.MediaFile;
            this.MediaPassword = axis.MediaPassword;
            this.MediaType = axis.MediaType;
            this.MediaURL = axis.MediaURL;
            this.MediaUsername = axis.MediaUsername;
            this.MPEG4RTPDelay = axis.MPEG4RTPDelay;
            this.MPEG4RTPDelayAudio = axis.MPEG4RTPDelayAudio;
            this.MPEG2VideoDecodingMode = axis.MPEG2VideoDecodingMode;
            this.MPEG4VideoDecodingMode = axis.MPEG4VideoDecodingMode;
            this.PlaybackRate = axis.PlaybackRate;
            this.StartPosition64 = axis.StartPosition64;
            this.StopPosition64 = axis.StopPosition64;
            this.SynchronizeUsingRTCP = axis.SynchronizeUsingRTCP;
            this.Mute = axis.Mute;
            this.Volume = axis.Volume;
            // The copy takes every property the defaults constructor sets, and in the same order,
            // so a setting added to one constructor has to be added to the other as well as to
            // equals and GetDifferences.
            this.Duration64 = axis.Duration64;
            this.VideoRenderer = axis.VideoRenderer;
        }
        #endregion

        #region Public Methods

        /// <summary> Determines if two instances are the same.</summary>
        /// <param name="obj"> Object for comparison.</param>
        public override bool Equals ( object obj ) {
            String _METHOD_ = "::Equals";
            
            CommonLibrary.Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose , CommonLibrary.Debugging.EventId.Values , className + _METHOD_ );

            if ( obj == null ) {
                return false;
            }

            // The as cast yields null for any object that is not a MediaFieldsType or a class
            // derived from it, so comparing against another IMediaFieldsType implementation always
            // gives false, even when every setting matches.
            MediaFieldsType tester = ( obj as MediaFieldsType );

            if ( tester == null ) {
                return false;
            }

            return equals( this , tester );
        }

        /// <summary>
        /// This typed overload avoids the cast; a null argument gives false, the same as the object
        /// overload.
        /// </summary>
        public virtual bool Equals ( MediaFieldsType value ) {
            String _METHOD_ = "::Equals";
            
            CommonLibrary.Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose , CommonLibrary.Debugging.EventId.Values , className + _METHOD_ );

            if ( value == null ) {
                return false;
            }

            return equals( this , value );
        }

        /// <summary> A hash function for the object for use in hashing algorithms and data structures like a hash table.</summary>
        public override int GetHashCode () {
            String _METHOD_ = "::GetHashCode";
            
            CommonLibrary.Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose , CommonLibrary.Debugging.EventId.Values , className + _METHOD_ );

            // The hash is built from the same settings that equals compares, so two instances that
            // Equals reports as equal return the same hash code.
            unchecked {
                int hash = 17;
                hash = hash * 31 + this.AudioOnlyRTPDelay;
                hash = hash * 31 + this.AutoStart.GetHashCode();
                hash = hash * 31 + this.CurrentPosition64.GetHashCode();
                hash = hash * 31 + this.FramesDrawn;
                hash = hash * 31 + this.FramesPerSecond;
                hash = hash * 31 + this.H264RTPDelay;
                hash = hash * 31 + this.H264RTPDelayAudio;
                hash = hash * 31 + this.H264VideoDecodingMode.GetHashCode();
                hash = hash * 31 + ( this.MediaFile == null ? 0 : this.MediaFile.GetHashCode() );
                hash = hash * 31 + ( this.MediaPassword == null ? 0 : this.MediaPassword.GetHashCode() );
                hash = hash * 31 + this.MediaType.GetHashCode();
                hash = hash * 31 + ( this.MediaURL == null ? 0 : this.MediaURL.GetHashCode() );
                hash = hash * 31 + ( this.MediaUsername == null ? 0 : this.MediaUsername.GetHashCode() );
                hash = hash * 31 + this.MPEG4RTPDelay;
                hash = hash * 31 + this.MPEG4RTPDelayAudio;
                hash = hash * 31 + this.MPEG2VideoDecodingMode.GetHashCode();
                hash = hash * 31 + this.MPEG4VideoDecodingMode.GetHashCode();
                hash = hash * 31 + ( this.PlaybackRate == 0 ? 0 : this.PlaybackRate.GetHashCode() );
                hash = hash * 31 + this.StartPosition64.GetHashCode();
                hash = hash * 31 + this.StopPosition64.GetHashCode();
                hash = hash * 31 + this.SynchronizeUsingRTCP.GetHashCode();
                hash = hash * 31 + this.Mute.GetHashCode();
                hash = hash * 31 + this.Volume;
                hash = hash * 31 + this.Duration64.GetHashCode();
                hash = hash * 31 + this.VideoRenderer.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Returns a table keyed by property name whose values are this instance's settings
        /// wherever they differ from those of data; the values of data are never recorded. An empty
        /// table means every compared setting matches.
        /// </summary>
        public System.Collections.Hashtable GetDifferences ( MediaFieldsType data ) {
            String _METHOD_ = "::GetDifferences";
            
            CommonLibrary.Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose , CommonLibrary.Debugging.EventId.Values , className + _METHOD_ );

            // Each property is added at most once, so Hashtable.Add never meets a duplicate key
            // here; a new property added twice under the same name would throw ArgumentException.
            System.Collections.Hashtable different = new System.Collections.Hashtable();

            // A null argument is compared against a freshly built default instance, so the result
            // lists every setting that differs from its default value rather than failing.
            if ( data == null ) {
                data = new MediaFieldsType();
            }

            if ( this.AudioOnlyRTPDelay != data.AudioOnlyRTPDelay ) {
                different.Add( "AudioOnlyRTPDelay" , this.AudioOnlyRTPDelay );
            }
            if ( this.AutoStart != data.AutoStart ) {
                different.Add( "AutoStart" , this.AutoStart );
            }
            if ( this.CurrentPosition64 != data.CurrentPosition64 ) {
                different.Add( "CurrentPosition64" , this.CurrentPosition64 );
            }
            if ( this.FramesDrawn != data.FramesDrawn ) {
                different.Add( "FramesDrawn" , this.FramesDrawn );
            }
            if ( this.FramesPerSecond != data.FramesPerSecond ) {
                different.Add( "FramesPerSecond" , this.FramesPerSecond );
            }
            if ( this.H264RTPDelay != data.H264RTPDelay ) {
                different.Add( "H264RTPDelay" , this.H264RTPDelay );
            }
            if ( this.H264RTPDelayAudio != data.H264RTPDelayAudio ) {
                different.Add( "H264RTPDelayAudio" , this.H264RTPDelayAudio );
            }
            if ( this.H264VideoDecodingMode != data.H264VideoDecodingMode ) {
                different.Add( "H264VideoDecodingMode" , this.H264VideoDecodingMode );
            }
            // String settings are compared with the string equality operator, which compares
            // contents, so two separately built but identical strings count as unchanged. A null
            // and an empty string count as different.
            if ( this.MediaFile != data.MediaFile ) {
                different.Add( "MediaFile" , this.MediaFile );
            }
            if ( this.MediaPassword != data.MediaPassword ) {
                different.Add( "MediaPassword" , this.MediaPassword );
            }
            if ( this.MediaType != data.MediaType ) {
                different.Add( "MediaType" , this.MediaType );
            }
            if ( this.MediaURL != data.MediaURL ) {
                different.Add( "MediaURL" , this.MediaURL );
            }
            if ( this.MediaUsername != data.MediaUsername ) {
                different.Add( "MediaUsername" , this.MediaUsername );
            }
            if ( this.MPEG4RTPDelay != data.MPEG4RTPDelay ) {
                different.Add( "MPEG4RTPDelay" , this.MPEG4RTPDelay );
            }
            if ( this.MPEG4RTPDelayAudio != data.MPEG4RTPDelayAudio ) {
                different.Add( "MPEG4RTPDelayAudio" , this.MPEG4RTPDelayAudio );
            }
            if ( this.MPEG2VideoDecodingMode != data.MPEG2VideoDecodingMode ) {
                different.Add( "MPEG2VideoDecodingMode" , this.MPEG2VideoDecodingMode );
            }
            if ( this.MPEG4VideoDecodingMode != data.MPEG4VideoDecodingMode ) {
                different.Add( "MPEG4VideoDecodingMode" , this.MPEG4VideoDecodingMode );
            }
            // PlaybackRate is a double compared exactly, so a rate computed by arithmetic may show
            // up as changed even when it prints the same as the other one.
            if ( this.PlaybackRate != data.PlaybackRate ) {
                different.Add( "PlaybackRate" , this.PlaybackRate );
            }
            if ( this.StartPosition64 != data.StartPosition64 ) {
                different.Add( "StartPosition64" , this.StartPosition64 );
            }
            if ( this.StopPosition64 != data.StopPosition64 ) {
                different.Add( "StopPosition64" , this.StopPosition64 );
            }
            if ( this.SynchronizeUsingRTCP != data.SynchronizeUsingRTCP ) {
                different.Add( "SynchronizeUsingRTCP" , this.SynchronizeUsingRTCP );
            }
            if ( this.Mute != data.Mute ) {
                different.Add( "Mute" , this.Mute );
            }
            if ( this.Volume != data.Volume ) {
                different.Add( "Volume" , this.Volume );
            }
            if ( this.Duration64 != data.Duration64 ) {
                different.Add( "Duration64" , this.Duration64 );
            }
            if ( this.VideoRenderer != data.VideoRenderer ) {
                different.Add( "VideoRenderer" , this.VideoRenderer );
            }

            return different;

        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Compares the same properties that GetDifferences reports, so equals returns true exactly
        /// when GetDifferences between the two instances would return an empty table.
        /// </summary>
        private bool equals ( MediaFieldsType a , MediaFieldsType b ) {
            String _METHOD_ = "::equals";
            
            CommonLibrary.Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose , CommonLibrary.Debugging.EventId.Values , className + _METHOD_ );

            // Both nulls count as equal and a single null as unequal; the public Equals methods
            // already reject a null argument, so these checks only matter for other callers.
            if ( ( a == null ) && ( b == null ) ) {
                return true;
            }

            if ( ( a == null ) || ( b == null ) ) {
                return false;
            }

            // The comparison stops at the first property that differs, so the order of these
            // checks only affects speed, not the result.
            if ( a.AudioOnlyRTPDelay != b.AudioOnlyRTPDelay ) {
                return false;
            }
            if ( a.AutoStart != b.AutoStart ) {
                return false;
            }
            if ( a.CurrentPosition64 != b.CurrentPosition64 ) {
                return false;
            }
            if ( a.FramesDrawn != b.FramesDrawn ) {
                return false;
            }
            if ( a.FramesPerSecond != b.FramesPerSecond ) {
                return false;
            }
            if ( a.H264RTPDelay != b.H264RTPDelay ) {
                return false;
            }
            if ( a.H264RTPDelayAudio != b.H264RTPDelayAudio ) {
                return false;
            }
            if ( a.H264VideoDecodingMode != b.H264VideoDecodingMode ) {
                return false;
            }
            if ( a.MediaFile != b.MediaFile ) {
                return false;
            }
            if ( a.MediaPassword != b.MediaPassword ) {
                return false;
            }
            if ( a.MediaType != b.MediaType ) {
                return false;
            }
            if ( a.MediaURL != b.MediaURL ) {
                return false;
            }
            if ( a.MediaUsername != b.MediaUsername ) {
                return false;
            }
            if ( a.MPEG4RTPDelay != b.MPEG4RTPDelay ) {
                return false;
            }
            if ( a.MPEG4RTPDelayAudio != b.MPEG4RTPDelayAudio ) {
                return false;
            }
            if ( a.MPEG2VideoDecodingMode != b.MPEG2VideoDecodingMode ) {
                return false;
            }
            if ( a.MPEG4VideoDecodingMode != b.MPEG4VideoDecodingMode ) {
                return false;
            }
            // PlaybackRate is compared exactly, the same as in GetDifferences, so both methods
            // agree on when two rates differ.
            if ( a.PlaybackRate != b.PlaybackRate ) {
                return false;
            }
            if ( a.StartPosition64 != b.StartPosition64 ) {
                return false;
            }
            if ( a.StopPosition64 != b.StopPosition64 ) {
                return false;
            }
            if ( a.SynchronizeUsingRTCP != b.SynchronizeUsingRTCP ) {
                return false;
            }
            if ( a.Mute != b.Mute ) {
                return false;
            }
            if ( a.Volume != b.Volume ) {
                return false;
            }
            if ( a.Duration64 != b.Duration64 ) {
                return false;
            }
            if ( a.VideoRenderer != b.VideoRenderer ) {
                return false;
            }

            return true;
        }
        #endregion
    }
}
