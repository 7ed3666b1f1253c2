using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using CommonLibrary.Protocol.XML;

namespace CommonLibrary.Protocol.JSON
{
    /// <summary>
    /// Base of the objects that read and write themselves as XML and as JSON. A subclass adds its
    /// fields to a hashtable (ToHashtable) and takes them back one entry at a time (FromHashtable).
    /// Stringify writes the fields wrapped in an object keyed by the class name,
    /// e.g. {"MapProperties":{...}}; ParseJson reads that form back.
    /// </summary>
    [ComVisible(false)]
    public abstract class JsonSerializableBase : XmlSerializableBase, IJsonSerializable
    {
        #region Constants
        private const string className = "JsonSerializableBase";
        #endregion

        #region Public methods - IJsonSerializable
        public virtual string Stringify()
        {
            string methodName = "::Stringify";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + methodName);

            Hashtable root = new Hashtable();
            root.Add(GetType().Name, ToHashtable());
            return Json.JsonEncode(root);
        }

        public virtual void ParseJson(string json)
        {
            string methodName = "::ParseJson";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + methodName);

            Hashtable root = Json.JsonDecode(json) as Hashtable;
            if (root == null)
            {
                throw new FormatException(className + methodName + ": not a JSON object: " + json);
            }
            // The fields are wrapped under the class name (as Stringify writes them); a bare
            // object of fields is read as it is.
            Hashtable fields = root[GetType().Name] as Hashtable;
            FromHashtable(fields ?? root);
        }

        public virtual Hashtable ToHashtable()
        {
            string methodName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + methodName);

            Hashtable hashtable = new Hashtable();
            ToHashtable(hashtable);
            return hashtable;
        }

        public virtual void FromHashtable(Hashtable hashtable)
        {
            string methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + methodName);

            if (hashtable == null)
            {
                throw new ArgumentNullException("hashtable", className + methodName);
            }
            foreach (DictionaryEntry entry in hashtable)
            {
                FromHashtable(entry);
            }
        }

        public virtual Type GetPropertyType(string name)
        {
            PropertyInfo property = GetType().GetProperty(name);
            return (property == null ? null : property.PropertyType);
        }

        public virtual object GetPropertyValue(string name)
        {
            PropertyInfo property = GetType().GetProperty(name);
            return (property == null ? null : property.GetValue(this, null));
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Adds this object's fields to the hashtable.
        /// </summary>
        protected abstract void ToHashtable(Hashtable hashtable);

        /// <summary>
        /// Takes one field back from a hashtable entry.
        /// </summary>
        protected abstract void FromHashtable(DictionaryEntry entry);
        #endregion
    }
}
