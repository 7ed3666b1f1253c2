/*
 * Marks protocol data objects that can be cloned, compared with one another and rendered as text.
 */
using CommonLibrary.Protocol.JSON;
using System;
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Common
{
    [ComVisible(false)]
    public interface ITelvotecDto : ICloneable, IEquatable<ITelvotecDto>
    {
        string ToString();
    }
}
