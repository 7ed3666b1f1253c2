/*
 * Holds a tour of pan/tilt positions as typed DataTable rows. PositionTourTable appends float Pan
 * Angle, float Tilt Angle and int Speed columns to the base tour columns and creates
 * PositionTourPoint rows. Those rows read and write the added columns by fixed index. Each point
 * writes its three values as XML elements after the base fields, reads them back by element name,
 * and copies them to and from a Hashtable. The table clears its rows before reading and wraps
 * every row in its own element when writing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;

namespace PanTiltLibrary.Tour
{
    /// <summary>
    /// Row type for PositionTourTable. A point is built only through a DataRowBuilder, and its
    /// typed properties go through the base row indexer.
    /// </summary>
    [ComVisible(false)]
    public class PositionTourPoint : CommonLibrary.Tour.TourPointBase
    {
        internal const string className = "PositionTourPoint";

        /// <summary>
        /// These defaults serve both as starting values in Initialize and as column defaults in
        /// PositionTourTable. Speed is shown as a percentage in its column caption, so 100 is the
        /// full value.
        /// </summary>
        public const int DEFAULT_SPEED = 100;
        public const int DEFAULT_PAN_ANGLE = 0;
        public const int DEFAULT_TILT_ANGLE = 0;

        /// <summary>
        /// Positions of the three values inside the row, assigned in InitializeColumnIndexes.
        /// </summary>
        protected int PanAngleIndex
        {
            get;
            set;
        }
        protected int TiltAngleIndex
        {
            get;
            set;
        }
        protected int SpeedIndex
        {
            get ;
            set;
        }

        /// <summary>
        /// Element and key names for the three values, shared by ReadXml, WriteXml, ToHashtable and
        /// FromHashtable.
        /// </summary>
        public new const string XML_PanAngle = "PanAngle";
        public new const string XML_TiltAngle = "TiltAngle";
        public new const string XML_Speed = "Speed";

        /// <summary>
        /// The getter unboxes the stored cell as a float, which matches the float column the table
        /// creates. A DBNull cell would throw InvalidCastException.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [XmlElement(XML_PanAngle, IsNullable = false)]
        public float PanAngle
        {
            get
            {
                return (float)base[PanAngleIndex];
            }
            set
            {
                base[PanAngleIndex] = value;
            }
        } 

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [XmlElement(XML_TiltAngle, IsNullable = false)]
        public float TiltAngle
        {
            get
            {
                return (float)base[TiltAngleIndex];
            }
            set
            {
                base[TiltAngleIndex] = value;
            }
        } 

        /// <summary>
        /// Unboxed as int, matching the int column that the table creates for Speed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [XmlElement(XML_Speed, IsNullable = false)]
        public int Speed
        {
            get
            {
                return (int)base[SpeedIndex];
            }
            set
            {
                base[SpeedIndex] = value;
            }
        } 

        /// <summary>
        /// Internal, so points come from PositionTourTable.NewRowFromBuilder. The class name is
        /// recorded as ReadXmlEndElementName.
        /// </summary>
        internal PositionTourPoint(DataRowBuilder builder) :
            base(builder)
        {
            string strMethodName = className + "::PositionTourPoint";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            ReadXmlEndElementName = className;
        }


        public override string ToString()
        {
            string strMethodName = className + "::ToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            // Joins six fields with commas, for example "True,Home,5,10.5,-3,100" for an enabled
            // point named Home with a dwell of 5, pan 10.5, tilt -3 and speed 100.
            return Enabled.ToString() + "," +
                Name + "," +
                Dwell.ToString() + "," +
                PanAngle.ToString() + "," +
                TiltAngle.ToString() + "," +
                Speed.ToString();
        }

        /// <summary>
        /// Reads child elements until the end tag named endElementName. Each known value is set by
        /// element name, so their order does not matter. Any other element goes to the one-argument
        /// ReadXml overload.
        /// </summary>
        public override void ReadXml(XmlReader reader, string endElementName)
        {
            string strMethodName = className + "::ReadXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            try
            {
                // MoveToContent skips leading whitespace, comments and similar non-content nodes
                // before the loop starts reading.
                reader.MoveToContent();

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string subelementValue = String.Empty;

                        switch (reader.Name)
                        {
                            case (XML_PanAngle):
                                {
                                    subelementValue = GetXmlText(reader);

                                    // float.Parse throws FormatException on text that is not a
                                    // number; the catch below logs it and passes it on.
                                    PanAngle = float.Parse(subelementValue);

                                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_VERBOSE, strMethodName + ": " + reader.Name + ": " + subelementValue);
                                }
                                break;
                            case (XML_TiltAngle):
                                {
                                    subelementValue = GetXmlText(reader);

                                    TiltAngle = float.Parse(subelementValue);

                                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_VERBOSE, strMethodName + ": " + reader.Name + ": " + subelementValue);
                                }
                                break;
                            case (XML_Speed):
                                {
                                    subelementValue = GetXmlText(reader);

                                    // Speed must be a whole number: text such as "12.5" makes
                                    // int.Parse throw FormatException.
                                    Speed = int.Parse(subelementValue);

                                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_VERBOSE, strMethodName + ": " + reader.Name + ": " + Name);
                                }
                                break;
                            default:
                                {
                                    ReadXml(reader);
                                }
                                break;
                        }
                    }
                    else if ((reader.NodeType == XmlNodeType.EndElement) &&
                              (reader.Name == endElementName))
                    {
                        break;
                    }
                }
            }
            catch (Exception excpt)
            {
                // The full exception is logged, then thrown again so callers still see the
                // failure.
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_ERROR, excpt.ToString());

                throw excpt;
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            string strMethodName = className + "::WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            // Base fields are written first, then pan, tilt and speed. Their ToString text is what
            // ReadXml later parses with float.Parse and int.Parse.
            base.WriteXml(writer);

            WriteString(writer, XML_PanAngle, PanAngle.ToString());
            WriteString(writer, XML_TiltAngle, TiltAngle.ToString());
            WriteString(writer, XML_Speed, Speed.ToString());
        }

        protected override void InitializeColumnIndexes()
        {
            string strMethodName = className + "::InitializeColumnIndexes";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.InitializeColumnIndexes();

            // Indexes 3, 4 and 5 must match the positions at which PositionTourTable.Initialize
            // appends Pan Angle, Tilt Angle and Speed after the base columns. Adding a base column
            // would shift them.
            PanAngleIndex = 3;
            TiltAngleIndex = 4;
            SpeedIndex = 5;
        }

        protected override void Initialize()
        {
            string strMethodName = className + "::InitializeRow";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            // Base defaults are applied first. Then pan 0, tilt 0 and speed 100 are set, with the
            // int constants converted to float for the angles.
            base.Initialize();

            PanAngle = DEFAULT_PAN_ANGLE;
            TiltAngle = DEFAULT_TILT_ANGLE;
            Speed = DEFAULT_SPEED;
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            string strMethodName = className + "::ToHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            // Hashtable.Add throws ArgumentException if a key already exists, so these three keys
            // must not also be added by the base. The values are boxed as float, float and int.
            base.ToHashtable(hashtable);

            hashtable.Add(XML_PanAngle, PanAngle);
            hashtable.Add(XML_TiltAngle, TiltAngle);
            hashtable.Add(XML_Speed, Speed);
        }

        /// <summary>
        /// Handles one entry per call: the three known keys set values, and any other key goes to
        /// the base. Each value must arrive as a boxed double, because unboxing a float or int this
        /// way throws InvalidCastException. Speed truncates toward zero, so 75.9 becomes 75.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string strMethodName = className + "::FromHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            string name = (string)entry.Key;

            switch (name)
            {
                case (XML_PanAngle):
                    {
                        PanAngle = (float)(double)entry.Value;
                    }
                    break;
                case (XML_TiltAngle):
                    {
                        TiltAngle = (float)(double)entry.Value;
                    }
                    break;
                case (XML_Speed): 
                    {
                        Speed = (int)(double)entry.Value;
                    }
                    break;
                default:
                    {
                        base.FromHashtable(entry);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Table of position points. It adds three columns on top of the base tour columns and makes
    /// the table create PositionTourPoint rows.
    /// </summary>
    [ComVisible(false)]
    public class PositionTourTable : CommonLibrary.Tour.TourTableBase
    {
        internal const string className = "PositionTourTable";

        public PositionTourTable()
        {
            string strMethodName = className + "::PositionTourTable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            // WriteXml uses this as the element name that wraps each row.
            ReadXmlEndElementName = className;
        }

        /// <summary>
        /// Rows is emptied first, so reading replaces the existing points rather than adding to
        /// them. Every element then goes to the base ReadXml until the end tag named
        /// endElementName, since the switch has only a default branch.
        /// </summary>
        public override void ReadXml(XmlReader reader, String endElementName)
        {
            string strMethodName = className + "::ReadXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            try
            {
                Rows.Clear();

                reader.MoveToContent();

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string value = reader.Name;

                        switch (value)
                        {
                            default:
                                {
                                    base.ReadXml(reader, endElementName);
                                }
                                break;
                        }
                    }
                    else if ((reader.NodeType == XmlNodeType.EndElement) &&
                              (reader.Name == endElementName))
                    {
                        break;
                    }
                }
            }
            catch (Exception excpt)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_ERROR, excpt.ToString());

                throw excpt;
            }
        }

        /// <summary>
        /// Writes one element per row, named by ReadXmlEndElementName, and lets the row write its
        /// fields inside it. An empty table writes nothing. The foreach casts each row to
        /// ITourPoint, so a row that does not implement it throws InvalidCastException.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            string strMethodName = className + "::WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            foreach (CommonLibrary.Tour.ITourPoint row in Rows)
            {
                writer.WriteStartElement(this.ReadXmlEndElementName);

                row.WriteXml(writer);

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Together with NewRowFromBuilder, this makes the table produce PositionTourPoint rows,
        /// which the typed properties and WriteXml rely on.
        /// </summary>
        protected override Type GetRowType()
        {
            string strMethodName = className + "::GetRowType";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            return typeof(PositionTourPoint);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            string strMethodName = className + "::GetRowType";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            return new PositionTourPoint(builder);
        }

        protected override void Initialize()
        {
            string strMethodName = className + "::InitializeColumns";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            // Columns are appended after the base columns in the order pan, tilt, speed. That
            // order must stay as it is, because PositionTourPoint reads them at indexes 3, 4 and
            // 5.
            base.Initialize();

            Columns.Add(
                CreateColumn(
                    PositionTourTableColumnsType.Pan_Angle.ToString(),
                    typeof(float),
                    PositionTourPoint.DEFAULT_PAN_ANGLE));

            Columns.Add(
                CreateColumn(
                    PositionTourTableColumnsType.Tilt_Angle.ToString(),
                    typeof(float),
                    PositionTourPoint.DEFAULT_TILT_ANGLE));

            Columns.Add(
                CreateColumn(
                    PositionTourTableColumnsType.Speed.ToString(),
                    typeof(int),
                    PositionTourPoint.DEFAULT_SPEED));
        }

        protected override DataColumn CreateColumn(string tourColumn, Type dataType, object defaultValue)
        {
            string strMethodName = className + "::CreateColumn";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            // Underscores become spaces, so Pan_Angle becomes "Pan Angle".
            string columnName = tourColumn.ToString().Replace('_', ' ');

            // Units are appended to some names: Dwell becomes "Dwell (sec)" and Speed becomes
            // "Speed (%)". The angle columns keep their names unchanged.
            if (tourColumn == CommonLibrary.Tour.TourTableBaseColumnsType.Dwell.ToString())
            {
                columnName += " (sec)";
            }
            else if (tourColumn == PositionTourTableColumnsType.Pan_Angle.ToString() ||
                      tourColumn == PositionTourTableColumnsType.Tilt_Angle.ToString())
            {
            }
            else if (tourColumn == PositionTourTableColumnsType.Speed.ToString())
            {
                columnName += " (%)";
            }

            DataColumn column = new DataColumn(columnName, dataType);

            // The caption equals the column name, so the unit suffix appears in the caption too.
            column.Caption = columnName;

            // DefaultValue fills new rows, giving 0, 0 and 100 for the three added columns.
            column.DefaultValue = defaultValue;

            SetCommonDataColumnProperties(column);

            return column;
        }
    }
}
