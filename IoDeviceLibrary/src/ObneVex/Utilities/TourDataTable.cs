/*
 * Holds the stops of a pan-tilt tour in a typed DataTable whose rows are TourDataRow objects, made
 * through the NewRowFromBuilder override so that every cast to TourDataRow holds. GetNewRow fills
 * each column with a default before a row is added, and both readers (XML attributes and JSON
 * hashtable) start from such a row and overwrite only the values they find. Both writers walk the
 * columns in constructor order and name each value by its column name. Adding or changing a row
 * passes through OnRowChanging and OnRowChanged, which raise the tour events after the base
 * DataTable events.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;

namespace ObneVex.Utilities
{
    /// <summary>
    /// The tour of a Telvotec pan-tilt device: one row a stop (enabled, pan and tilt angle, name,
    /// dwell in seconds, speed, zoom), in the column order of TourColumnsType. It tells its
    /// listeners before and after a row changes, and reads and writes itself as XML rows and as a
    /// JSON hashtable.
    /// </summary>
    [ComVisible(false)]
    public class TourDataTable : DataTable
    {
        /// <summary>
        /// Element name written for each row and the only element name ReadXml turns into a row.
        /// </summary>
        private const string XML_Row = "TourDataRow";
        /// <summary>
        /// Hashtable key under which ToHashtable stores, and FromHashtable expects, the ArrayList
        /// of row hashtables.
        /// </summary>
        private const string KEY_Rows = "Rows";

        public event EventHandler<TourDataRowChangeEventArgs> TourDataRowChanging;
        public event EventHandler<TourDataRowChangeEventArgs> TourDataRowChanged;

        /// <summary>
        /// Column names are the TourColumnsType member names, the same strings the TourDataRow
        /// properties index by, so renaming a member changes the XML attribute names and hashtable
        /// keys.
        /// </summary>
        public TourDataTable() : base("TourDataTable")
        {
            Columns.Add(TourColumnsType.Enabled.ToString(), typeof(bool));
            Columns.Add(TourColumnsType.Pan_Angle.ToString(), typeof(float));
            Columns.Add(TourColumnsType.Tilt_Angle.ToString(), typeof(float));
            Columns.Add(TourColumnsType.Name.ToString(), typeof(string));
            Columns.Add(TourColumnsType.Dwell.ToString(), typeof(int));
            Columns.Add(TourColumnsType.Speed.ToString(), typeof(float));
            Columns.Add(TourColumnsType.Zoom.ToString(), typeof(int));
        }

        public int TourCount
        {
            get { return Rows.Count; }
        }

        public TourDataRow this[int index]
        {
            get { return (TourDataRow)Rows[index]; }
        }

        /// <summary>
        /// The row is detached until Add; every column gets a value because the TourDataRow getters
        /// cast directly, and casting a DBNull column (e.g. to bool) throws InvalidCastException.
        /// </summary>
        public TourDataRow GetNewRow()
        {
            TourDataRow row = (TourDataRow)NewRow();
            row.Enabled = true;
            row.PanAngle = 0;
            row.TiltAngle = 0;
            row.Name = string.Empty;
            row.Dwell = 0;
            row.Speed = 0;
            row.Zoom = 0;
            return row;
        }

        /// <summary>
        /// Adding raises RowChanging and RowChanged with DataRowAction.Add, so the tour events fire
        /// for each added row.
        /// </summary>
        public void Add(TourDataRow row)
        {
            Rows.Add(row);
        }

        public void Remove(TourDataRow row)
        {
            Rows.Remove(row);
        }

        /// <summary>
        /// Writes one TourDataRow element a row (the caller writes the enclosing element).
        /// </summary>
        public new void WriteXml(XmlWriter writer)
        {
            foreach (TourDataRow row in Rows)
            {
                writer.WriteStartElement(XML_Row);
                foreach (DataColumn column in Columns)
                {
                    // Invariant culture keeps the text culture-neutral: a pan of 12.5 is written
                    // as "12.5", never "12,5", which matches the invariant parse in ReadXml.
                    writer.WriteAttributeString(column.ColumnName, Convert.ToString(row[column], CultureInfo.InvariantCulture));
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads the rows inside the element the reader stands on; the reader is left on that
        /// element's end.
        /// </summary>
        public new void ReadXml(XmlReader reader)
        {
            // An empty enclosing element has no rows; the reader stays on it.
            if (reader.IsEmptyElement)
            {
                return;
            }
            // The subtree reader is bounded by the current element; disposing it leaves the outer
            // reader on that element's end tag.
            using (XmlReader subtree = reader.ReadSubtree())
            {
                // This first Read lands on the enclosing element itself, so the loop visits only
                // its content; a TourDataRow element at any depth inside it becomes a row.
                subtree.Read();
                while (subtree.Read())
                {
                    if (subtree.NodeType == XmlNodeType.Element && subtree.Name == XML_Row)
                    {
                        TourDataRow row = GetNewRow();
                        foreach (DataColumn column in Columns)
                        {
                            string value = subtree.GetAttribute(column.ColumnName);
                            // A missing attribute keeps the GetNewRow default, so Dwell absent
                            // gives 0; text that does not convert (e.g. Dwell="abc") throws
                            // FormatException, and rows already added stay in the table.
                            if (value != null)
                            {
                                row[column] = Convert.ChangeType(value, column.DataType, CultureInfo.InvariantCulture);
                            }
                        }
                        // Rows are appended; existing rows are not cleared first.
                        Add(row);
                    }
                }
            }
        }

        public Hashtable ToHashtable()
        {
            ArrayList rows = new ArrayList();
            foreach (TourDataRow row in Rows)
            {
                Hashtable values = new Hashtable();
                foreach (DataColumn column in Columns)
                {
                    values.Add(column.ColumnName, row[column]);
                }
                rows.Add(values);
            }
            Hashtable hashtable = new Hashtable();
            hashtable.Add(KEY_Rows, rows);
            return hashtable;
        }

        public void FromHashtable(Hashtable hashtable)
        {
            // A missing "Rows" key, or a value that is not an ArrayList, adds nothing.
            ArrayList rows = hashtable[KEY_Rows] as ArrayList;
            if (rows == null)
            {
                return;
            }
            // Each element is cast to Hashtable; an element of any other type throws
            // InvalidCastException.
            foreach (Hashtable values in rows)
            {
                TourDataRow row = GetNewRow();
                foreach (DataColumn column in Columns)
                {
                    if (values.ContainsKey(column.ColumnName) && values[column.ColumnName] != null)
                    {
                        // ChangeType narrows decoded JSON numbers to the column type: a double
                        // 45.0 becomes the float 45, a whole number 10 becomes the int 10; a value
                        // too large for int throws OverflowException.
                        row[column] = Convert.ChangeType(values[column.ColumnName], column.DataType, CultureInfo.InvariantCulture);
                    }
                }
                Add(row);
            }
        }

        protected override Type GetRowType()
        {
            return typeof(TourDataRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new TourDataRow(builder);
        }

        protected override void OnRowChanging(DataRowChangeEventArgs e)
        {
            // The base DataTable handlers run before TourDataRowChanging.
            base.OnRowChanging(e);
            TourDataRowChanging?.Invoke(this, new TourDataRowChangeEventArgs((TourDataRow)e.Row, e.Action));
        }

        protected override void OnRowChanged(DataRowChangeEventArgs e)
        {
            base.OnRowChanged(e);
            TourDataRowChanged?.Invoke(this, new TourDataRowChangeEventArgs((TourDataRow)e.Row, e.Action));
        }
    }

    /// <summary>
    /// One stop of a tour.
    /// </summary>
    [ComVisible(false)]
    public class TourDataRow : DataRow
    {
        /// <summary>
        /// Created only through NewRowFromBuilder, never directly.
        /// </summary>
        protected internal TourDataRow(DataRowBuilder builder) : base(builder)
        {
        }

        public bool Enabled
        {
            get { return (bool)this[TourColumnsType.Enabled.ToString()]; }
            set { this[TourColumnsType.Enabled.ToString()] = value; }
        }

        public float PanAngle
        {
            get { return (float)this[TourColumnsType.Pan_Angle.ToString()]; }
            set { this[TourColumnsType.Pan_Angle.ToString()] = value; }
        }

        public float TiltAngle
        {
            get { return (float)this[TourColumnsType.Tilt_Angle.ToString()]; }
            set { this[TourColumnsType.Tilt_Angle.ToString()] = value; }
        }

        public string Name
        {
            get { return (string)this[TourColumnsType.Name.ToString()]; }
            set { this[TourColumnsType.Name.ToString()] = value; }
        }

        public int Dwell
        {
            get { return (int)this[TourColumnsType.Dwell.ToString()]; }
            set { this[TourColumnsType.Dwell.ToString()] = value; }
        }

        public float Speed
        {
            get { return (float)this[TourColumnsType.Speed.ToString()]; }
            set { this[TourColumnsType.Speed.ToString()] = value; }
        }

        public int Zoom
        {
            get { return (int)this[TourColumnsType.Zoom.ToString()]; }
            set { this[TourColumnsType.Zoom.ToString()] = value; }
        }
    }

    /// <summary>
    /// A tour row that is about to change or has changed, and how.
    /// </summary>
    [ComVisible(false)]
    public class TourDataRowChangeEventArgs : EventArgs
    {
        public TourDataRowChangeEventArgs(TourDataRow row, DataRowAction action)
        {
            Row = row;
            Action = action;
        }

        public TourDataRow Row { get; private set; }

        public DataRowAction Action { get; private set; }
    }
}
