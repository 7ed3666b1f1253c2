/*
 * Keeps a snapshot of an audio stream process that can be saved as XML. The constructor gives
 * every field a default value. UpdateProperties copies the current values from an
 * IAudioStreamProcess into the snapshot. Equals then checks field by field whether the snapshot
 * still matches that process. The nested properties and statistics objects are created once in
 * initializeProperties and are refreshed in place after that, so the constructor must run before
 * any update.
 */
using System;

using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.IO;
using NAudio.Telvotec.AudioIo;

namespace AudioStreamerLibrary.AudioIo {
    /// <summary>
    /// ComVisible(false) leaves this class out of any COM type export of the assembly.
    /// </summary>
    [ComVisible(false)]
    [XmlRootAttribute("AudioStreamProcessData")]
    public class AudioStreamProcessData {

        /// <summary>
        /// Each method puts className in front of its own location string in its trace event,
        /// giving for example "AudioStreamProcessData::UpdateProperties".
        /// </summary>
        public const string className = "AudioStreamProcessData";

        #region Constructors

        // Default constructor
        public AudioStreamProcessData() {
            string location = "::AudioStreamProcessData";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)CommonLibrary.Debugging.USER_TRACE_TYPES.DIAGNOSTIC_TRACING,
                className + location
            );

            // XmlSerializer needs this parameterless constructor and calls it before setting any
            // values it reads, so deserialized values overwrite these defaults.
            initializeProperties();

        } // AudioStreamProcessData

        #endregion // Constructors

        #region Public Methods

        //------------------------------------------------------------------------
        // Method: UpdateProperties
        // 
        // Copies the properties of the given audio stream process into this class
        //------------------------------------------------------------------------
        public void UpdateProperties( IAudioStreamProcess audioStreamProcess ) {
            string location = "::UpdateProperties";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)CommonLibrary.Debugging.USER_TRACE_TYPES.DIAGNOSTIC_TRACING,
                className + location
            );

            // A null audioStreamProcess throws when this first value is read, so no field of the
            // snapshot has changed yet.
            this.AudioFilePath = audioStreamProcess.AudioFilePath;
            this.AudioFileType = audioStreamProcess.AudioFileType;
            // The stream state comes from the process's AudioStreamProperties.State rather than
            // from a top-level property, and equals reads it from the same place.
            this.AudioStreamState = audioStreamProcess.AudioStreamProperties.State;
            this.ThreadState = audioStreamProcess.ThreadState;
            this.MP3 = audioStreamProcess.MP3;
            this.OutputStreamNetworkProtocol = audioStreamProcess.OutputStreamNetworkProtocol;
            this.Repeat = audioStreamProcess.Repeat;
            this.AggregateMaxSample = audioStreamProcess.AggregateMaxSample;

            // AudioStreamProperties and AudioStreamStatistics are updated in place and not
            // replaced. They must already exist, which the constructor ensures through
            // initializeProperties.
            AudioStreamProperties.UpdateProperties( audioStreamProcess.AudioStreamProperties );
            AudioStreamStatistics.UpdateProperties( audioStreamProcess.AudioStreamStatistics );

            // These five values are copied after the nested objects, so if either nested update
            // throws, they keep their earlier values.
            this.TextToSpeech = audioStreamProcess.TextToSpeech;
            this.Listen = audioStreamProcess.Listen;
            this.Record = audioStreamProcess.Record;
            this.RecordPath = audioStreamProcess.RecordPath;
            this.AudioCompanding = audioStreamProcess.AudioCompanding;
        } // UpdateProperties

        public override bool Equals( object obj ) {

            string location = "::Equals";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)CommonLibrary.Debugging.USER_TRACE_TYPES.DIAGNOSTIC_TRACING,
                className + location
            );

            if( obj == null)
                return false;

            // The comparison is against a live process, not another snapshot: if obj cannot be
            // cast to IAudioStreamProcess, the result is false.
            IAudioStreamProcess tmp = obj as IAudioStreamProcess;
            if( tmp == null)
                return false;

            return equals( this, tmp );

        } // Equals

        //------------------------------------------------------------------------
        //------------------------------------------------------------------------

        public virtual bool Equals( IAudioStreamProcess value ) {
            // This typed overload skips the trace and the cast but uses the same field comparison.
            // Because it is virtual, a subclass can replace it.
            if( value == null)
                return false;

            return equals( this, value );
        } // Equals

        //------------------------------------------------------------------------
        //------------------------------------------------------------------------

        public override int GetHashCode() {
            string location = "::GetHashCode";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)CommonLibrary.Debugging.USER_TRACE_TYPES.DIAGNOSTIC_TRACING,
                className + location
            );

            // Adds one to the object's default hash, so the result does not depend on any property
            // value.
            return base.GetHashCode() + 1;

        } // GetHashCode

        #endregion // Public Methods

        #region Private Methods

        //------------------------------------------------------------------------
        //------------------------------------------------------------------------

        void initializeProperties() {
            string location = "::initializeProperties";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)CommonLibrary.Debugging.USER_TRACE_TYPES.DIAGNOSTIC_TRACING,
                className + location
            );

            // Strings start as empty rather than null, so code that reads a fresh snapshot gets no
            // nulls.
            AudioFilePath = string.Empty;
            AudioFileType = RtpPayloadType.unknown;
            AudioStreamState = AudioStateType.Stopped;
            ThreadState = AudioStreamThreadStateType.S_STOP;
            MP3 = false;
            OutputStreamNetworkProtocol = NetworkProtocolType.unknown;

            Repeat = false;
            AggregateMaxSample = 0f;

            // These instances are the ones later filled by UpdateProperties. Their setters are
            // public so that XML serialization can write and restore them.
            AudioStreamProperties = new AudioStreamPropertiesType();
            AudioStreamStatistics = new AudioStreamStatisticsType();

            this.TextToSpeech = string.Empty;
            this.Listen = false;
            this.Record = false;
            this.RecordPath = string.Empty;
            this.AudioCompanding = CompandingType.none;

        } // initializeProperties

        //------------------------------------------------------------------------
        //------------------------------------------------------------------------

        bool equals( AudioStreamProcessData a, IAudioStreamProcess b ) {

            if( a == null && b == null)
                return true;

            if( a == null || b == null)
                return false;

            // The checks return false at the first difference. All the simple values are compared
            // before the two nested objects, whose own Equals run last.
            if( a.AudioCompanding != b.AudioCompanding )
                return false;

            if( a.AudioFilePath != b.AudioFilePath )
                return false;

            if( a.AudioFileType != b.AudioFileType )
                return false;

            if( a.AudioStreamState != b.AudioStreamProperties.State )
                return false;

            if( a.ThreadState != b.ThreadState )
                return false;

            if( a.Listen != b.Listen )
                return false;

            if( a.MP3 != b.MP3 )
                return false;

            if( a.OutputStreamNetworkProtocol != b.OutputStreamNetworkProtocol )
                return false;

            if( a.Record != b.Record )
                return false;

            if( a.RecordPath != b.RecordPath )
                return false;

            if( a.Repeat != b.Repeat )
                return false;

            if( a.TextToSpeech != b.TextToSpeech )
                return false;

            // The float is compared exactly, so any change at all counts as a difference: 0.5f
            // against 0.50001f returns false.
            if( a.AggregateMaxSample != b.AggregateMaxSample )
                return false;

            // a.AudioStreamStatistics must not be null. That holds after initializeProperties
            // unless a caller has set null through the public setter.
            if( !a.AudioStreamStatistics.Equals( b.AudioStreamStatistics ) )
                return false;

            if( !a.AudioStreamProperties.Equals( b.AudioStreamProperties ) )
                return false;

            return true;
        } // equals

        #endregion // Private Methods

        #region Public Properties

        /// <summary>
        /// Every property is a public read/write auto-property, so XmlSerializer writes and reads
        /// each one as an element named after it.
        /// </summary>
        public string AudioFilePath { get; set; }

        public NAudio.Telvotec.AudioIo.RtpPayloadType AudioFileType { get; set; }

        public AudioStateType AudioStreamState { get; set; }

        public AudioStreamThreadStateType ThreadState { get; set; }

        public bool MP3 { get; set; }

        public NetworkProtocolType OutputStreamNetworkProtocol { get; set; }

        public bool Repeat { get; set; }
 
        public float AggregateMaxSample { get; set; }

        /// <summary>
        /// Assigning a new object here replaces the instance that UpdateProperties fills in place,
        /// and later updates go to the new object.
        /// </summary>
        public AudioStreamPropertiesType AudioStreamProperties { get; set; }

        public AudioStreamStatisticsType AudioStreamStatistics { get; set; }


        public string TextToSpeech { get; set; }

        public bool Listen { get; set; }

        public bool Record { get; set; }

        public string RecordPath { get; set; }

        public CompandingType AudioCompanding { get; set; }

        #endregion // Public Properties
    } // AudioStreamProcessData
} // AudioStreamerLibrary.AudioIo
