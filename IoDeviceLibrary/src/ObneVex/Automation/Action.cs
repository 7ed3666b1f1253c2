/*
 * Provides the base type for automation actions, which sets the XML end element name that reading
 * stops at, and a factory that turns a free-text action string into a concrete action. The factory
 * lowercases the string, picks a type by exact text or by prefix, creates it by reflection and has
 * the new instance parse the same lowercased string with the extra object.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using CommonLibrary;

namespace ObneVex.Automation
{
    [XmlRoot ( "Action" )]
    [System.Runtime.InteropServices.ComVisible ( false )]
    public abstract class Action : CommonLibrary.Automation.Action
    {
        private const string className = "Action";

        #region ctor / dtor / init

        public Action ()
        {
            const string subName = "::Action";
            Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Verbose , 16 , className + subName );

            // Every derived action inherits "Action" as the end element name unless its own
            // constructor sets another one after this base constructor runs.
            ReadXmlEndElementName = className;
        }

        #endregion

        public static CommonLibrary.Automation.IAction Create ( string action , object o )
        {
            const string subName = "::GetEventType";
            Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Verbose , 16 , className + subName );

            // An empty string is rejected here with ArgumentNullException, the same as null.
            if ( string.IsNullOrEmpty ( action ) )
            {
                throw new ArgumentNullException ( $"{ className + subName }: action == null" );
            }

            Type t = null;

            // Matching is case-insensitive because of this step, and Parse further down also
            // receives the lowercased text rather than the caller's original casing.
            action = action.ToLower ();
            // These two phrases must match the whole string; every later test is a prefix test.
            // For example, "Play Stream lobby" becomes "play stream lobby" and selects
            // AudioPlaybackAction.
            if ( action == "stop all audio playback" || action == "terminate audio playback" )
            {
                t = typeof ( AudioPlaybackAction );
            }
            else if ( action.StartsWith ( "play cap alert resource" ) )
            {
                t = typeof ( CapResourceAction );
            }
            else if ( action.StartsWith ( "play stream" ) )
            {
                t = typeof ( AudioPlaybackAction );
            }
            else if ( action.StartsWith ( "play remote" ) )
            {
                t = typeof ( AudioPlaybackAction );
            }
            else if ( action.StartsWith ( "play audio" ) )
            {
                t = typeof ( AudioPlaybackAction );
            }
            else if ( action.StartsWith ( "activate" ) || action.StartsWith ( "deactivate" ) )
            {
                t = typeof ( OutputAction );
            }
            else if ( action.StartsWith ( "power" ) )
            {
                t = typeof ( PowerControlAction );
            }

            // A string that matches none of the phrases, such as "reboot", ends here with
            // FormatException.
            if ( t == null )
            {
                throw new FormatException ( $"{ className + subName }: unknown action string: " + action );
            }

            // Each selected type needs a public parameterless constructor for
            // Activator.CreateInstance to succeed.
            CommonLibrary.Automation.IAction retVal = ( CommonLibrary.Automation.IAction )Activator.CreateInstance ( t );

            retVal.Parse ( action , o );

            return retVal;
        }
    }
}
