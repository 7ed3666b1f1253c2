/*
 * Base for parsed response types, supplying two text-extraction helpers that derived classes call
 * in sequence with one shared cursor. GetPropertyValue returns the text between a key and the next
 * end marker, and GetPropertyEnabledState reads such a value as an enabled flag.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Lantronix
{
   /// <summary>
   ///
   /// </summary>
   [ComVisible(false)]
   public abstract class LantronixResponse
   {
      #region Private Class Fields.

      /// <summary>
      /// 
      /// </summary>
      private const string className = "LantronixResponse";

      #endregion

      #region Constructors.

      /// <summary>
      /// 
      /// </summary>
      public LantronixResponse()
      {
         string methodName = className + "::LantronixResponse";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
      }

      #endregion

      #region Protected Class Methods.

      /// <summary>
      /// 
      /// </summary>
      protected string GetPropertyValue(String dataString, String startString, String endString, ref int startIndex)
      {
         string methodName = className + "::GetPropertyValue";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

         string value = String.Empty;

         // The key is searched from the cursor on, and a null dataString throws here. If the key
         // is not found, the index is negative, the inner check returns the empty string, and
         // startIndex is left as it was.
         int newStartIndex = dataString.IndexOf(startString, startIndex);
         if (newStartIndex < 0)
         {
            if (newStartIndex < 1)
            {
               return String.Empty;
            }

            // search for name key
            newStartIndex = dataString.IndexOf(startString);
         
            if (newStartIndex < 1)
            {
               return String.Empty;
            }

            // reset new starting index to new name.
            startIndex = newStartIndex;
         }

         newStartIndex = newStartIndex + startString.Length;

         int newEndIndex = dataString.IndexOf(endString, newStartIndex);
         // IndexOf returns -1 when no end marker follows the key. The cursor then moves on by the
         // key length from its old place, not from where the key was found: with startIndex 0 and
         // key "Port ", it becomes 5.
         if (newEndIndex < 1)
         {
            //  resets the startIndex back to the last known location.
            startIndex = startIndex + startString.Length;

            return String.Empty;
         }

         //  prepares for the next entry.
         startIndex = newEndIndex;

         // Example: in "Baudrate 9600," the key "Baudrate " is found at 0 and the end "," at 13.
         // The value starts at 9, so length 4 gives "9600", and the cursor is already on the
         // comma. A length of 0 means the end marker directly follows the key, which gives the
         // empty string.
         int length = newEndIndex - newStartIndex;

         if (length < 1)
         {
            return String.Empty;
         }

         return dataString.Substring(newStartIndex, length);
      }

      /// <summary>
      /// 
      /// </summary>
      protected bool GetPropertyEnabledState(String dataString, String startString, String endString, ref int startIndex)
      {
         string methodName = className + "::GetPropertyEnabledState";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

         // Matching is exact and case-sensitive: only "enabled" gives true, so "Enabled",
         // "disabled" or a missing key all give false. The cursor moves just as in
         // GetPropertyValue.
         string value = GetPropertyValue(dataString, startString, endString, ref startIndex);

         if (value == "enabled")
         {
            return true;
         }

         return false;
      }

      #endregion
   }
}
