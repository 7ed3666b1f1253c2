/*
 * Detects DTMF key presses in FFT frames supplied by the base class and forwards raw input buffers
 * from a shared audio input device manager. The manager is created lazily the first time a
 * property reads it, and that access also subscribes this detector to the manager's
 * PropertyChanged. Start attaches this detector's data and recording-stopped handlers to the
 * manager, and Stop detaches them; a recording-stopped event calls Stop. For each FFT frame,
 * OnFftCalculated turns the row and column bins of every key into decibel levels and picks the
 * strongest key above the Amplitude threshold. Frame counts times the frame duration are compared
 * with OffTime and OnTime, so a key is accepted only after enough silence and enough consecutive
 * key frames. Each accepted key is appended to DtmfKeyDetected.
 */
namespace NAudio.Telvotec.Dsp {

  using System;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Drawing;
  using System.Collections.Generic;
  using NAudio.Telvotec.AudioIo;
  using NAudio.Wave;
  using CommonLibrary;

  [System.Runtime.InteropServices.ComVisible ( false )]
  public class DtmfDetector : DtmfBase {

    #region CLASS DATA MEMBERS

    const string                                        className = "DtmfDetector";

    /// <summary>
    /// Minimum level, on the decibel scale computed in OnFftCalculated, that a key's row and column
    /// levels must both exceed; the constructor assigns it to Amplitude.
    /// </summary>
    const int                                           DEFAULT_DTMF_KEY_DETECT_THRESHOLD = -35;

    /// <summary>
    /// One entry per DtmfKeys name, indexed like DtmfFftIndexes; X holds the rounded row level and
    /// Y the column level of the latest frame. DtmfFftIndexes must not have more entries than this
    /// list, or the indexing in OnFftCalculated throws.
    /// </summary>
    private List<Point>                                 dtmfMagnitudes;

    private string                                      keyDetected;
    /// <summary>
    /// Set once enough keyless frames have passed; keys are only accepted while it is set, and an
    /// acceptance clears it, so each tone must follow a silence.
    /// </summary>
    private bool                                        offTimeDetected;
    /// <summary>
    /// Consecutive keyless frames; reset only when a key frame arrives while offTimeDetected is
    /// set.
    /// </summary>
    private int                                         offCount;
    /// <summary>
    /// Consecutive key frames counted while offTimeDetected is set; any keyless frame resets it.
    /// </summary>
    private int                                         onCount;

    /// <summary>
    /// Shared manager instance; null until first property access and again after Dispose.
    /// </summary>
    private AudioInputDeviceManager                     audioInputDeviceManager;
    /// <summary>
    /// Created once in the constructor so the same delegate instances are added in Start and
    /// removed in Stop.
    /// </summary>
    EventHandler<WaveInEventArgs>                       eventHandlerAudioInputDeviceManagerDataAvailable;
    EventHandler<StoppedEventArgs>                      eventHandlerAudioInputDeviceManagerRecordingStopped;

    /// <summary>
    /// Grows by each accepted key name followed by ", ".
    /// </summary>
    private string                                      dtmfKeyDetected;

    #endregion

    #region EVENTS

    /// <summary>
    /// Raised with the shared manager's buffers while this detector is started; the args instance
    /// is passed on unchanged.
    /// </summary>
    public event EventHandler<WaveInEventArgs>          WaveInDataAvailable;

    #endregion

    #region PROPERTIES

    /// <summary>
    /// IAudioDeviceManager Property.
    /// </summary>
    protected override IAudioDeviceManager               AudioDeviceManager {
      // Base-class code reaches the manager through this override, so its first access also binds
      // PropertyChanged.
      get {
        if ( audioInputDeviceManager == null ) {
          initializeAudioInputDeviceManager ();
        }
        return audioInputDeviceManager;
      }
    }

    /// <summary>
    /// AudioInputDeviceManager Property.
    /// </summary>
    protected AudioInputDeviceManager                   AudioInputDeviceManager {
      get {
        if ( audioInputDeviceManager == null ) {
          initializeAudioInputDeviceManager ();
        }
        return audioInputDeviceManager;
      }
    }

    /// <summary>
    /// AudioInputProperties Property.
    /// </summary>
    protected AudioInputProperties                      AudioInputAcquired {
      get {
        if ( AudioDeviceManager == null ) {
          return null;
        }
        // The as cast yields null when the acquired device is not an AudioInputProperties.
        return AudioDeviceManager.AudioDeviceAcquired as AudioInputProperties;
      }
    }

    /// <summary>
    /// DtmfKeyDetected Property.
    /// </summary>
    public string                                       DtmfKeyDetected {
      get {
        return dtmfKeyDetected;
      }
      set {
        // Assigning an equal value raises no notification; because keys are appended, each
        // acceptance changes the text and raises one.
        if ( dtmfKeyDetected != value ) {
          dtmfKeyDetected = value;
          OnPropertyChanged ( "DtmfKeyDetected" );
        }
      }
    }

    #endregion

    #region CONSTRUCTORS

    public DtmfDetector () {
      string methodName = "::DtmfDetector";
      Debugging.TRACE_EVENT ( TraceEventType.Verbose, 16, className + methodName );
      // Initialization.
      dtmfMagnitudes = new List<Point> ();
      // Slots are sized by the DtmfKeys names, matching the order used when m_index is cast to
      // DtmfKeys.
      string[] names = Enum.GetNames ( typeof ( DtmfKeys ) );
      foreach ( string name in names ) {
        dtmfMagnitudes.Add ( new Point ( 0, 0 ) );
      }
      keyDetected = string.Empty;
      offTimeDetected = false;
      offCount = 0;
      onCount = 0;
      dtmfKeyDetected = string.Empty;
      Amplitude = DEFAULT_DTMF_KEY_DETECT_THRESHOLD;          // Reset amplitude on invocation.
      eventHandlerAudioInputDeviceManagerDataAvailable = new EventHandler<WaveInEventArgs> ( audioInputDeviceManager_DataAvailable );
      eventHandlerAudioInputDeviceManagerRecordingStopped = new EventHandler<StoppedEventArgs> ( audioInputDeviceManager_RecordingStopped );
      SampleRate = SampleRatesSupportedType.eightK;                 // Reset samplerate on invocation.
      // Reads AudioInputDeviceManager, so the shared manager is bound during construction.
      UpdateWaveFormat ();
    }

    #endregion

    #region AUDIODEVICEMANAGER EVENTS

    // AudioInputDeviceManager is referencing the same event arg instance to all registered delegates.
    // Adding boxing statements [ new WaveInEventArgs ( e.Buffer, e.BytesRecorded ) ] or 
    // [ new StoppedEventArgs ( e.Exception ) ] to create a new instance of these event arg instances
    // for each of our delegates will guarantee thread safety here.
    private void               audioInputDeviceManager_DataAvailable ( object sender, WaveInEventArgs e ) {
      string methodName = "::audioInputDeviceManager_DataAvailable";
      Debugging.TRACE_EVENT ( TraceEventType.Verbose, 16, className + methodName );
      if ( WaveInDataAvailable != null ) {
        WaveInDataAvailable ( this, e );
      }
    }

    private void                audioInputDeviceManager_RecordingStopped ( object sender, StoppedEventArgs e ) {
      string methodName = "::audioInputDeviceManager_RecordingStopped";
      Debugging.TRACE_EVENT ( TraceEventType.Verbose, 16, className + methodName );
      // A stop from the device detaches this detector through the same path as StopRecording.
      Stop ();
    }

    #endregion

    #region PUBLIC METHODS

    public override void                             Dispose () {
      string methodName = "::Dispose";
      Debugging.TRACE_EVENT ( TraceEventType.Verbose, 16, className + methodName );
      base.Dispose ();
      // AudioInputDeviceManager is a shared instance: only this detector's subscription is removed.
      if ( audioInputDeviceManager != null ) {
        audioInputDeviceManager.PropertyChanged -= EventHandlerAudioDeviceManagerPropertyChanged;
        // Clearing the field means a later property access binds to the shared instance again.
        audioInputDeviceManager = null;
      }
    }

    // Pre: SamplesPerSecond = ( 8000 || 16000 || 32000 || 48000 )
    //      Channels = ( 1 || 2 )
    //      BitsPerSample = ( 8 || 16 || 24 )
    public void                                      StartRecording () {
      string methodName = "::StartRecording";
      Debugging.TRACE_EVENT ( TraceEventType.Verbose, 16, className + methodName );
      if ( AudioInputDeviceManager == null ) {
        return;     // No default device selected.
      }
      Start ();
    }

    public void                                      StopRecording () {
      string methodName = "::StopRecording";
      Debugging.TRACE_EVENT ( TraceEventType.Verbose, 16, className + methodName );
      Stop ();
    }

    #endregion

    #region IAUDIODEVICEMANAGED DELEGATES [ AudioFileTaskRunner | MinimalAudioRecorder ]

    protected override void                          Start () {
      string methodName = "::Start";
      Debugging.TRACE_EVENT ( TraceEventType.Verbose, 16, className + methodName );
      // A second Start while active returns before subscribing, so the handlers are not added
      // twice.
      if ( IsActive ) {
        return;         // Softly cling to the previous actively recording audio stream.
      }
      base.Start ();

      if ( audioInputDeviceManager != null ) {
        AudioInputDeviceManager.DataAvailable += eventHandlerAudioInputDeviceManagerDataAvailable;
        AudioInputDeviceManager.RecordingStopped += eventHandlerAudioInputDeviceManagerRecordingStopped;
      }
    }

    protected override void                          Stop () {
      string methodName = "::Stop";
      Debugging.TRACE_EVENT ( TraceEventType.Verbose, 16, className + methodName );
      // Returning when inactive keeps the handler removal from running twice.
      if ( !IsActive ) {
        return;         // Duplicate.
      }

      // Remove internal event handler subscriptions: AudioInputDeviceManager is a shared instance.
      if ( audioInputDeviceManager != null ) {
        AudioInputDeviceManager.DataAvailable -= eventHandlerAudioInputDeviceManagerDataAvailable;
        AudioInputDeviceManager.RecordingStopped -= eventHandlerAudioInputDeviceManagerRecordingStopped;
      }

      base.Stop ();
    }

    #endregion

    #region UPDATE WAVEFORMAT

    protected override void                          UpdateWaveFormat () {
      string methodName = "::UpdateWaveFormat";
      Debugging.TRACE_EVENT ( TraceEventType.Verbose, 16, className + methodName );
      // Only ensures the manager exists; no format is changed here.
      if ( AudioInputDeviceManager == null ) {
        return;         // No device was selected.
      }
    }

    #endregion

    #region PROPERTY CHANGE SINKS

    protected override void                          AudioDeviceManager_PropertyChanged ( object sender, PropertyChangedEventArgs e ) {
      string methodName = "::AudioDeviceManager_PropertyChanged";
      Debugging.TRACE_EVENT ( TraceEventType.Verbose, 16, className + methodName );
      // Base handling runs first; none of the cases below takes further action.
      base.AudioDeviceManager_PropertyChanged ( sender, e );
      if ( e == null ) {
        return;
      }
      switch ( e.PropertyName ) {
        case "BufferMilliseconds":
          break;
        case "Channels":
          break;
        case "SampleRate":
          break;
        case "FftLength":
          break;
        default:
          break;
      }
    }

    #endregion

    #region CREATE SERVICE EVENTS dispatcher

    protected override void                          OnFftCalculated(FftEventArgs e) {
      string methodName = "::OnFftCalculated";
      Debugging.TRACE_EVENT ( TraceEventType.Verbose, 16, className + methodName );
      int kWindowLength = 8; // Magic number per FftEventArgs description in FftCalculated.

      // Search normal DTMF frequency ranges.
      string key = string.Empty;
      // Each DtmfFftIndexes entry holds the FFT bin of a key's row tone in X and of its column
      // tone in Y.
      for ( int j = 0; j < DtmfFftIndexes.Count; j ++ ) {
        // Row.
        Point p = DtmfFftIndexes [ j ];
        // Bins p.X - 1 and p.X are both read, so every row index in DtmfFftIndexes must be at
        // least 1. The larger magnitude of the two is kept.
        double d = magnitude ( e.Result [ p.X - 1 ] );
        for ( int i = 0; i < 2; i ++ ) {
          d = Math.Max ( d, magnitude ( e.Result [ p.X - i ] ) );
        }
        d = Math.Abs ( d );
        // int.MinValue marks silence: it survives rounding and can never exceed Amplitude.
        double m = int.MinValue;
        if ( d != 0.0 ) {
          // Converts to decibels with the window factor of 8. For example, d = 0.001 gives 10 *
          // log10(0.008), about -21 dB, which passes the default -35 threshold. A zero bin
          // (silence) stays at the lowest level rather than taking the log of zero.
          m = 10.0 * Math.Log10 ( kWindowLength * d );
        }
        Point pm = dtmfMagnitudes [ j ];
        // Point is a struct, so it is copied, changed and written back into the list.
        pm.X = ( int ) Math.Round ( m );
        dtmfMagnitudes [ j ] = pm;
        // Col.
        d = magnitude ( e.Result [ p.Y - 1 ] );
        for ( int i = 0; i < 2; i ++ ) {
          d = Math.Max ( d, magnitude ( e.Result [ p.Y - i ] ) );
        }
        d = Math.Abs ( d );
        m = int.MinValue;
        if ( d != 0.0 ) {
          m = 10.0 * Math.Log10 ( kWindowLength * d );
        }
        pm = dtmfMagnitudes [ j ];
        pm.Y = ( int ) Math.Round ( m );
        dtmfMagnitudes [ j ] = pm;
      }

      // Find maximums.
      int amplitude = Amplitude;
      int m_index = -1;
      // A key wins only if both levels exceed the threshold and are at least the current maximum
      // on both axes; ties go to the later index. With threshold -35, levels (-20, -22) then (-18,
      // -25): the second has a lower column, so index 0 stays chosen.
      Point max = new Point ( amplitude, amplitude );
      for ( int j = 0; j < DtmfFftIndexes.Count; j ++ ) {
        Point val = dtmfMagnitudes [ j ];
        if ( val.X > amplitude && val.Y > amplitude ) {
          if ( val.X >= max.X && val.Y >= max.Y ) {
            max.X = val.X;
            max.Y = val.Y;
            m_index = j;
          }
        }
      }
      // Duration of one frame, using the integer value of SampleRate as samples per second; with a
      // value of 8000 and 256 results, f is 32 ms.
      double f = ( 1000.0 * e.Result.Length ) / ( int ) SampleRate;   // Milliseconds.

      // No key in this frame, so it counts toward silence and breaks any run of key frames.
      if ( m_index < 0 ) {
        keyDetected = string.Empty;
        onCount = 0;
        offCount ++;
        // Reset for next tone sequence.
        if ( OffTime < f * offCount ) {
          offTimeDetected = true;
          Debugging.TRACE_EVENT ( TraceEventType.Information, 8, "offTimeDetected == true" );
        }
        // Every path ends by calling the base handler, so base processing runs for each frame.
        base.OnFftCalculated ( e );
        return;
      }
      // Found key.
      if ( offTimeDetected ) {
        offCount = 0;
        DtmfKeys k = ( DtmfKeys ) m_index;
        string sk = k.ToString ();
        if ( string.IsNullOrEmpty ( keyDetected ) || sk == keyDetected  ) {
          // Eliminate duplicates to make a strong detection.
          onCount ++;
          // Accepted once onCount frames span more than OnTime; clearing offTimeDetected blocks
          // further acceptances until silence returns, so a held key is reported once.
          if ( OnTime < f * onCount ) {
            offTimeDetected = false;
            Debugging.TRACE_EVENT ( TraceEventType.Information, 8, "DTMF detected: " + sk );
            // Appends through the property so PropertyChanged is raised.
            DtmfKeyDetected += sk + ", ";
          }
        } else {
          Debugging.TRACE_EVENT ( TraceEventType.Critical, 8, "Throwing out partial detection: " + keyDetected );
        }
        base.OnFftCalculated ( e );
        return;
      }

      // Debugging.
      string unt = "unknown";
      if ( m_index >= 0 ) {
        DtmfKeys k = ( DtmfKeys ) m_index;
        unt = k.ToString ();
      }
      Debugging.TRACE_EVENT ( TraceEventType.Information, 8, "offTimeDetected == false: " + unt );

      base.OnFftCalculated ( e );
    }

    protected override void                          OnMaximumCalculated ( MaxSampleEventArgs e) {
      string methodName = "::OnMaximumCalculated";
      Debugging.TRACE_EVENT ( TraceEventType.Verbose, 16, className + methodName );

      base.OnMaximumCalculated ( e );
    }

    #endregion

    #region FACTORY DELEGATES

    private void                               initializeAudioInputDeviceManager () {
      string methodName = "::initializeAudioInputDeviceManager";
      Debugging.TRACE_EVENT ( TraceEventType.Verbose, 16, className + methodName );
      if ( audioInputDeviceManager != null ) {
        return;
      }
      // Every detector shares this one manager, which is why Stop and Dispose remove only this
      // detector's own handlers.
      audioInputDeviceManager = AudioInputDeviceManager.Instance;
      // Binding.
      audioInputDeviceManager.PropertyChanged += EventHandlerAudioDeviceManagerPropertyChanged;
    }

    #endregion

    #region PRIVATE METHODS

    // The level of an FFT bin, whatever the phase of the tone in it.
    private static double magnitude ( NAudio.Dsp.Complex c ) {
      return Math.Sqrt ( c.X * c.X + c.Y * c.Y );
    }

    // Frequency resolution = SampleRate / SignalBlockLength.
    private double Index_to_frequency ( int p_nBaseFreq, int p_nSamples, int p_nIndex ) {
      // Indices at or past the block length map to 0.
      if ( p_nIndex >= p_nSamples ) {
        return 0;
      }
      // The lower half maps to positive frequencies: index 32 of 256 samples at 8000 Hz gives 32 ×
      // 31.25 = 1000 Hz.
      if ( p_nIndex <= p_nSamples / 2 ) {
        return p_nIndex * ( ( double ) p_nBaseFreq / p_nSamples );
      }
      // The upper half maps to negative frequencies: index 224 of 256 at 8000 Hz gives -(256 -
      // 224) × 31.25 = -1000 Hz.
      return - ( p_nSamples - p_nIndex ) * ( ( double ) p_nBaseFreq / p_nSamples );
    }

    #endregion

  }

}
