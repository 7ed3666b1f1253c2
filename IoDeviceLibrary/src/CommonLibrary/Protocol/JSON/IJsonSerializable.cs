/*
 * Declares conversion to and from JSON text and Hashtable, and property type and value lookup by
 * name.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace CommonLibrary.Protocol.JSON
{
    [ComVisible(false)]
    public interface IJsonSerializable
    {
        string Stringify();
        void ParseJson(string json);
        Hashtable ToHashtable();
        void FromHashtable(Hashtable hashtable);
        Type GetPropertyType(string name);
        object GetPropertyValue(string name);
    }
}
