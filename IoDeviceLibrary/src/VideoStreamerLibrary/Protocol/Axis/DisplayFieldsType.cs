/*--------------------------------------------------------------------*/
namespace VideoStreamerLibrary.Protocol.Axis
{
    using System;
    using System.Diagnostics;
    using System.Collections;
/*--------------------------------------------------------------------*/
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DisplayFieldsType : IDisplayFieldsType
    {
        /// <summary>
        /// Prefix for the verbose trace message that every member of this class writes on entry.
        /// </summary>
        private const string className = "DisplayFieldsType";
 
        /// <summary>
        /// These constants are what the parameterless constructor assigns, and what GetDifferences
        /// compares against when it is given null. Changing one changes which settings count as
        /// differing from the defaults.
        /// </summary>
        public const uint                   DefaultButtonColor      = 0;
        public const ClientOverlayType      DefaultClientOverlay    = ClientOverlayType.overlay_crosshair;
        public const bool                   DefaultEnableContextMenu= false;
        public const bool                   DefaultEnableOverlays   = true;
        public const bool                   DefaultFullScreen       = false;
        public const bool                   DefaultMaintainAspectRatio= true;
        /// <summary>
        /// Popups is a bit mask decoded by GetPopupsString. A value of 4 sets only the no_video
        /// bit.
        /// </summary>
        public const int                    DefaultPopups           = 4;
        public const bool                   DefaultShowStatusBar    = false;
        public const bool                   DefaultShowToolbar      = false;
        public const bool                   DefaultStretchToFit     = true;
        public const string                 DefaultToolbarConfiguration= "";
        public const UiModeStringType       DefaultUIMode           = UiModeStringType.ptz_relative;
        
        /// <summary>
        /// Auto-implemented with no validation, as are the other eleven settings, so any value can
        /// be stored after construction. Because GetHashCode reads every setting, changing one
        /// while the record is a key in a hash-based collection leaves the record filed under its
        /// old hash.
        /// </summary>
        public uint                         ButtonColor
        {
          get   ; 

          set   ;
        }

        /// <summary>
        /// This is enum-typed, so an integer cast to ClientOverlayType outside the declared names
        /// can still be stored. Equals and GetDifferences compare it like any other value.
        /// </summary>
        public ClientOverlayType            ClientOverlay
        {
          get   ; 

          set   ;
        }

        public bool                         EnableContextMenu
        {
          get   ; 

          set   ;
        }

        public bool                         EnableOverlays
        {
          get   ; 

          set   ;
        }

        public bool                         FullScreen
        {
          get   ; 

          set   ;
        }

        public bool                         MaintainAspectRatio
        {
          get   ; 

          set   ;
        }

        /// <summary>
        /// This is stored as given, with no range check. Bits above 8 are kept and count in Equals,
        /// GetHashCode and GetDifferences, although GetPopupsString does not show them.
        /// </summary>
        public int                          Popups
        {
          get   ; 

          set   ;
        }

        public bool                         ShowStatusBar
        {
          get   ; 

          set   ;
        }

        public bool                         ShowToolbar
        {
          get   ; 

          set   ;
        }

        public bool                         StretchToFit
        {
          get   ; 

          set   ;
        }

        /// <summary>
        /// This can be set to null. GetHashCode maps null to 0, and Equals and GetDifferences treat
        /// null as different from the empty default.
        /// </summary>
        public string                       ToolbarConfiguration
        {
          get   ; 

          set   ;
        }

        public UiModeStringType             UIMode
        {
          get   ; 

          set   ;
        }
/*--------------------------------------------------------------------*/
        public DisplayFieldsType()
            :   base()
        {
            // Every setting starts at its Default constant, so two freshly built records are equal
            // under Equals.
            string  func = "::" + "DisplayFieldsType";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + func);
            
            this.ButtonColor            =                                        DefaultButtonColor        ;

            this.ClientOverlay          =                                        DefaultClientOverlay      ;

            this.EnableContextMenu      =                                        DefaultEnableContextMenu  ;

            this.EnableOverlays         =                                        DefaultEnableOverlays     ;

            this.FullScreen             =                                        DefaultFullScreen         ;

            this.MaintainAspectRatio    =                                        DefaultMaintainAspectRatio;

            this.Popups                 =                                        DefaultPopups             ;

            this.ShowStatusBar          =                                        DefaultShowStatusBar      ;

            this.ShowToolbar            =                                        DefaultShowToolbar        ;

            this.StretchToFit           =                                        DefaultStretchToFit       ;

            this.ToolbarConfiguration   =                                        DefaultToolbarConfiguration;

            this.UIMode                 =                                        DefaultUIMode             ;

        }

        public DisplayFieldsType(IDisplayFieldsType axis)
            :   base()
        {
            // axis must not be null, or the first property read throws NullReferenceException. All
            // twelve settings are copied, so the new record equals any DisplayFieldsType holding
            // the same values.
            string  func = "::" + "DisplayFieldsType(IDisplayFieldsType)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + func);
            
            // Every setting is an enum, a number, a bool or a string, so the new record shares no
            // mutable state with axis. Later changes to axis do not reach this copy.
            this.ButtonColor            =                                     axis.ButtonColor        ;

            this.ClientOverlay          =                                     axis.ClientOverlay      ;

            this.EnableContextMenu      =                                     axis.EnableContextMenu  ;

            this.EnableOverlays         =                                     axis.EnableOverlays     ;

            this.FullScreen             =                                     axis.FullScreen         ;

            this.MaintainAspectRatio    =                                     axis.MaintainAspectRatio;

            this.Popups                 =                                     axis.Popups             ;

            this.ShowStatusBar          =                                     axis.ShowStatusBar      ;

            this.ShowToolbar            =                                     axis.ShowToolbar        ;

            this.StretchToFit           =                                     axis.StretchToFit       ;

            this.ToolbarConfiguration   =                                     axis.ToolbarConfiguration;

            this.UIMode                 =                                     axis.UIMode             ;
        }

        public static string GetPopupsString(int popups)
        {
            // Only bits 1, 2, 4 and 8 are examined and higher bits are ignored. Each set bit
            // appends its PopupsType name, with underscores turned into spaces, followed by ", ".
            // For example, 5 gives "login dialog, no video", and 0 gives an empty string.
            string          func            = "::" + "GetPopupsString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + func);
            
            string retVal = String.Empty;
            
            // The checks run from the lowest bit up, which fixes the order of the names. For
            // example, 15 gives all four, starting with "login dialog" and ending with "suppress
            // untrusted certificate alert".
            if ((popups & 1)                                                    == 1)
                retVal += PopupsType.login_dialog.ToString().Replace('_', ' ')                          + ", ";

            if ((popups & 2)                                                    == 2)
                retVal += PopupsType.messages.ToString().Replace('_', ' ')                              + ", ";

            if ((popups & 4)                                                    == 4)
                retVal += PopupsType.no_video.ToString().Replace('_', ' ')                              + ", ";

            if ((popups & 8)                                                    == 8)
                retVal += PopupsType.suppress_untrusted_certificate_alert.ToString().Replace('_', ' ')  + ", ";

            // Removing from the last comma onward drops the trailing ", ". If no bit matched, the
            // index is -1 and the empty string is returned as it is.
            int   i =    retVal.LastIndexOf(',');
            // None of the names contains a comma, so the last comma always belongs to the trailing
            // ", ". For 5, the text is "login dialog, no video, " with its last comma at index 22,
            // and Remove(22) leaves "login dialog, no video".
            if  (i >    0)
            {
                retVal      =   retVal.Remove(i);
            }

            return  retVal;
            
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
                // The "as" cast accepts this type and its subclasses. An object of any other type,
                // including another IDisplayFieldsType implementation, compares unequal.
                DisplayFieldsType   axis = obj as DisplayFieldsType;
                            
                // A subclass instance passes the cast, but only the twelve settings declared here
                // are compared. Any fields a subclass adds are ignored.
                if (axis == null)
                    return false;
                else
                    return equals(this, axis);
            }
        }

        /// <summary>
        /// The compiler picks this overload when the argument is statically a DisplayFieldsType and
        /// picks Equals(object) otherwise. Both paths end in the same private equals, so they give
        /// the same answer for the same pair.
        /// </summary>
        public virtual bool Equals(DisplayFieldsType value)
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
            
            // Unchecked lets the repeated multiply-and-add wrap around on overflow instead of
            // throwing when the project builds with overflow checking. The result is the same in
            // both build modes.
            unchecked
            {
                int hash = 17;
                // The settings are folded in the same set that equals compares, so equal records
                // always get equal hashes. For a default record, ButtonColor is 0 and its hash is
                // 0, so after this line hash is 17 * 31 + 0 = 527.
                hash = hash * 31 + this.ButtonColor.GetHashCode();
                hash = hash * 31 + this.ClientOverlay.GetHashCode();
                hash = hash * 31 + this.EnableContextMenu.GetHashCode();
                hash = hash * 31 + this.EnableOverlays.GetHashCode();
                hash = hash * 31 + this.FullScreen.GetHashCode();
                hash = hash * 31 + this.MaintainAspectRatio.GetHashCode();
                hash = hash * 31 + this.Popups.GetHashCode();
                hash = hash * 31 + this.ShowStatusBar.GetHashCode();
                hash = hash * 31 + this.ShowToolbar.GetHashCode();
                hash = hash * 31 + this.StretchToFit.GetHashCode();
                // Mapping null to 0 keeps this line from throwing. It also means two records with
                // null configurations hash alike, which matches equals treating them as equal.
                hash = hash * 31 + (this.ToolbarConfiguration == null ? 0 : this.ToolbarConfiguration.GetHashCode());
                hash = hash * 31 + this.UIMode.GetHashCode();
                return hash;
            }
        }
/*--------------------------------------------------------------------*/        
        public Hashtable GetDifferences(DisplayFieldsType data)
        {
            // The result is keyed by property name and holds this record's value for each setting
            // that differs from data. Settings that match are left out, so an identical record
            // yields an empty table. A null data is compared as a default-valued record.
            string          func            = "::" + "GetDifferences";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + func);
           
            // A Hashtable does not keep insertion order. Callers that enumerate the result should
            // look entries up by key, not rely on the order of the checks below.
            Hashtable       retVal  =       new    Hashtable();

            // Only the local parameter is replaced, so the caller's variable still holds null
            // afterwards.
            if (data == null)
            {
                data = new DisplayFieldsType();
            }

            // Each key is added at most once in this method, so Hashtable.Add never meets a
            // duplicate key and never throws for that reason.
            if (this.ButtonColor            !=      data.ButtonColor           )
            {
                // The value is boxed as uint. A reader must unbox it as uint, since unboxing
                // straight to int throws InvalidCastException.
                retVal.Add("ButtonColor",           this.ButtonColor           );
            }

            if (this.ClientOverlay          !=      data.ClientOverlay         )
            {
                retVal.Add("ClientOverlay",         this.ClientOverlay         );
            }

            if (this.EnableContextMenu      !=      data.EnableContextMenu     )
            {
                retVal.Add("EnableContextMenu",     this.EnableContextMenu     );
            }

            if (this.EnableOverlays         !=      data.EnableOverlays        )
            {
                retVal.Add("EnableOverlays",        this.EnableOverlays        );
            }

            if (this.FullScreen             !=      data.FullScreen            )
            {
                retVal.Add("FullScreen",            this.FullScreen            );
            }

            if (this.MaintainAspectRatio    !=      data.MaintainAspectRatio   )
            {
                retVal.Add("MaintainAspectRatio",   this.MaintainAspectRatio   );
            }

            if (this.Popups                 !=      data.Popups                )
            {
                // The whole mask is stored as one int entry, not split into bits. Passing it to
                // GetPopupsString turns it into readable names.
                retVal.Add("Popups",                this.Popups                );
            }

            if (this.ShowStatusBar          !=      data.ShowStatusBar         )
            {
                retVal.Add("ShowStatusBar",         this.ShowStatusBar         );
            }

            if (this.ShowToolbar            !=      data.ShowToolbar           )
            {
                retVal.Add("ShowToolbar",           this.ShowToolbar           );
            }

            if (this.StretchToFit           !=      data.StretchToFit          )
            {
                retVal.Add("StretchToFit",          this.StretchToFit          );
            }

            // The string != compares contents, not references. A null and an empty string still
            // count as different.
            if (this.ToolbarConfiguration   !=      data.ToolbarConfiguration  )
            {
                // If this record's configuration is null and data's is empty, the key is added
                // with a null value. Hashtable allows null values, so ContainsKey is true even
                // though the stored value is null.
                retVal.Add("ToolbarConfiguration",  this.ToolbarConfiguration  );
            }

            if (this.UIMode                 !=      data.UIMode                )
            {
                // If only UIMode differs from a default record, the table has exactly one entry,
                // "UIMode", holding this record's mode.
                retVal.Add("UIMode",                this.UIMode                );
            }

            return retVal;
        }
/*--------------------------------------------------------------------*/
        private bool equals(DisplayFieldsType a, DisplayFieldsType b)
        {
            // This checks the same twelve settings as GetDifferences and stops at the first
            // mismatch. When a setting is added, add it to both methods, or Equals and
            // GetDifferences will disagree about whether two records match.
            string          func            = "::" + "equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + func);
            
            // Two null references count as equal. This case only matters if the method is called
            // with arguments other than this and a checked value.
            if ((a == null) && (b == null))
            {
                return true;
            }

            if ((a == null ) || (b == null)) 
            { 
              return false; 
            }

            // The order of the checks only decides which mismatch ends the search early. It does
            // not change the result, because every check must pass for true.
            if ((a.ButtonColor          != b.ButtonColor        )     
              ) 
            { 
              return false; 
            }

            if ((a.ClientOverlay        != b.ClientOverlay      )   
              ) 
            { 
              return false; 
            }
            if ((a.EnableContextMenu    != b.EnableContextMenu  ) 
              ) 
            { 
              return false; 
            }

            if ((a.EnableOverlays       != b.EnableOverlays     )     
              ) 
            { 
              return false; 
            }

            if ((a.FullScreen           != b.FullScreen         )
              ) 
            { 
              return false; 
            }

            if ((a.MaintainAspectRatio  != b.MaintainAspectRatio)
              ) 
            { 
              return false; 
            }

            if ((a.Popups               != b.Popups             )
              ) 
            { 
              return false; 
            }

            if ((a.ShowStatusBar        != b.ShowStatusBar      )
              ) 
            { 
              return false; 
            }

            if ((a.ShowToolbar          != b.ShowToolbar        )
              ) 
            { 
              return false; 
            }

            if ((a.StretchToFit         != b.StretchToFit       )
              ) 
            { 
              return false; 
            }

            // The string comparison is by content. Two null configurations match, and a null and
            // an empty one do not, which agrees with the null-to-0 rule in GetHashCode.
            if (a.ToolbarConfiguration  != b.ToolbarConfiguration )
            { 
              return false; 
            }

            if ((a.UIMode               != b.UIMode             )
              ) 
            { 
              return false; 
            }

            // All twelve settings matched, so GetDifferences on the same pair would return an
            // empty table.
            return true;
        }

    }
         
}
/*--------------------------------------------------------------------*/
