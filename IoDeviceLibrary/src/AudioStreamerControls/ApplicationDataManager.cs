using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;

using CommonControls;
using CommonLibrary;
using CommonLibrary.Protocol.JSON;
using AudioStreamerLibrary.AudioIo;
using StreamerDataManager = AudioStreamerLibrary.DataManager;

namespace AudioStreamerControls
{
    [
        System.Runtime.InteropServices.ComVisible(false)
    ]
    /// <summary>
    /// <para>Manages the alert, microphone and audio message presets.</para>
    /// </summary>
    public class ApplicationDataManager : CommonControls.ApplicationDataManager, IDisposable
    {
        #region Attributes

        private const string className = "ApplicationDataManager";

        public const string DEFAULT_PRESET_LIST_FILE_NAME = "presets";

        private const int DEFAULT_PRESET_COUNT = 1;

        // audio message properties
        // 
        // preset list for audio messages
        private List<AudioPresetType> _audioPresets;

        private const int INDEX_ALERT = 1;
        private const int INDEX_MIC = 2;
        private const int INDEX_PRESET = 3;

        #endregion

        #region Properties

        // singleton design pattern 
        //  private variables, properties and methods
        public static CommonControls.ApplicationDataManager Instance
        {
            // use singleton design pattern
            get
            {
                // singleton design pattern: building the single instance upon first use, may create a race condition if you make calls to it from a thread.
                //
                // check if settings are in the middle of being upgraded
                if (CommonLibrary.DataManager.Instance.SettingUpgrade)
                {
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, "ApplicationDataManager::Instance.get: SettingUpgrade == true");
                    return null;
                }
                // otherwise, carry on..
                if (instance == null)
                {
                    // The first access creates the instance and loads it. The check and the
                    // assignment are not locked.
                    instance = new ApplicationDataManager();

                    instance.Load();
                }
                return instance;
            }
        }

        // properties
        // alert audio preset
        public AudioPresetType AlertPreset { get; protected set; }

        // microphone preset
        public AudioPresetType MicrophonePreset { get; protected set; }

        /// <summary>
        /// <para>Gets the audio presets (readonly).</para>
        /// </summary>
        public ReadOnlyCollection<AudioPresetType> AudioPresets
        {
            get
            {
                // Returns a read-only view of the live list, so later loads show through it.
                return _audioPresets.AsReadOnly();
            }
        }

        /// <summary>
        /// <para>Gets the list of audio messages in serialized form, for storage in preferences.</para>
        /// </summary>
        public StringCollection SettingAudioPresets
        {
            get
            {
                // Each preset is serialized as one entry, in list order, with no placeholder or
                // filtering step.
                int count = 0;
                StringCollection sc = new StringCollection();
                while (count < AudioPresets.Count)
                {
                    sc.Add(AudioPresets[count].Stringify());
                    count++;
                }
                return sc;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// <para>Loads the data.</para>
        /// </summary>
        public override void Load()
        {
            string methodName = "::Load";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // call the base method first
            base.Load();

            // load presets
            LoadAudioPresets();
        }

        /// <summary>
        /// <para>Loads the audio message presets from disk (using singleton design pattern object).</para>
        /// </summary>
        public void LoadAudioPresets()
        {
            string methodName = "::LoadAudioPresets";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // do we have disk to access?
            // if login is enabled, we have a disk to write to
            if (LoginEnabled)
            {
                // load presets from a file
                loadPresetsFromFile();
            }
            else
            {
                // get presets from the App.config
                loadPresetsFromAppConfig();
            }
        }

        /// <summary>
        /// <para>Saves a premade alert preset to disk (using singleton design pattern object).</para>
        /// </summary>
        /// <param name="alert">audio file to store as the alert preset</param>
        public void SaveAlertPreset(AudioPresetType alert)
        {
            string methodName = "::SaveAlertPreset";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // check parameters
            if (alert == null)
            {
                throw new ArgumentNullException(className + methodName);
            }
            // make sure message has been changed..
            if (alert.Equals(AlertPreset) == true)
            {
                return;
            }
            /*
             * NB: this object is a singleton design pattern, 
             * and will not be destroyed until the app closes,
             * nor will it be updated from disk if you access
             * it directly. This is valid to do, as long as 
             * you make any appropriate changes here, and 
             * write all the data back out to disk, and then
             * call Loadxxx to make sure.
             * 
             * This should work, assuming only one person can 
             * use the fractal machine and think of it as the
             * owner, workstation or server, and no other 
             * machines try to access or write to it, or 
             * change the preferences via the config file,
             * while it is active.
             */
            // do we have disk to access?
            // if login is enabled, we have a disk to write to.
            if (LoginEnabled)
            {
                // save presets to the file
                savePresetsToFile(alert, MicrophonePreset, _audioPresets);
            }
            else
            {
                // save presets to Settings from the App.config
                savePresetsToAppConfig(alert, MicrophonePreset, _audioPresets);
            }
            // reload the presets
            LoadAudioPresets();
        }

        /// <summary>
        /// <para>Saves the audio presets (singleton design pattern object) to disk.</para>
        /// </summary>
        /// <param name="audioPresets">the current in-memory presets to be saved</param>
        /// <param name="alert">the current alert preset to be saved</param>
        /// <param name="mic">the current mic preset to be saved</param>
        public void SaveAudioPresets(List<AudioPresetType> audioPresets, AudioPresetType alert, AudioPresetType mic)
        {
            string methodName = "::SaveAudioPresets";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // detailed logging
            if (alert != null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + methodName + ": alert: " + alert.ToString());
                // AlertPreset is read after the null check on alert only, and it is replaced by
                // every load.
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + methodName + ": AlertPreset: " + AlertPreset.ToString());
            }
            if (mic != null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + methodName + ": mic: " + mic.ToString());
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + methodName + ": MicrophonePreset: " + MicrophonePreset.ToString());
            }

            // check for change
            if (CheckForAudioPresetsChange(audioPresets, alert, mic) == false)
            {
                return;
            }

            // do we have disk to access?
            // if login is enabled, we have a disk to write to
            if (LoginEnabled)
            {
                // save presets to the file
                savePresetsToFile(alert, mic, audioPresets);
            }
            else
            {
                // save presets to Settings from the App.config
                savePresetsToAppConfig(alert, mic, audioPresets);
            }
            // reload the presets
            LoadAudioPresets();


            /* now save this list of preset file names to the cached Settings  */
            // save the data
            int count = 0;
            StringCollection sc = new StringCollection();
            while (count < audioPresets.Count)
            {
                // Same placeholder rule as savePresetsToAppConfig: it changes the caller's
                // objects, and presets after the first with an empty path are dropped.
                if (string.IsNullOrEmpty(audioPresets[count].FilePath) && count < ApplicationDataManager.DEFAULT_PRESET_COUNT)
                {
                    audioPresets[count].FilePath = "Enter Text";
                }
                if (string.IsNullOrEmpty(audioPresets[count].FilePath) == false)
                {
                    sc.Add(audioPresets[count].Stringify());
                }
                count++;
            }

            // back to business..
            StreamerDataManager.Instance.SettingAudioPresets = sc;
            StreamerDataManager.Instance.Save();

            // detailed logging
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + methodName + ": AlertPreset: " + AlertPreset.ToString());
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + methodName + ": MicrophonePreset: " + MicrophonePreset.ToString());
        }

        /// <summary>
        /// <para>Checks for a change in the serialized audio messages settings.</para>
        /// <para>(NB: compare the settings passed in with the current in-memory version)</para>
        /// </summary>
        /// <param name="audioPresets">the new serialized audio message settings</param>
        /// <returns>true for a change, else false for no change</returns>
        public bool CheckForAudioPresetsChange(List<AudioPresetType> audioPresets)
        {
            string methodName = "::CheckForAudioPresetsChange";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // check parameters
            if (audioPresets == null)
            {
                throw new ArgumentNullException(className + methodName);
            }

            // check counts
            if (audioPresets == null ||
                _audioPresets.Count != audioPresets.Count)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, className + methodName + ": Audio presets changed.");
                return true;
            }
            // check each audio message for change
            for (int i = 0; i < audioPresets.Count; i++)
            {
                // The comparison is by position, so presets that are reordered count as a change.
                if (_audioPresets[i].Equals(audioPresets[i]) == false)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, className + methodName + ": Audio presets changed.");
                    return true;
                }
            }
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName + ": Audio presets unchanged.");
            return false;
        }

        /// <summary>
        /// <para>Checks for a change in the serialized audio presets.</para>
        /// <para>(NB: compare the settings passed with the current in-memory version)</para>
        /// </summary>
        /// <param name="audioPresets">the new serialized audio preset settings</param>
        /// <param name="alert">the new serialized alert preset setting</param>
        /// <param name="mic">the new serialized mic preset setting</param>
        /// <returns>true for a change, else false for no change</returns>
        public bool CheckForAudioPresetsChange(List<AudioPresetType> audioPresets, AudioPresetType alert, AudioPresetType mic)
        {
            string methodName = "::CheckForPresetChange";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // check parameters
            if (alert == null)
            {
                throw new ArgumentNullException(className + methodName);
            }
            if (mic == null)
            {
                throw new ArgumentNullException(className + methodName);
            }

            // check alert presets
            if (alert.Equals(this.AlertPreset) == false)
            {
                return true;
            }

            // check mic presets
            if (mic.Equals(MicrophonePreset) == false)
            {
                return true;
            }

            // check audio presets
            return CheckForAudioPresetsChange(audioPresets);
        }

        /// <summary>
        /// <para>Loads the audio drop down list (only traces the call).</para>
        /// </summary>
        public void LoadAudioDropDownList()
        {
            string methodName = "::LoadAudioDropDownList";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // do we have disk to access?
            // if login is enabled, we have a disk to write to
            if (LoginEnabled)
            {
                
            }
            else
            {
                
            }
        }

        /// <summary>
        /// <para>Saves the audio drop down list (only traces the call).</para>
        /// </summary>
        /// <param name="audioPresets">the list of compressed audio messages, sorted by index</param>
        public void SaveAudioDropDownList(List<AudioPresetType> audioPresets)
        {
            string methodName = "::SaveAudioDropDownList";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }

        /// <summary>
        /// <para>Disposes of the data manager and releases the single instance.</para>
        /// </summary>
        public override void Dispose()
        {
            string methodName = "::Dispose";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // call the base method
            base.Dispose();

            // dispose of this
            instance = null;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// <para>Constructor.</para>
        /// </summary>
        protected ApplicationDataManager()
        {
            string methodName = "::AudioPresetManager";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
                
            // initialize instance
            AlertPreset = new AudioPresetType();
            // Both start with Repeat set and empty otherwise, until Load replaces them.
            AlertPreset.Repeat = true;
            MicrophonePreset = new AudioPresetType();
            MicrophonePreset.Repeat = true;
            _audioPresets = new List<AudioPresetType>();
        }

        /// <summary>
        /// <para>Get the audio presets and alert audio preset from the preferences (App.config).</para>
        /// <para>(NB: does not point to the same object, so this is a non-static method)</para>
        /// </summary>
        private void loadPresetsFromAppConfig()
        {
            string methodName = "::getPresetsFromAppConfig";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // get the audio message data
            try
            {
                // set up the alert preset
                AlertPreset = new AudioPresetType();
                AlertPreset.FilePath = StreamerDataManager.Instance.SettingAlertTonePath;
                AlertPreset.ShowButton = Properties.Settings.Default.SettingAlertPresetShow;
                AlertPreset.Volume = Properties.Settings.Default.SettingAlertPresetVolume;
                AlertPreset.Hotkey = Properties.Settings.Default.SettingAlertPresetHotkey;
                AlertPreset.Name = Properties.Settings.Default.SettingAlertPresetName;
                AlertPreset.SetVolume = Properties.Settings.Default.SettingAlertPresetSetVolume;
                AlertPreset.ShowImage = Properties.Settings.Default.SettingAlertPresetShowImage;

                // set up the microphone preset
                MicrophonePreset = new AudioPresetType();
                MicrophonePreset.ShowButton = Properties.Settings.Default.SettingMicrophonePresetShow;
                MicrophonePreset.Volume = Properties.Settings.Default.SettingMicrophonePresetVolume;
                MicrophonePreset.Hotkey = Properties.Settings.Default.SettingMicrophonePresetHotkey;
                MicrophonePreset.Name = Properties.Settings.Default.SettingMicrophonePresetName;
                MicrophonePreset.SetVolume = Properties.Settings.Default.SettingMicrophonePresetSetVolume;
                MicrophonePreset.ShowImage = Properties.Settings.Default.SettingMicrophonePresetShowImage;
                
                // set up audio preset array
                _audioPresets.Clear();
                StringCollection list = StreamerDataManager.Instance.SettingAudioPresets;
                if (list == null)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": audioPresets == null");
                    return;
                }
                // An empty list or an empty first entry leaves no message presets. list[0][0]
                // below depends on the first entry being non-empty.
                if (list.Count <= 0 ||
                    list[0].Length <= 0)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": audioPresets <= 0 || audioPresets[0].Length <= 0");
                    return;
                }

                //
                // for backward compatibility:
                // check whether this is JSON or XML,
                // and whether this is using the old method, with
                // separate lists of file names, private names, volumes
                // and repeat state, or the new method, with combined data
                //
                int i = 0;
                // check this is the new method
                if (list[0][0] == '{')
                {
                    // this is the new method
                    // (NB: JSON)
                    // parse the serialized data
                    foreach(string items in list)
                    {
                        Hashtable ht = (Hashtable) Json.JsonDecode(items);
                        // check result
                        if (ht == null ||
                            ht.Count <= 0)
                        {
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + methodName);
                            continue;
                        }
                        // get the data
                        try
                        {
                            AudioPresetType audioPreset = new AudioPresetType();
                            // (NB: we serialized AudioPresetType objects in an ArrayList object)
                            if (ht.ContainsKey("AudioPresetType") == true)
                            {
                                audioPreset.FromHashtable(ht["AudioPresetType"] as Hashtable);
                            }
                            else
                            {
                                audioPreset.FromHashtable(ht);
                            }
                            // check the file exists..
                            if (audioPreset.ShowButton == true)
                            {
                                if (File.Exists(audioPreset.FilePath) == false)
                                {
                                    audioPreset.ShowButton = false;
                                }
                            }
                            // then save it
                            _audioPresets.Add(audioPreset);
                        }
                        catch (Exception e)
                        {
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, e.ToString());
                            // A bad JSON entry is skipped, so the load goes on with the next
                            // entry.
                            continue;
                        }
                    }// end foreach
                    // (NB: all done)
                }
                else if (list[0][0] == '<')
                {
                    // this is the new method
                    // (NB: XML)
                    // parse the serialized data
                    foreach(string items in list)
                    {
                        // get the data
                        try
                        {
                            StringReader sr = new StringReader(items);
                            using (System.Xml.XmlReader xr = System.Xml.XmlReader.Create(sr))
                            {
                                AudioPresetType audioPreset = new AudioPresetType();
                                audioPreset.ReadXml(xr);
                                // check the file exists..
                                if (audioPreset.ShowButton == true)
                                {
                                    if (File.Exists(audioPreset.FilePath) == false)
                                    {
                                        audioPreset.ShowButton = false;
                                    }
                                }
                                // then save it
                                _audioPresets.Add(audioPreset);
                            }
                        }
                        catch (Exception e)
                        {
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, e.ToString());
                            throw e;
                        }
                    }// end foreach
                }// end else
                else
                {
                    // The oldest format keeps six separate strings per preset, in this order: file
                    // name, private name, volume, repeat, the flag stored as ret, and index. A
                    // count that is not a multiple of six is ignored, which leaves the list empty.
                    if (list.Count % 6 == 0) // #items must be a multiple of 6!
                    {
                        while (i < list.Count)
                        {
                            string fn = list[i++];
                            string pn = list[i++];
                            // int.Parse and bool.Parse throw on malformed text, and the outer
                            // catch then keeps only the presets read before the bad entry.
                            int vol = int.Parse(list[i++]);
                            bool rpt = bool.Parse(list[i++]);
                            bool ret = bool.Parse(list[i++]);
                            int index = int.Parse(list[i++]);
                            AudioPresetType audioPreset = new AudioPresetType(fn, pn, vol, rpt, ret, index, true, "", true, "");
                            // check the file exists..
                            if (audioPreset.ShowButton == true)
                            {
                                if (File.Exists(audioPreset.FilePath) == false)
                                {
                                    audioPreset.ShowButton = false;
                                }
                            }
                            // then save it
                            _audioPresets.Add(audioPreset);
                        }
                    }
                }// end else
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + methodName + ": " + e.ToString());
            }
        }

        /// <summary>
        /// <para>Used when using Login, to load the audio message from disk.</para>
        /// </summary>
        private void loadPresetsFromFile()
        {
            string methodName = "::loadPresetsFromFile";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
            
            // clear the array
            _audioPresets.Clear();
            
            // find the data
            string dir = GetDefaultDirectory();
            // does the directory exist?
            if (Directory.Exists(dir) == false)
            {
                // this can happen when the directory is invalid, or a file instead of directory
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + methodName + ": System.IO.Directory.Exists(dir) == false");
                // Without the directory, defaults are read from the application settings and
                // written back through savePresetsToFile, which tries to create the directory and
                // falls back to the application settings if that fails.
                initializePresets();
                return;
            }
            // build the path
            string filePath = dir + "\\" + DataManager.Instance.Prefix + ApplicationDataManager.DEFAULT_PRESET_LIST_FILE_NAME;
            // does the file exist?
            if (File.Exists(filePath) == false)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + methodName + ": System.IO.File.Exists(filePath) == false");
                initializePresets();
                return;
            }
            // load the list itself, in step #s
            string propertiesListString = File.ReadAllText(filePath);
            // File.ReadAllText keeps CRLF pairs, and splitting on both '\r' and '\n' leaves an
            // empty entry between them, so a saved file of alert, mic and presets reads back as
            // alert at index 0, an empty entry at 1, mic at 2, an empty entry at 3 and presets
            // from 4. With "\r\n" endings, alert, mic and one preset give seven entries: alert,
            // empty, mic, empty, preset, empty, and a final empty entry after the last line break.
            string[] propertiesList = propertiesListString.Split(new char[] { '\r', '\n' });
            // check for valid length
            const int length = 5;
            if (propertiesList.Length < length)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + methodName + ": propertiesList.Length < length");
                initializePresets();
                return;
            }
            
            // read in the alert preset from file
            try
            {
                AlertPreset = new AudioPresetType();
                Hashtable ht = (Hashtable)Json.JsonDecode(propertiesList[0]);
                AlertPreset.FromHashtable((Hashtable)ht["AudioPresetType"]);

                // set the alert tone
                if (StreamerDataManager.Instance.SettingAlertTonePath != AlertPreset.FilePath)
                {
                    StreamerDataManager.Instance.SettingAlertTonePath = AlertPreset.FilePath;
                    StreamerDataManager.Instance.Save();
                }

                // detailed logging
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + methodName + ": AlertPreset: " + AlertPreset.ToString());
            }
            catch(Exception ee)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": " + ee.Message);
            }

            // read in the mic preset from file
            try
            {
                MicrophonePreset = new AudioPresetType();
                // Index 2 is the mic line because the split leaves an empty entry at index 1 after
                // each CRLF.
                Hashtable ht = (Hashtable)Json.JsonDecode(propertiesList[2]);
                MicrophonePreset.FromHashtable((Hashtable)ht["AudioPresetType"]);

                // detailed logging
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + methodName + ": MicrophonePreset: " + MicrophonePreset.ToString());
            }
            catch (Exception ee)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": " + ee.Message);
            }

            // read in the audio message presets from file, using JSON to parse
            for (int i = 4; i < propertiesList.Length; i++)
            {
                if (propertiesList[i].Length <= 0)
                {
                    continue;
                }
                try
                {
                    Hashtable ht = (Hashtable) Json.JsonDecode(propertiesList[i]);
                    if (ht == null ||
                        ht.Count <= 0)
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + methodName);
                        continue;
                    }
                    AudioPresetType audioPreset = new AudioPresetType();
                    audioPreset.FromHashtable((Hashtable) ht["AudioPresetType"]);
                    // check the file exists..
                    if (audioPreset.ShowButton == true)
                    {
                        if (File.Exists(audioPreset.FilePath) == false)
                        {
                            audioPreset.ShowButton = false;
                        }
                    }
                    _audioPresets.Add(audioPreset);
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, e.ToString());
                }
            }// end for
        }

        /// <summary>
        /// <para>Initializes the saved audio message presets to their default values.</para>
        /// </summary>
        private void initializePresets()
        {
            string methodName = "::initializePresets";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
                
            // load a new list of presets from App.config
            loadPresetsFromAppConfig();

            // detailed logging
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + methodName + ": AlertPreset: " + AlertPreset.ToString());
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + methodName + ": MicrophonePreset: " + MicrophonePreset.ToString());
                
            // save the list to disk
            savePresetsToFile(AlertPreset, MicrophonePreset, _audioPresets);
        }

        /// <summary>
        /// <para>Used when login is not enabled, to save the audio message to preferences.</para>
        /// </summary>
        /// <param name="audioPresets">the presets to save</param>
        private void savePresetsToAppConfig(AudioPresetType alert, AudioPresetType mic, List<AudioPresetType> audioPresets)
        {
            string methodName = "::savePresetsToAppConfig";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
            
            try
            {
                // save the audio messages, in an array
                if (StreamerDataManager.Instance.SettingAudioPresets != null)
                {
                    // clear
                    StreamerDataManager.Instance.SettingAudioPresets = new System.Collections.Specialized.StringCollection();
                    StreamerDataManager.Instance.Save();
                }
                System.Collections.Specialized.StringCollection sc = new System.Collections.Specialized.StringCollection();
                int count = 0;
                while (count < audioPresets.Count)
                {
                    // Only the first DEFAULT_PRESET_COUNT presets get the placeholder path. Any
                    // later preset with an empty path is left out of the stored list.
                    if (string.IsNullOrEmpty(audioPresets[count].FilePath) && count < ApplicationDataManager.DEFAULT_PRESET_COUNT)
                    {
                        audioPresets[count].FilePath = "Enter Text";
                    }
                    if (string.IsNullOrEmpty(audioPresets[count].FilePath) == false)
                    {
                        sc.Add(audioPresets[count].Stringify());
                    }
                    count++;
                }
                // Pads the stored list up to DEFAULT_PRESET_COUNT entries with generated presets.
                // With a count of 1 and an empty list, one "Preset 1" entry is written.
                while (count < DEFAULT_PRESET_COUNT)
                {
                    // (NB: EMIT target can't play empty audio presets!)
                    AudioPresetType ap = getNewAudioPreset(count);
                    sc.Add(ap.Stringify());
                    count++;
                }
                StreamerDataManager.Instance.SettingAudioPresets = sc;

                // set the alert tone
                StreamerDataManager.Instance.SettingAlertTonePath = alert.FilePath;

                // save the data
                StreamerDataManager.Instance.Save();

                // alert tone
                Properties.Settings.Default.SettingAlertPresetShow = alert.ShowButton;
                Properties.Settings.Default.SettingAlertPresetVolume = alert.Volume;
                Properties.Settings.Default.SettingAlertPresetHotkey = alert.Hotkey;
                Properties.Settings.Default.SettingAlertPresetName = alert.Name;
                Properties.Settings.Default.SettingAlertPresetSetVolume= alert.SetVolume;
                Properties.Settings.Default.SettingAlertPresetShowImage = alert.ShowImage;

                // save microphone stuff
                Properties.Settings.Default.SettingMicrophonePresetShow = mic.ShowButton;
                Properties.Settings.Default.SettingMicrophonePresetVolume = mic.Volume;
                Properties.Settings.Default.SettingMicrophonePresetHotkey = mic.Hotkey;
                Properties.Settings.Default.SettingMicrophonePresetName = mic.Name;
                Properties.Settings.Default.SettingMicrophonePresetSetVolume = mic.SetVolume;
                Properties.Settings.Default.SettingMicrophonePresetShowImage = mic.ShowImage;

                // save the data
                Properties.Settings.Default.Save();
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + methodName + ": " + e.ToString());
            }
        }

        /// <summary>
        /// <para>Used when login is enabled, to save the audio messages to disk.</para>
        /// </summary>
        /// <param name="audioPresets">the presets to save</param>
        private void savePresetsToFile(AudioPresetType alert, AudioPresetType mic, List<AudioPresetType> audioPresets)
        {
            string methodName = "::savePresetsToFile";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // detailed logging
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + methodName + ": alert: " + alert.ToString());
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + methodName + ": mic: " + mic.ToString());

            // find the dir, or create it
            // find the data
            string dir = GetDefaultDirectory();

            // does the directory exist?
            if (Directory.Exists(dir) == false)
            {
                // make the directory
                try
                {
                    Directory.CreateDirectory(dir);
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + methodName + ": " + e.Message + ": can't create directory: " + dir);
                    // (NB: save to app config instead)
                    savePresetsToAppConfig(alert, mic, audioPresets);
                    return;
                }
            }
            // save the list itself, in step #s
            try
            {
                // (NB: first line is alert, second line is mic, going forward are audio presets)
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                string stringify = alert.Stringify();
                sb.AppendLine(stringify);
                stringify = mic.Stringify();
                sb.AppendLine(stringify);
                foreach (var preset in audioPresets)
                {
                    stringify = preset.Stringify();
                    sb.AppendLine(stringify);
                }
                string filePath = dir + "\\" + DataManager.Instance.Prefix + ApplicationDataManager.DEFAULT_PRESET_LIST_FILE_NAME;
                // WriteAllText replaces the whole file, so the alert, the mic and every preset
                // must be written together.
                File.WriteAllText(filePath, sb.ToString());
                    
                // detailed logging
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + methodName + ": presets: " + sb.ToString());
            }
            catch(Exception e)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + methodName + ": " + e.Message);
            }
        }

        /// <summary>
        /// <para>Gets a new audio message preset.</para>
        /// </summary>
        /// <returns>a new audio message preset object</returns>
        private AudioPresetType getNewAudioPreset(int index)
        {
            string methodName = "::getNewAudioPreset";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // create new entry
            return new AudioPresetType("Preset " + (index + 1).ToString(), "Enter Text", StreamerDataManager.Instance.SettingDefaultAudioPresetVolume, false, false, index, true, "", true, "");
        }

        /// <summary>
        /// <para>Gets the alert preset from the app config.</para>
        /// </summary>
        /// <returns></returns>
        private AudioPresetType getAlertPresetFromAppConfig()
        {
            string methodName = "::getAlertPresetFromAppConfig";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // create new entry
            return new AudioPresetType(Properties.Settings.Default.SettingAlertPresetName, StreamerDataManager.Instance.SettingAlertTonePath, Properties.Settings.Default.SettingAlertPresetVolume, true, Properties.Settings.Default.SettingAlertPresetShow, -1, Properties.Settings.Default.SettingAlertPresetShowImage, Properties.Settings.Default.SettingAlertPresetHotkey, Properties.Settings.Default.SettingAlertPresetSetVolume, "");
        }

        /// <summary>
        /// <para>Get the alert preset from disk.</para>
        /// </summary>
        /// <returns></returns>
        private AudioPresetType getAlertPresetFromFile()
        {
            string methodName = "::getAlertPresetFromFile";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // find the data
            string dir = CommonLibrary.DataManager.Instance.SettingDefaultDocumentDirectory;
            // An empty document directory is replaced with the default one and saved before use.
            if(string.IsNullOrEmpty(dir))
            {
                CommonLibrary.DataManager.Instance.SettingDefaultDocumentDirectory = CommonLibrary.CommonUtilities.GetDefaultDocumentDirectory();
                CommonLibrary.DataManager.Instance.Save();
                dir = CommonLibrary.DataManager.Instance.SettingDefaultDocumentDirectory;
            }
            if (Directory.Exists(dir) == false)
            {
                // default to using app config
                return getAlertPresetFromAppConfig();
            }
            string filePath = dir + "\\" + DataManager.Instance.Prefix + ApplicationDataManager.DEFAULT_PRESET_LIST_FILE_NAME;
            if (File.Exists(filePath) == false)
            {
                // default to using app config
                return getAlertPresetFromAppConfig();
            }
            // load the list itself, in step #s
            string propertiesListString = File.ReadAllText(filePath);
            // (NB: first line is the alert tone preset, second line is the mic preset, going forward the audio presets)
            string[] propertiesList = propertiesListString.Split(new char[] { '\r', '\n' });
            // With three or more entries, the first is taken as the alert line. Fewer falls back
            // to the application settings.
            const int length = 3;
            if (propertiesList.Length < length)
            {
                // default to using app config
                return getAlertPresetFromAppConfig();
            }
            // read in the alert preset from file, using JSON to parse
            Hashtable ht = null;
            try
            {
                ht = (Hashtable) Json.JsonDecode(propertiesList[0]);
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": " + e.Message);
                // default to using app config
                return getAlertPresetFromAppConfig();
            }
            // check first that we got something
            if (ht == null ||
                ht.Count <= 0)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + methodName);
                // default to using app config
                return getAlertPresetFromAppConfig();
            }
            // save the preset
            AudioPresetType audioPreset = new AudioPresetType();
            // A line without an "AudioPresetType" key passes a null table to FromHashtable.
            audioPreset.FromHashtable((Hashtable) ht["AudioPresetType"]);
            return audioPreset;
        }

        /// <summary>
        /// <para>Get the mic preset from the app config.</para>
        /// </summary>
        /// <returns></returns>
        private AudioPresetType getMicrophonePresetFromAppConfig()
        {
            string methodName = "::getMicrophonePresetFromAppConfig";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // create new entry
            return new AudioPresetType(Properties.Settings.Default.SettingMicrophonePresetName, string.Empty, Properties.Settings.Default.SettingMicrophonePresetVolume, true, Properties.Settings.Default.SettingMicrophonePresetShow, -1, Properties.Settings.Default.SettingMicrophonePresetShowImage, Properties.Settings.Default.SettingMicrophonePresetHotkey, Properties.Settings.Default.SettingMicrophonePresetSetVolume, "");
        }

        /// <summary>
        /// <para>Get the mic preset from the file</para>
        /// </summary>
        /// <returns></returns>
        private AudioPresetType getMicrophonePresetFromFile()
        {
            string methodName = "::getMicrophonePresetFromFile";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // find the data
            string dir = CommonLibrary.DataManager.Instance.SettingDefaultDocumentDirectory;
            if(string.IsNullOrEmpty(dir))
            {
                CommonLibrary.DataManager.Instance.SettingDefaultDocumentDirectory = CommonLibrary.CommonUtilities.GetDefaultDocumentDirectory();
                CommonLibrary.DataManager.Instance.Save();
                dir = CommonLibrary.DataManager.Instance.SettingDefaultDocumentDirectory;
            }
            if (Directory.Exists(dir) == false)
            {
                // default to using app config
                return getMicrophonePresetFromAppConfig();
            }
            string filePath = dir + "\\" + DataManager.Instance.Prefix + ApplicationDataManager.DEFAULT_PRESET_LIST_FILE_NAME;
            if (File.Exists(filePath) == false)
            {
                // default to using app config
                return getMicrophonePresetFromAppConfig();
            }

            // load the list itself, in step #s
            string propertiesListString = File.ReadAllText(filePath);
            // (NB: first line is the alert tone preset, second line is the mic preset, going forward the audio presets)
            string[] propertiesList = propertiesListString.Split(new char[] { '\r', '\n' });
            // The file is split the same way as in loadPresetsFromFile, and fewer than five
            // entries falls back to the application settings.
            const int length = 5;
            if (propertiesList.Length < length)
            {
                // default to using app config
                return getMicrophonePresetFromAppConfig();
            }

            // read in the mic preset from file, using JSON to parse
            Hashtable ht = null;
            try
            {
                // This reads index 1, while loadPresetsFromFile reads the mic from index 2 of the
                // same CRLF split.
                ht = (Hashtable)Json.JsonDecode(propertiesList[1]);
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": " + e.Message);
                // default to using app config
                return getMicrophonePresetFromAppConfig();
            }
            // check first that we got something
            if (ht == null ||
                ht.Count <= 0)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + methodName);
                // default to using app config
                return getMicrophonePresetFromAppConfig();
            }
            // save the preset
            AudioPresetType audioPreset = new AudioPresetType();
            audioPreset.FromHashtable((Hashtable)ht["AudioPresetType"]);
            return audioPreset;
        }

        #endregion

    } // end ApplicationDataManager class

} // end AudioStreamerControls namespace
