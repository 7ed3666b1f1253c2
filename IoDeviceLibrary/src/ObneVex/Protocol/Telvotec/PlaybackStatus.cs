/*
 * Tracks playback progress, duration and the current audio file, and raises a change notification
 * for a property only when its value actually changes. The status subscribes to the
 * PropertyChanged event of the AudioFile it holds and re-raises each change as an AudioFile
 * change. When the file is replaced, the subscription moves to the new one. ToHashtable and
 * FromHashtable map the values to and from keys, with the audio file nested as its own hashtable
 * under its type name.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace ObneVex.Protocol.Telvotec
{
    [ComVisible(false)]
    public class PlaybackStatus : RestApiBase
    {
        private int progress;
        private int duration;
        private AudioFile audioFile;

        /// <summary>
        /// Kept as one delegate instance, so the same handler can be removed from the old file and
        /// added to the new one.
        /// </summary>
        private PropertyChangedEventHandler audioFilePropertyChanged;

        #region ===] Public Properties: [===

        public int Progress
        {
            get { return progress; }
            protected set
            {
                if (progress != value)
                {
                    progress = value;
                    OnPropertyChanged("Progress");
                }
            }
        }
        public int Duration
        {
            get { return duration; }
            protected set
            {
                if (duration != value)
                {
                    duration = value;
                    OnPropertyChanged("Duration");
                }
            }
        }
        public AudioFile AudioFile
        {
            get { return audioFile; }
            protected set
            {
                if (audioFile == null && value != null || !audioFile.Equals(value))
                {
                    // Unhooks the old file before replacing it, so a discarded file no longer
                    // raises notifications through this status.
                    if (audioFile != null)
                    {
                        audioFile.PropertyChanged -= audioFilePropertyChanged;
                    }
                    audioFile = value;
                    if (audioFile != null)
                    {
                        audioFile.PropertyChanged += audioFilePropertyChanged;
                    }
                    OnPropertyChanged("AudioFile");
                }
            }
        }
        #endregion

        #region ===] Constructors/Destructors [===

        public PlaybackStatus() 
        {
            // Must be created before AudioFile is set below, because the setter subscribes this
            // field. Adding a null delegate to the event does nothing, so changes inside the file
            // would go unreported.
            audioFilePropertyChanged = new PropertyChangedEventHandler(audioFile_PropertyChanged);
            // The fields already hold 0, so these two assignments raise no notification. The
            // AudioFile assignment does raise one, because the old value is null.
            Progress = 0;
            Duration = 0;
            AudioFile = new AudioFile();
        }

        #endregion

        #region ===] Public Methods [===

        public override Int32 GetHashCode()
        {
            // Combines the three parts by XOR. An int's hash is its own value, so Progress 5 and
            // Duration 3 contribute 5 ^ 3 = 6 before the file's hash is mixed in.
            return Progress.GetHashCode() ^ Duration.GetHashCode() ^ (AudioFile != null ? AudioFile.GetHashCode() : 0);
        }
        public override bool Equals(System.Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            PlaybackStatus p = obj as PlaybackStatus;
            if (p == null)
            {
                return false;
            }

            return equals(this, p);
        }
        #endregion;

        #region ===] Private Methods [===
        protected override void ToHashtable(Hashtable hashtable)
        {
            hashtable.Add("Progress", this.Progress);
            hashtable.Add("Duration", this.Duration);

            if (this.AudioFile != null)
            {
                // The nested file is stored under its runtime type name, which FromHashtable
                // checks when reading it back.
                hashtable.Add(this.AudioFile.GetType().Name, this.AudioFile.ToHashtable());
            }
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            String key = (String)entry.Key;
            switch (key)
            {
                case "Progress":
                    // Values are expected as boxed doubles and are truncated toward zero, so 12.7
                    // becomes 12.
                    this.Progress = (int)(Double)entry.Value;
                    break;
                case "Duration":
                    this.Duration = (int)(Double)entry.Value;
                    break;
                // Fills the existing AudioFile in place rather than replacing it, so the event
                // subscription stays. The key must equal the runtime type name of the held object,
                // otherwise a TypeInitializationException is thrown.
                case "AudioFile":                    
                    if (AudioFile == null)
                    {
                        throw new NullReferenceException("AudioFile == null");
                    }
                    if (key != this.AudioFile.GetType().Name)
                    {
                        throw new TypeInitializationException(this.AudioFile.GetType().Name, null);
                    }
                    this.AudioFile.FromHashtable((Hashtable)entry.Value);
                    break;
                default:
                    // Unknown keys are reported on the console and skipped.
                    Console.WriteLine("PlaybackStatus Error: unknown key: " + key);
                    break;
            }
        }

        private bool equals(PlaybackStatus a, PlaybackStatus b)
        {
            if (a == null && b != null)
            {
                return false;
            }
            if (a != null && b == null)
            {
                return false;
            }
            if (a == null && b == null)
            {
                return true;
            }
            if (a.Progress != b.Progress)
            {
                return false;
            }
            if (a.Duration != b.Duration)
            {
                return false;
            }
            // Once Progress and Duration match, the files decide the result: both null is equal,
            // one null is not, and otherwise AudioFile.Equals decides.
            if (a.AudioFile == null && b.AudioFile != null)
            {
                return false;
            }
            if (a.AudioFile != null && b.AudioFile == null)
            {
                return false;
            }
            if (a.AudioFile == null && b.AudioFile == null)
            {
                return true;
            }
            if (!a.AudioFile.Equals(b.AudioFile))
            {
                return false;
            }

            return true;
        }

        #endregion

        #region ===] Private Event Handlers [===

        /// <summary>
        /// Any property change inside the held file is reported as a change of AudioFile itself,
        /// and the inner property name is dropped.
        /// </summary>
        private void audioFile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("AudioFile");
        }

        #endregion
    }

}
