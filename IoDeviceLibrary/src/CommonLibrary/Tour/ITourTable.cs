/*
 * Defines an index-addressed collection of tour points that can be written as XML or JSON and
 * raises paired changing and changed events, both carrying TourPointChangeEventArgs.
 */
using CommonLibrary.Protocol.JSON;
using System;
using System.Data;
using System.Xml.Serialization;

namespace CommonLibrary.Tour
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface ITourTable : IXmlSerializable, IJsonSerializable
    {
        event EventHandler<TourPointChangeEventArgs> TourPointChanging;
        event EventHandler<TourPointChangeEventArgs> TourPointChanged;
        int Count { get; }
        ITourPoint this[int idx] { get; }
        void AddTourPoint(ITourPoint tourPoint);
        void RemoveTourPoint(int index);
        DataRow GetNewTourPoint();
        void Clear();
    }
}
