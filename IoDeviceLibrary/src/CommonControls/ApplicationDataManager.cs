/*
 * Keeps one shared in-memory list of map properties and moves it to and from one of two stores: a
 * text file with one JSON string per line in the user's data folder when login is enabled, or the
 * application's string-collection setting otherwise. The static Instance getter creates the object
 * on first use and loads it, but returns null while a settings upgrade is flagged. Dispose drops
 * the reference, so the next access builds and loads a fresh object. SaveMaps compares a new list
 * with the loaded one, writes only on a change, then reloads so the list matches the store. A
 * missing file is filled from the setting, and a folder that can't be created sends saves to the
 * setting, with most storage errors traced rather than thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using CommonControls.Components;
using CommonControls.Properties;
using CommonLibrary;
using CommonLibrary.Protocol.JSON;

namespace CommonControls
{
    /// <summary>
    /// Singleton that holds the list of map properties.
    /// The maps are loaded from and saved to a maps file in the user's data folder
    /// when login is enabled, otherwise to the application settings.
    /// The Instance property is null while a settings upgrade is pending.
    /// </summary>
    [ComVisible(false)]
    public class ApplicationDataManager
    {
        #region Constants

        /// <summary>
        /// Start of every trace message; each method appends its own name to it.
        /// </summary>
        private const string className = "ApplicationDataManager";
        /// <summary>
        /// Last part of the maps file name. The full path is folder + "\" + Prefix + this, and it
        /// is built the same way in loadMapsFromFile and saveMapsToFile, so a change must be made
        /// in both.
        /// </summary>
        private const string DEFAULT_MAP_LIST_FILE_NAME = "maps";

        #endregion

        #region Private data

        /// <summary>
        /// Created lazily by Instance and cleared by Dispose; being protected, derived classes can
        /// read or set it.
        /// </summary>
        protected static ApplicationDataManager instance = null;

        /// <summary>
        /// Backing list for Maps. The load methods clear and refill it in place, and
        /// CheckForMapsChange compares against it.
        /// </summary>
        private List<MapProperties> _maps;

        #endregion

        #region Public properties

        [XmlIgnore]
        protected string Prefix
        {
            get
            {
                // Goes in front of the maps file name, so each prefix value gives a different file
                // in the same folder.
                return DataManager.Instance.Prefix;
            }
        }
        [XmlIgnore]
        public bool LoginEnabled
        {
            get
            {
                // Chooses the store on every call: true means the maps file, false the application
                // setting. It is read fresh each time, so a change takes effect on the next load
                // or save.
                return DataManager.Instance.SettingLoginEnabled;
            }
        }
        public static ApplicationDataManager Instance
        {
            get
            {
                #region Skip when upgrading
                // While the upgrade flag is set, no instance is created or returned, so callers
                // must handle null.
                if (DataManager.Instance.SettingUpgrade)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                        "ApplicationDataManager::Instance.get: SettingUpgrade == true");
                    return null;
                }
                #endregion

                #region Instantiate
                // Load runs only on first creation. Later accesses return the same list without
                // rereading the store until Dispose clears the reference.
                if (null == instance)
                {
                    instance = new ApplicationDataManager();
                    instance.Load();
                }
                #endregion

                return instance;
            }
        }
        public ReadOnlyCollection<MapProperties>    Maps
        {
            get
            {
                if (null == _maps)
                {
                    _maps = new List<MapProperties>();
                }
                // The wrapper is a view over _maps, so a later reload shows through a wrapper
                // taken earlier. Callers can't add or remove through it.
                return _maps.AsReadOnly();
            }
        }
        #endregion  // Public properties

        #region Public methods
        public virtual void Load()
        {
            string methodName = "::Load";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10,
                className + methodName);

            // Only the maps are loaded here; a derived class may override this to load more.
            LoadMaps();
        }
        /// <summary>
        /// Save maps to the current data option (app.config or maps file)
        /// </summary>
        public virtual void Save()
        {
            string methodName = "::Save";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10,
                className + methodName);

            // Writes the current in-memory list as it is, with no comparison, unlike SaveMaps.
            if (LoginEnabled)
            {
                saveMapsToFile(Maps);
            }
            else
            {
                saveMapsToAppConfig(Maps);
            }
        }
        /// <summary>
        /// Loads application data from the store.
        /// </summary>
        public void LoadMaps()
        {
            string methodName = "::LoadMaps";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10,
                className + methodName);

            // The flag is read at call time, so the list comes from whichever store is active now.
            if (LoginEnabled)
            {
                loadMapsFromFile();
            }
            else
            {
                loadMapsFromAppConfig();
            }
        }
        /// <summary>
        /// Saves the maps if they differ from the current ones.
        /// </summary>
        /// <param name="maps"></param>
        public void SaveMaps(IList<MapProperties> maps)
        {
            string methodName = "::SaveSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10,
                className + methodName);

            //  Only make a change if there becomes a discrete difference.
            try
            {
                // An unchanged list causes no write. A null argument makes CheckForMapsChange
                // throw, and the catch below only traces it.
                if (!CheckForMapsChange(maps)) return;
                if (LoginEnabled)
                {
                    saveMapsToFile(maps);
                }
                else
                {
                    saveMapsToAppConfig(maps);
                }
                // Reloading makes _maps hold new objects parsed back from the store rather than
                // the caller's objects. The next CheckForMapsChange compares against those.
                LoadMaps();
            }
            catch (Exception exception)
            {
                // Any failure in comparing, writing or reloading ends here, and the caller gets no
                // signal.
                Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                    className + methodName + ": " + exception.ToString());
            }
        }
        /// <summary>
        /// Unlike SaveMaps, this public check throws for a null list, since it has no catch.
        /// </summary>
        public bool CheckForMapsChange(IList<MapProperties> maps)
        {
            string methodName = "::CheckForMapsChange";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10,
                className + methodName);
            if (null == maps)
            {
                throw new ArgumentNullException(className + methodName);
            }
            
            #region Length
            // Different counts mean a change without looking at contents; for example, 3 stored
            // maps against 4 given returns true.
            if (_maps.Count != maps.Count)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, 8,
                    className + methodName + ": Maps changed.");
                return true;
            }
            #endregion
            #region Contents
            // Maps are compared by position with MapProperties.Equals, so order counts: stored [A,
            // B] against given [B, A] is reported as a change unless A equals B.
            for (int i = 0; i < maps.Count; i++)
            {
                if (!_maps[i].Equals(maps[i]))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, 8,
                        className + methodName + ": Maps changed.");
                    return true;
                }
            }
            #endregion

            // Reached only when the counts match and each pair is equal, including two empty
            // lists.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, 
                className + methodName + ": Audio presets unchanged.");
            return false;
        }
        /// <summary>
        /// Cleans up the singleton reference.
        /// </summary>
        public virtual void Dispose()
        {
            string methodName = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10,
                className + methodName);

            // Only the static reference is dropped and the list is left as is; the next Instance
            // access creates and loads a new object.
            ApplicationDataManager.instance = null;
        }
        #endregion  // Public methods

        #region Protected methods

        /// <summary>
        /// Construction does not load; Instance calls Load right after creating the object.
        /// </summary>
        protected ApplicationDataManager()
        {
            string methodName = "::ApplicationDataManager";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10,
                className + methodName);

            _maps = new List<MapProperties>();
        }
        /// <summary>
        /// Gets the valid path for the user's local appdata folder.
        /// </summary>
        /// <returns></returns>
        protected string GetDefaultDirectory()
        {
            string methodName = "::GetDefaultDirectory";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + methodName);
            // Both file methods use this same folder.
            return DataManagerBase.GetDefaultDirectory();
        }
        #endregion Protected methods

        #region Private methods
        /// <summary>
        /// Reads the setting in one of three formats, chosen by the first character of the first
        /// entry: '{' for JSON, '&lt;' for XML, anything else for compact strings.
        /// </summary>
        private void loadMapsFromAppConfig()
        {
            string methodName = "::loadMapsFromAppConfig";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + methodName);

            try
            {
                // Cleared first, so each early return below leaves the list empty and a failure
                // part way keeps the maps read so far.
                _maps.Clear();
                StringCollection mapPropertiesList = Settings.Default.SettingMapProperties;
                if (null == mapPropertiesList)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                        className + methodName + ": mapPropertiesList == null");
                    return;
                }
                // An empty collection or an empty first entry stops the load, because the format
                // is taken from the first entry's first character.
                if ((0 >= mapPropertiesList.Count) || (0 >= mapPropertiesList[0].Length))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                        className + methodName + ": mapPropertiesList <= 0 || mapPropertiesList[0].Length <= 0");
                    return;
                }
                // Used only by the compact-string branch, where one map can span several entries.
                int offset = 0;

                #region JSON
                // Try JSON
                if ('{' == mapPropertiesList[0][0])
                {
                    // Every entry is read as JSON once the first entry starts with '{'. Each entry
                    // is an object that holds the map's data under the MapProperties.className
                    // key.
                    foreach (string mapString in mapPropertiesList)
                    {

                        // This decode and cast sit outside the inner try, so an exception here
                        // reaches the outer catch and ends the load for the remaining entries.
                        Hashtable hash = (Hashtable)Json.JsonDecode(mapString);
                        // An entry that decodes to null or to an empty object is traced and
                        // skipped.
                        if (null == hash || 0 >= hash.Count)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                className + methodName);
                            continue;
                        }

                        try
                        {
                            MapProperties mapProperties = new MapProperties();
                            mapProperties.FromHashtable((Hashtable)hash[MapProperties.className]);
                            _maps.Add(mapProperties);
                        }
                        catch (Exception exception)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                exception.ToString());
                            // A bad JSON entry is skipped, so the load goes on with the next
                            // entry.
                            continue;
                        }
                    }
                }
                #endregion
                #region XML
                // Try XML
                else if ('<' == mapPropertiesList[0][0])
                {
                    // Each entry is a separate XML document, read by MapProperties.ReadXml.
                    foreach (string mapString in mapPropertiesList)
                    {
                        try
                        {
                            StringReader stringReader = new StringReader(mapString);
                            using (XmlReader reader = XmlReader.Create(stringReader))
                            {
                                #region Read XML
                                MapProperties mapProperties = new MapProperties();
                                mapProperties.ReadXml(reader);
                                #endregion Read XML
                                #region Save properties
                                _maps.Add(mapProperties);
                                #endregion Save properties
                            }
                        }
                        catch (Exception exception)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                exception.ToString());
                            // Rethrown to the outer catch, so one bad XML entry stops the load,
                            // while maps added before it stay in the list.
                            throw exception;
                        }
                    }
                }
                #endregion
                #region Compact strings
                else
                {
                    // InitializeProperties reads the map that starts at offset and returns how
                    // many entries it used. For example, with 6 entries of 3 each, offset goes 0,
                    // 3, 6 and two maps are added.
                    while (offset < mapPropertiesList.Count)
                    {
                        try
                        {
                            MapProperties mapProperties = new MapProperties();
                            offset += mapProperties.InitializeProperties(mapPropertiesList, offset);
                            _maps.Add(mapProperties);
                        }
                        catch (Exception exception)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                                className + methodName + ": index=" + offset.ToString()
                                + ", exception: " + exception.ToString());
                            // Moving one entry on keeps the loop going after a failure; the rest
                            // of the broken map's entries are then tried as new starts.
                            offset += 1;    // skip to next item
                        }
                    }
                }
                #endregion
            }
            catch (Exception exception)
            {
                // Errors from the whole load end here, so no exception leaves this method.
                Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                    className + methodName + ": " + exception.ToString());
            }
        }
        /// <summary>
        /// Replaces the setting's entries with one Stringify string per map, in list order, which
        /// is the order loading restores.
        /// </summary>
        private bool saveMapsToAppConfig(IList<MapProperties> maps)
        {
            string methodName = "::saveMapsToAppConfig";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + methodName);

            try
            {
                #region Save list
                StringCollection mapPropertiesList = Settings.Default.SettingMapProperties;
                // With no collection to fill, nothing is written.
                if (null == mapPropertiesList)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                        className + methodName + ": mapPropertiesList == null");
                    return false;
                }
                // The emptied list is saved before the new entries go in, and the property is read
                // again after that save.
                mapPropertiesList.Clear();
                Settings.Default.Save();
                mapPropertiesList = Settings.Default.SettingMapProperties;
                #endregion
                foreach (MapProperties mapProperties in maps)
                {
                #region JSON
                #region Save to hash
                    // Save properties to a hashtable
                    string mapString = mapProperties.Stringify();

                #endregion
                #region Add to list
                    // add the properties to the property list
                    mapPropertiesList.Add(mapString);
                #endregion
                #endregion
                }
                // Assigning the collection back and saving makes the filled list the stored
                // setting.
                Settings.Default.SettingMapProperties = mapPropertiesList;
                Settings.Default.Save();
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                    className + methodName + ": " + exception.ToString());
            }
            // Returns false on every path, including success; the callers here ignore the value.
            return false;
        }
        /// <summary>
        /// Reads the maps file, where each non-empty line is one JSON object, and moves the maps
        /// over from the setting when the folder or file is missing.
        /// </summary>
        private void loadMapsFromFile()
        {
            string methodName = "::loadMapsFromFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10,
                className + methodName);

            try
            {
                #region Check folder
                // A missing folder or file leads to reading the setting and writing the file, so
                // the next load finds the file.
                string folderPath = GetDefaultDirectory();
                if (!Directory.Exists(folderPath))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                        className + methodName + ": directory not found: " + folderPath);
                    loadMapsFromAppConfig();
                    saveMapsToFile(_maps);
                    return;
                }
                #endregion
                #region Check file
                // The path is built by plain concatenation with a backslash; for example, folder F
                // and prefix P give F\Pmaps.
                string mapListFilePath = folderPath + @"\" + Prefix
                    + DEFAULT_MAP_LIST_FILE_NAME;
                if (!File.Exists(mapListFilePath))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                        className + methodName + ": file not found: " + mapListFilePath);
                    loadMapsFromAppConfig();
                    saveMapsToFile(_maps);
                    return;
                }
                #endregion
                // Cleared only once the file exists, so a read failure below leaves the list
                // empty.
                _maps.Clear();
                string mapList = File.ReadAllText(mapListFilePath);
                // Splitting on both CR and LF makes a CRLF file yield empty strings between lines.
                // For example, "a\r\nb\r\n" gives "a", "", "b", "", "", and the empty ones are
                // skipped below.
                string[] mapArray = mapList.Split(new char[] { '\r', '\n' });
                foreach (string maps in mapArray)
                {
                    if (string.IsNullOrEmpty(maps))
                    {
                        continue;
                    }
                    Hashtable hash = null;
                    try
                    {
                        // A line that fails to decode is traced and skipped, so the remaining
                        // lines still load.
                        hash = (Hashtable)Json.JsonDecode(maps);
                    }
                    catch (Exception exeption)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                            className + methodName + ": " + exeption.Message);
                        continue;   // May be empty line
                    }
                    if (null == hash || 0 >= hash.Count)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                            className + methodName);
                        continue;
                    }

                    try
                    {
                        MapProperties mapProperties = new MapProperties();
                        // The map's fields sit under the MapProperties.className key, the same
                        // wrapping the JSON branch of loadMapsFromAppConfig reads.
                        mapProperties.FromHashtable((Hashtable)hash[MapProperties.className]);
                        _maps.Add(mapProperties);
                    }
                    catch (Exception exception)
                    {
                        // A line that decodes but can't fill a map is traced, and the loop goes
                        // on.
                        Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                            exception.ToString());
                    }
                }
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, exception.ToString());
            }
        }
        /// <summary>
        /// Writes every map as one line to the maps file, creating the folder first when needed.
        /// </summary>
        private void saveMapsToFile(IList<MapProperties> maps)
        {
            string methodName = "::saveMapsToFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10,
                className + methodName);

            #region Check folder
            // GetDefaultDirectory is called outside any try, so an exception from it leaves this
            // method.
            string folderPath = GetDefaultDirectory();
                if (!Directory.Exists(folderPath))
                {
                    try
                    {
                        // If creating the folder fails, the maps go to the application setting
                        // instead.
                        Directory.CreateDirectory(folderPath);
                    }
                    catch (Exception exception)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                            className + methodName + ": "
                            + exception.Message + ": can't create directory: " + folderPath);
                        saveMapsToAppConfig(maps);
                        return;
                    }
                }
            #endregion
                try
                {
                    // One Stringify string per line via AppendLine, the layout that
                    // loadMapsFromFile splits on.
                    StringBuilder sb = new StringBuilder();
                    string jsonString;
                    foreach (MapProperties mapProperties in maps)
                    {
                    #region Save
                        jsonString = mapProperties.Stringify();
                        sb.AppendLine(jsonString);
                    }
                    string mapListFilePath = folderPath + @"\" + Prefix
                        + DEFAULT_MAP_LIST_FILE_NAME;
                    // Replaces the whole file, so an empty list writes an empty file.
                    File.WriteAllText(mapListFilePath, sb.ToString());
                    #endregion
                }
                catch (Exception exception)
                {
                    // Write errors are only traced. Unlike a failed folder creation, this path
                    // does not fall back to the setting.
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                        className + methodName + ": " + exception.Message);
                }
        }

        #endregion Private methods
    }
}
