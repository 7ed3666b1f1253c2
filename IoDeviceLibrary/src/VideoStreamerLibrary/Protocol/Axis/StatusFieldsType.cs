/*--------------------------------------------------------------------*/
namespace VideoStreamerLibrary.Protocol.Axis
{
    using System.Diagnostics;
    using System.Collections;
/*--------------------------------------------------------------------*/
    /// <summary>
    /// Axis Status Fields: the StatusType bits the media control reports.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class StatusFieldsType : IStatusFieldsType
    {
        private const string    className                       = "StatusFieldsType";

        /// <summary>
        /// The Status that a new record starts with, and the value GetDifferences compares against
        /// when it is given null.
        /// </summary>
        public const int                    DefaultStatus           = 0;

        public int                          Status
        {
          get   ;

          set   ;
        }
/*--------------------------------------------------------------------*/
        public StatusFieldsType()
            :   base()
        {
            string  func = "::" + "StatusFieldsType";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + func);

            this.Status             =                                        DefaultStatus;
        }
/*--------------------------------------------------------------------*/
        public Hashtable GetDifferences(StatusFieldsType data)
        {
            // Keyed by property name, holding this record's value when it differs; null data is
            // compared with the defaults.
            string          func            = "::" + "GetDifferences";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + func);

            // A new table is made on each call, so callers can keep or change it.
            Hashtable       retVal  =       new    Hashtable();

            if (data == null)
            {
                data = new StatusFieldsType();
            }

            if (this.Status             !=      data.Status           )
            {
                // With this.Status 5 and a default record, the table holds one entry, "Status" =
                // 5; equal values give an empty table, never null.
                retVal.Add("Status",            this.Status           );
            }

            return retVal;
        }
    }
}
/*--------------------------------------------------------------------*/
