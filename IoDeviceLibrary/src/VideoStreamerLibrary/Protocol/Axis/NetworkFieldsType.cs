/*--------------------------------------------------------------------*/
namespace VideoStreamerLibrary.Protocol.Axis
{
    using System.Diagnostics;
    using System.Collections;
/*--------------------------------------------------------------------*/
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NetworkFieldsType
    {
        private const string    className                       = "NetworkFieldsType";
 
        /// <summary>
        /// Timeout used by the parameterless constructor, and through it the baseline that
        /// GetDifferences compares against when it is given null; the unit is not stated in this
        /// class.
        /// </summary>
        public const int                    DefaultNetworkTimeout   = 15000;
        public const bool                   DefaultEnableReconnect  = false;

        public int                          NetworkTimeout
        {
          get   ; 

          set   ;
        }

        public bool                         EnableReconnect
        {
          get   ; 

          set   ;
        }
/*--------------------------------------------------------------------*/
        public NetworkFieldsType()
            :   base()
        {
            string  func = "::" + "NetworkFieldsType";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + func);
            
            this.NetworkTimeout     =                                        DefaultNetworkTimeout ; 
            this.EnableReconnect    =                                        DefaultEnableReconnect; 
        }


        /// <summary>
        /// Copies both values from any INetworkFieldsType implementation, so the new object is
        /// independent of the source afterwards; a null argument throws NullReferenceException on
        /// the first read.
        /// </summary>
        public NetworkFieldsType(INetworkFieldsType axis)
            :   base()
        {
            string  func = "::" + "NetworkFieldsType(INetworkFieldsType)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + func);
            
            this.NetworkTimeout     =                                     axis.NetworkTimeout          ;
            this.EnableReconnect    =                                     axis.EnableReconnect         ;     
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
                NetworkFieldsType   axis = obj as NetworkFieldsType;
                            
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
        public virtual bool Equals(NetworkFieldsType value)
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
                // Mixes the same two fields that equals compares, so equal instances get equal
                // hashes; with the defaults, 17*31+15000 = 15527, then 15527*31+0 for false =
                // 481337. Both properties are settable, so changing one after the object is used
                // as a hash key changes its hash.
                hash = hash * 31 + this.NetworkTimeout.GetHashCode();
                hash = hash * 31 + this.EnableReconnect.GetHashCode();
                return hash;
            }
        }
/*--------------------------------------------------------------------*/        
        public Hashtable GetDifferences(NetworkFieldsType data)
        {
            string          func            = "::" + "GetDifferences";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + func);
           
            // Keys are property names and values are this object's values, not the argument's; an
            // empty table means the two match, and each key is added at most once so Add never
            // meets a duplicate.
            Hashtable       retVal  =       new    Hashtable();

            // A null argument stands for an instance holding the defaults, so the result then
            // lists the fields of this object that differ from the defaults.
            if (data == null)
            {
                data = new NetworkFieldsType();
            }

            if (this.NetworkTimeout     !=      data.NetworkTimeout   )
            {
                retVal.Add("NetworkTimeout",    this.NetworkTimeout   );
            }

            if (this.EnableReconnect    !=      data.EnableReconnect  )
            {
                retVal.Add("EnableReconnect",   this.EnableReconnect  );
            }

            return retVal;
        }
/*--------------------------------------------------------------------*/
        private bool equals(NetworkFieldsType a, NetworkFieldsType b)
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

            // Fields are compared in declaration order and the first mismatch returns false; only
            // when every field matches does the method reach true.
            if ((a.NetworkTimeout       != b.NetworkTimeout     ) 
              ) 
            { 
              return false; 
            }

            if ((a.EnableReconnect      != b.EnableReconnect    )
              ) 
            { 
              return false; 
            }

            return true;
        }

    }
}
/*--------------------------------------------------------------------*/
