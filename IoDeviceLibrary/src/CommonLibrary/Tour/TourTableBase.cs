using System;
using System.Data;
using System.Diagnostics;
using System.Xml;

namespace CommonLibrary.Tour
{
    /// <summary>
    /// A table of tour points: the Enabled, Name and Dwell columns every tour has (in the order of
    /// TourTableBaseColumnsType), to which a derived table adds its own in Initialize. The derived
    /// table also names its row type (GetRowType, NewRowFromBuilder).
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public abstract class TourTableBase : DataTable
    {
        internal const string className = "TourTableBase";

        public const int DEFAULT_DWELL = 5;

        /// <summary>Name of the element that opens and closes each point in XML.</summary>
        public string ReadXmlEndElementName { get; set; }

        protected TourTableBase()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, className + "::TourTableBase");
            Initialize();
        }

        /// <summary>Adds a new point with its default values and returns it.</summary>
        public TourPointBase AddTourPoint()
        {
            TourPointBase point = (TourPointBase)NewRow();
            point.InitializePoint();
            Rows.Add(point);
            return point;
        }

        /// <summary>Reads one point, the reader standing on its opening element.</summary>
        public virtual void ReadXml(XmlReader reader, string endElementName)
        {
            TourPointBase point = (TourPointBase)NewRow();
            point.InitializePoint();
            point.ReadXml(reader, reader.Name);
            Rows.Add(point);
        }

        protected virtual void Initialize()
        {
            Columns.Add(CreateColumn(TourTableBaseColumnsType.Enabled.ToString(), typeof(bool), true));
            Columns.Add(CreateColumn(TourTableBaseColumnsType.Name.ToString(), typeof(string), string.Empty));
            Columns.Add(CreateColumn(TourTableBaseColumnsType.Dwell.ToString(), typeof(int), DEFAULT_DWELL));
        }

        protected virtual DataColumn CreateColumn(string tourColumn, Type dataType, object defaultValue)
        {
            DataColumn column = new DataColumn(tourColumn, dataType);
            column.DefaultValue = defaultValue;
            SetCommonDataColumnProperties(column);
            return column;
        }

        protected void SetCommonDataColumnProperties(DataColumn column)
        {
            column.AllowDBNull = false;
        }
    }
}
