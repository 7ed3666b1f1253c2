using System.Runtime.InteropServices;

namespace CommonLibrary.Protocol.JSON
{
    /// <summary>
    /// JSON persistence contract of a type T (the type that implements it).
    /// </summary>
    [ComVisible(false)]
    public interface IJsonSerializable<T> : IJsonSerializable
    {
    }
}
