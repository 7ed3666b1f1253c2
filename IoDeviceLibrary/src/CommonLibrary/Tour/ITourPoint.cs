/*
 * Defines one tour entry with a name, an enabled flag and a dwell value, and makes it readable and
 * writable as both XML and JSON.
 */
using CommonLibrary.Protocol.JSON;
using System.Xml.Serialization;

namespace CommonLibrary.Tour
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface ITourPoint : IXmlSerializable, IJsonSerializable
    {
        string Name { get; set; }
        bool Enabled { get; set; }
        int Dwell { get; set; }
    }
}
