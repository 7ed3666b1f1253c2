/*--------------------------------------------------------------------*/
namespace VideoStreamerLibrary.Protocol.Axis
{
    using System;
    using System.Diagnostics;
    using System.Collections;
/*--------------------------------------------------------------------*/
    [System.Runtime.InteropServices.ComVisible(false)]
    public class PtzFieldsType
    {
        /// <summary>
        /// Joined with each method name to form the text of the verbose trace events, for example
        /// PtzFieldsType::Equals.
        /// </summary>
        private const string className = "PtzFieldsType";

        /// <summary>
        /// The default URL is an empty string, not null; equals, GetHashCode and GetDifferences
        /// treat null and the empty string as different values.
        /// </summary>
        public const string                 DefaultPTZControlURL    = "";
        public const bool                   DefaultEnableJoystick   = false;
        public const bool                   DefaultEnableAreaZoom   = false;
        public const bool                   DefaultOneClickZoom     = false;

        public string                       PTZControlURL
        {
          get   ; 

          set   ;
        }

        public bool                         EnableJoystick
        {
          get   ; 

          set   ;
        }

        public bool                         EnableAreaZoom
        {
          get   ; 

          set   ;
        }

        public bool                         OneClickZoom
        {
          get   ; 

          set   ;
        }
/*--------------------------------------------------------------------*/
        public PtzFieldsType()
            :   base()
        {
            string  func = "::" + "PtzFieldsType";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + func);
            
            this.PTZControlURL      =                                        DefaultPTZControlURL ;

            this.EnableJoystick     =                                        DefaultEnableJoystick;

            this.EnableAreaZoom     =                                        DefaultEnableAreaZoom;

            this.OneClickZoom       =                                        DefaultOneClickZoom  ;

        }

        /// <summary>
        /// Stores the four arguments exactly as given, with no checks, so PTZControlURL may end up
        /// null.
        /// </summary>
        public PtzFieldsType(string pTZControlURL, bool enableJoystick, bool enableAreaZoom, bool oneClickZoom)
            :   base()
        {
            string  func = "::" + "PtzFieldsType(String, Boolean, Boolean, Boolean)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + func);
            
            this.PTZControlURL      =                                        pTZControlURL        ;

            this.EnableJoystick     =                                        enableJoystick       ;

            this.EnableAreaZoom     =                                        enableAreaZoom       ;

            this.OneClickZoom       =                                        oneClickZoom         ;

        }
/*--------------------------------------------------------------------*/
        public override bool Equals(object obj) 
        {            
            string          func            = "::" + "Equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + func);
           
            if (obj == null)
            {
                return false;
            }
            else
            {
                // The as cast accepts this class and any subclass, and objects of other types give
                // false instead of throwing.
                PtzFieldsType   axis = obj as PtzFieldsType;
                            
                if (axis == null)
                    return false;
                else
                    return equals(this, axis);
            }
        }

        /// <summary>
        /// Typed overload that skips the cast; because it is virtual, a subclass can override it to
        /// compare more fields.
        /// </summary>
        public virtual bool Equals(PtzFieldsType value)
        {            
            string          func            = "::" + "Equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + func);
          
            if (value == null)
                return false;
            else
            {
                return equals(this, value);
            }
        }
/*--------------------------------------------------------------------*/
        public override int GetHashCode() 
        {              
            string          func            = "::" + "GetHashCode";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + func);
            
            // unchecked lets the multiply-and-add wrap around instead of throwing if overflow
            // checking is enabled for the build.
            unchecked
            {
                int hash = 17;
                // A null URL contributes 0, so hashing never throws; the string hash depends on
                // the contents, which matches the by-value comparison in equals. With a null URL
                // and all three flags false: 17*31 = 527, 527*31 = 16337, 16337*31 = 506447,
                // 506447*31 = 15699857.
                hash = hash * 31 + (this.PTZControlURL == null ? 0 : this.PTZControlURL.GetHashCode());
                // Each flag contributes 0 for false and 1 for true. Because all four properties
                // are settable, changing one after the object is used as a hash key changes its
                // hash.
                hash = hash * 31 + this.EnableJoystick.GetHashCode();
                hash = hash * 31 + this.EnableAreaZoom.GetHashCode();
                hash = hash * 31 + this.OneClickZoom.GetHashCode();
                return hash;
            }
        }
/*--------------------------------------------------------------------*/        
        public Hashtable GetDifferences(PtzFieldsType data)
        {
            string          func            = "::" + "GetDifferences";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + func);
           
            // Keys are property names and values are this object's values; an empty table means no
            // differences, and each key is added at most once.
            Hashtable       retVal  =       new    Hashtable();

            // A null argument stands for an instance holding the defaults, so the result then
            // lists the fields of this object that differ from the defaults.
            if (data == null)
            {
                data = new PtzFieldsType();
            }

            // The string != operator compares contents ordinally, not references; a null URL
            // compared with the default empty string is reported under "PTZControlURL" with a null
            // value.
            if (this.PTZControlURL      !=      data.PTZControlURL   )
            {
                retVal.Add("PTZControlURL",     this.PTZControlURL   );
            }

            if (this.EnableJoystick     !=      data.EnableJoystick  )
            {
                retVal.Add("EnableJoystick",    this.EnableJoystick  );
            }

            if (this.EnableAreaZoom     !=      data.EnableAreaZoom  )
            {
                retVal.Add("EnableAreaZoom",    this.EnableAreaZoom  );
            }

            if (this.OneClickZoom       !=      data.OneClickZoom    )
            {
                retVal.Add("OneClickZoom",      this.OneClickZoom    );
            }

            return retVal;
        }
/*--------------------------------------------------------------------*/
        private bool equals(PtzFieldsType a, PtzFieldsType b)
        {
            string          func            = "::" + "equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + func);
            
            if ((a == null) && (b == null))
            {
                return true;
            }

            if ((a == null ) || (b == null)) 
            { 
              return false; 
            }

            // The URL is compared by value and is case-sensitive, so two URLs that differ only in
            // letter case make the objects unequal.
            if  (a.PTZControlURL    != b.PTZControlURL  )
            { 
              return false; 
            }

            if ((a.EnableJoystick   != b.EnableJoystick )
              ) 
            { 
              return false; 
            }

            if ((a.EnableAreaZoom   != b.EnableAreaZoom )
              ) 
            { 
              return false; 
            }

            // The last flag checked; reaching the return below means all four fields matched.
            if ((a.OneClickZoom     != b.OneClickZoom   )
              ) 
            { 
              return false; 
            }

            return true;
        }
    }
}
/*--------------------------------------------------------------------*/
