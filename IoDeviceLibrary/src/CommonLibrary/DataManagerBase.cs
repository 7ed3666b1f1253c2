/*
 * Keeps a part's named settings in a locked in-memory dictionary and moves them to and from a JSON
 * file, converting values on the way in and out. Derived classes read and write through GetSetting
 * and SetSetting. SetSetting raises PropertyChanged for one name, while Reset and Import raise it
 * once with an empty name for all of them. readFile replaces the whole dictionary from a decoded
 * JSON object, and writeFile snapshots it under the lock before encoding, so file I/O and events
 * happen outside the lock. Values loaded from a file keep whatever types the decoder produced and
 * are converted to the requested type on every read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary
{
    /// <summary>
    /// Base of the settings singletons (each part's DataManager). The settings are named values
    /// kept in one JSON file per store in the user's local data folder; a value that was never
    /// set reads as the default its property gives. Setting a value raises PropertyChanged with
    /// the setting's name; Save writes the store, Load reads it back.
    /// </summary>
    [ComVisible(false)]
    public abstract class DataManagerBase : IDataManager
    {
        #region Constants
        private const string className = "DataManagerBase";
        /// <summary>
        /// Folder name used when GetEntryAssembly returns null, as it can when the library is
        /// loaded from an unmanaged host.
        /// </summary>
        private const string DEFAULT_DIRECTORY_NAME = "IoDeviceLibrary";
        private const string STORE_FILE_EXTENSION = ".settings.json";
        #endregion

        #region Private data
        /// <summary>
        /// Keyed by setting name. A value is either what SetSetting stored or the raw decoded JSON
        /// value after a load, which is why GetSetting converts on each read.
        /// </summary>
        private readonly Dictionary<string, object> settings = new Dictionary<string, object>();
        /// <summary>
        /// Guards every access to settings. Events are raised only after the lock is released, so a
        /// handler that reads a setting cannot deadlock.
        /// </summary>
        private readonly object settingsLock = new object();
        private string prefix = string.Empty;
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Construction
        /// <param name="storeName">Name of the store, the file name of the settings.</param>
        protected DataManagerBase(string storeName)
        {
            StoreName = storeName;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Name of the store (the settings file name without extension).
        /// </summary>
        public string StoreName { get; private set; }

        /// <summary>
        /// Prefix of the per-user data file names kept in the default directory.
        /// </summary>
        public virtual string Prefix
        {
            get { return prefix; }
            // Null becomes the empty string, so the getter never returns null.
            set { prefix = (value ?? string.Empty); }
        }

        /// <summary>
        /// Full path of the settings file.
        /// </summary>
        public string StorePath
        {
            // Recomputed on each access. For example, store "Audio" under entry assembly "App"
            // gives <local app data>\App\Audio.settings.json.
            get { return Path.Combine(GetDefaultDirectory(), StoreName + STORE_FILE_EXTENSION); }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// The user's local application data folder for this program.
        /// </summary>
        public static string GetDefaultDirectory()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            string name = (entryAssembly == null ? DEFAULT_DIRECTORY_NAME : entryAssembly.GetName().Name);
            return Path.Combine(folder, name);
        }

        public virtual void Load()
        {
            string methodName = "::Load";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + methodName + ": " + StoreName);

            // A missing file leaves the current settings untouched. A file that fails to read is
            // traced by readFile, and its false result is ignored here, so Load never throws for
            // bad content.
            if (File.Exists(StorePath))
            {
                readFile(StorePath);
            }
        }

        public virtual void Save()
        {
            string methodName = "::Save";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + methodName + ": " + StoreName);

            writeFile(StorePath);
        }

        /// <summary>
        /// Returns every setting to its default and saves the store.
        /// </summary>
        public virtual void Reset()
        {
            string methodName = "::Reset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + methodName + ": " + StoreName);

            lock (settingsLock)
            {
                // An empty dictionary makes every getter fall back to its default.
                settings.Clear();
            }
            // Writes an empty JSON object, so the defaults also hold after the next Load.
            Save();
            // An empty property name tells PropertyChanged listeners that every property may have
            // changed.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// The store has a single format, so an upgrade reads the stored settings again.
        /// </summary>
        public virtual void Upgrade()
        {
            string methodName = "::Upgrade";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + methodName + ": " + StoreName);

            Load();
        }

        /// <summary>
        /// Reads the settings from the file and saves them to the store.
        /// </summary>
        public virtual void Import(string path)
        {
            string methodName = "::Import";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + methodName + ": " + path);

            // Unlike Load, a bad file is an error here. readFile clears the settings only after
            // the text has decoded to an object, so a file that is not a JSON object leaves the
            // current settings as they were.
            if (!readFile(path))
            {
                throw new FormatException(className + methodName + ": not a settings file: " + path);
            }
            // Copies the imported values into the store file, so they survive the next Load.
            Save();
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Writes the current settings to the file.
        /// </summary>
        public virtual void Export(string path)
        {
            string methodName = "::Export";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + methodName + ": " + path);

            writeFile(path);
        }

        public virtual void Dispose()
        {
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// The setting's value, or defaultValue when it was never set (or can't be read as T).
        /// </summary>
        protected T GetSetting<T>(string name, T defaultValue)
        {
            object value;
            lock (settingsLock)
            {
                // A name that was never set returns defaultValue as is, with no conversion.
                if (!settings.TryGetValue(name, out value))
                {
                    return defaultValue;
                }
            }
            try
            {
                // Conversion runs outside the lock on the captured value.
                return (T)convert(value, typeof(T));
            }
            catch (Exception exception)
            {
                // The stored value is kept after a failed conversion, so every later read fails
                // the same way and returns the default until SetSetting replaces it.
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EVENT_WARNING,
                    className + "::GetSetting: " + name + ": " + exception.Message);
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the setting; raises PropertyChanged with its name when the value differs.
        /// </summary>
        protected void SetSetting<T>(string name, T value)
        {
            bool changed;
            lock (settingsLock)
            {
                object oldValue;
                // Boxed equality decides the change, so storing 5 over a stored 5 raises nothing.
                // A StringCollection always counts as changed because its Equals compares
                // references, and the same collection set again after an edit would otherwise look
                // unchanged.
                changed = !settings.TryGetValue(name, out oldValue) || !object.Equals(oldValue, value)
                    || (value is StringCollection);
                // The value is stored by reference and unconverted. A later edit to a mutable
                // object shows through GetSetting without an event.
                settings[name] = value;
            }
            if (changed)
            {
                OnPropertyChanged(name);
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first keeps a subscriber that leaves between the null check and
            // the call from causing a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Private methods
        private bool readFile(string path)
        {
            string methodName = "::readFile";
            try
            {
                // A decode result that is not a Hashtable, such as a JSON array, a number or null,
                // becomes null through the as cast.
                Hashtable table = Json.JsonDecode(File.ReadAllText(path)) as Hashtable;
                if (table == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_ERROR,
                        className + methodName + ": not a settings file: " + path);
                    return false;
                }
                lock (settingsLock)
                {
                    // Clearing before copying returns any name missing from the file to its
                    // default.
                    settings.Clear();
                    foreach (DictionaryEntry entry in table)
                    {
                        settings[(string)entry.Key] = entry.Value;
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_ERROR,
                    className + methodName + ": " + path + ": " + exception.Message);
                return false;
            }
        }

        private void writeFile(string path)
        {
            // Values are converted for JSON while the lock is held, so the encoded snapshot
            // matches a single moment of the dictionary.
            Hashtable table = new Hashtable();
            lock (settingsLock)
            {
                foreach (KeyValuePair<string, object> setting in settings)
                {
                    table[setting.Key] = toJsonValue(setting.Value);
                }
            }
            string directory = Path.GetDirectoryName(path);
            // Creates the per-user folder on first save. A bare file name has no directory part
            // and is written relative to the current directory.
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // Write failures are not caught here; they reach the caller of Save, Export, Reset or
            // Import.
            File.WriteAllText(path, Json.JsonEncode(table));
        }

        /// <summary>
        /// Turns values that JSON cannot hold directly into strings or hashtables. These are the
        /// same forms that convert reads back.
        /// </summary>
        private static object toJsonValue(object value)
        {
            if (value is IJsonSerializable)
            {
                return ((IJsonSerializable)value).ToHashtable();
            }
            if (value is TimeSpan)
            {
                // The "c" format gives, for example, 1 day 2:03:04 as "1.02:03:04", which
                // TimeSpan.Parse reads back.
                return ((TimeSpan)value).ToString("c", CultureInfo.InvariantCulture);
            }
            if (value is DateTime)
            {
                // The round-trip "o" format keeps the DateTime's Kind, matching the RoundtripKind
                // parse in convert.
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>
        /// Checks run in order. A value that already has the target type returns unchanged, and
        /// only then are enums, collections, times and serializable objects tried. Any exception
        /// falls through to GetSetting's default.
        /// </summary>
        private static object convert(object value, Type type)
        {
            if (value == null)
            {
                if (type.IsValueType)
                {
                    // A null cannot become a value type, so an int setting stored as null reads as
                    // its default.
                    throw new InvalidCastException("null");
                }
                return null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                // A string is parsed by enum member name. A number is widened to long first, so
                // 2.0 selects the member with value 2.
                return (value is string)
                    ? Enum.Parse(type, (string)value)
                    : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (type == typeof(StringCollection))
            {
                StringCollection collection = new StringCollection();
                // Any enumerable is accepted, including a string, where "ab" becomes {"a", "b"}. A
                // non-enumerable value throws InvalidCastException.
                foreach (object item in (IEnumerable)value)
                {
                    collection.Add(item == null ? null : item.ToString());
                }
                return collection;
            }
            if (type == typeof(TimeSpan))
            {
                return TimeSpan.Parse(value.ToString(), CultureInfo.InvariantCulture);
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if (typeof(IJsonSerializable).IsAssignableFrom(type) && (value is Hashtable))
            {
                // Activator.CreateInstance needs a public parameterless constructor on the type;
                // without one it throws and the default is used.
                IJsonSerializable serializable = (IJsonSerializable)Activator.CreateInstance(type);
                serializable.FromHashtable((Hashtable)value);
                return serializable;
            }
            // Fallback for numbers and other convertible values. For example, a double 3.0 becomes
            // the int 3, while a long beyond the int range throws an OverflowException.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
