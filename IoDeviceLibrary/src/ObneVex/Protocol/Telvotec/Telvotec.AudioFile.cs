using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ObneVex.Protocol.Telvotec
{
    [ComVisible(false)]
    public class AudioFile : RestApiBase
    {
        #region Field and properties

        /// <summary>
        /// The name of the file (unreliable)
        /// </summary>
        private string name;

        /// <summary>
        /// The name of the file (unreliable)
        /// </summary>
        public string Name
        {
            get { return name; }
            protected set
            {
                // The change event is raised only when the value actually differs, so setting the
                // same name twice notifies once.
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// The key of the file (used to play, record, or delete the file)
        /// </summary>
        private string key;

        /// <summary>
        /// The key of the file (used to play, record, or delete the file)
        /// </summary>
        public string Key
        {
            get { return key; }
            protected set
            {
                if (key != value)
                {
                    key = value;
                    OnPropertyChanged("Key");
                }
            }
        }

        /// <summary>
        /// The description of the file (unreliable)
        /// </summary>
        private string description;

        /// <summary>
        /// The description of the file (unreliable)
        /// </summary>
        public string Description
        {
            get { return description; }
            protected set
            {
                if (description != value)
                {
                    description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public AudioFile()
        {
            // Start every field as an empty string rather than null; each of these assignments
            // raises one change event.
            Name = string.Empty;
            Key = string.Empty;
            Description = string.Empty;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets the hash code for the AudioFile
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Built from the fields that equals compares, so equal files hash alike.
            return (Name ?? string.Empty).GetHashCode() ^ (Key ?? string.Empty).GetHashCode() ^ (Description ?? string.Empty).GetHashCode();
        }

        /// <summary>
        /// Checks if another AudioFile is equal to this one
        /// </summary>
        /// <param name="obj">Other object</param>
        /// <returns>Whether or not they are both equal</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            AudioFile b = obj as AudioFile;

            if (b == null)
            {
                return false;
            }

            // Equality is by value: two files are equal when Description, Key and Name all match
            // by ordinal string comparison.
            return equals(this, b);
        }

        /// <summary>
        /// Converts the AudioFile to a Hashtable
        /// </summary>
        /// <param name="hashtable">Destination</param>
        protected override void ToHashtable(Hashtable hashtable)
        {
            // Hashtable.Add throws if the key already exists, so the destination must not already
            // hold these keys.
            hashtable.Add("Name", Name);
            hashtable.Add("Key", Key);
            hashtable.Add("Description", Description);
        }

        /// <summary>
        /// Converts the Hashtable to a AudioFile
        /// </summary>
        /// <param name="entry">Database entry</param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            // This method is called once per entry; a null or non-string key falls through to the
            // default branch.
            string key = entry.Key as string;

            switch (key)
            {
                case "Name":
                    // A value that is not a string becomes null through the as-cast, and that null
                    // is stored as the name.
                    Name = entry.Value as string;
                    break;
                case "Key":
                    Key = entry.Value as string;
                    break;
                case "Description":
                    Description = entry.Value as string;
                    break;
                default:
                    // Unknown keys are only logged and otherwise ignored, so one odd entry does
                    // not stop the other fields from loading.
                    Console.WriteLine("AudioFile Error: unknown key: " + key);
                    break;
            }
        }
        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Checks if two AudioFiles are equal
        /// </summary>
        /// <param name="a">The first AudioFile to check</param>
        /// <param name="b">The second AudioFile to check</param>
        /// <returns>If the two are equal</returns>
        private bool equals(AudioFile a, AudioFile b)
        {
            if (a == null && b != null)
            {
                return false;
            }

            if (a != null && b == null)
            {
                return false;
            }

            // Both null counts as equal, although Equals never passes a null here.
            if (a == null && b == null)
            {
                return true;
            }

            if (a.Description != b.Description)
            {
                return false;
            }

            if (a.Key != b.Key)
            {
                return false;
            }

            if (a.Name != b.Name)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
