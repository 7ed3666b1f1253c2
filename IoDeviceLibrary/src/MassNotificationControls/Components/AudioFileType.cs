/*
 * Holds an audio preset as a name and an integer index, and gives it value equality over both.
 * Both constructors first reset the properties to the default name and index; the two-argument one
 * then overwrites them. Both Equals overloads reject null or a non-matching type, then defer to
 * the private equals helper, which compares Name and Index. Every member writes a verbose trace
 * event tagged with the class and member name.
 */
using System;
using System.Linq;

/*
 * Provides an interface to specify audio files as integers and compare such
 * representations so that usage of parameters to APIs is less strictly defined by
 * data type.
 *
 */

namespace MassNotificationControls.Components
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AudioFileType
  {
    const String className = "AudioFileType";

    public const string DEFAULT_AUDIO_PRESET_NAME = "";
    public const int DEFAULT_AUDIO_PRESET_INDEX = -1;
    /// <summary>
    /// Matches the two slots ToStringArray fills: name first, then index.
    /// </summary>
    public const int TO_STRING_ARRAY_SIZE = 2;

    public int Index { get; set; }

    public string Name { get; set; }

    public AudioFileType()
    {
      String MN = "::AudioFileType";
      CommonLibrary.Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, 16, className + MN);

      initailizeProperties();
    }


    public AudioFileType(String name, int index)
    {
      String MN = "::AudioFileType";
      CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MN);

      initailizeProperties();

      Name = name;
      Index = index;
    }


    public override string ToString()
    {
      String MN = "::ToString";
      CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MN);

      // For example, Name "Chime" and Index 3 give "Chime, 3".
      return Name + ", " + Index.ToString();
    }


    public string[] ToStringArray()
    {
      String MN = "::ToStringArray";
      CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MN);

      string[] array = new String[TO_STRING_ARRAY_SIZE];
      array[0] = Name;
      // The index is stored as decimal text, in the same order ToString uses.
      array[1] = Index.ToString();

      return array;
    }


    public override bool Equals( Object obj )
    {
      String MN = "::Equals";
      CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MN);

      if (obj == null)
      {
        return false;
      }

      // `as` yields null when obj is not an AudioFileType or a subclass of it, so such objects
      // compare unequal.
      AudioFileType p = obj as AudioFileType;

      // The cast to Object makes this a plain reference check.
      if ((System.Object)p == null)
      {
        return false;
      }

      return ( equals( this, p ) );
    }


    public virtual bool Equals( AudioFileType value )
    {
      String MN = "::Equals";
      CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MN);

      if ((Object)value == null)
      {
        return false;
      }

      return ( equals( this, value ) );
    }


    public override int GetHashCode()
    {
      String MN = "::GetHashCode";
      CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MN);

      // The hash uses only Name, so objects that equals treats as equal always share a hash.
      // Presets with the same name but different indexes share a hash yet stay unequal. A null
      // Name hashes to 0.
      int hashCode = 0;

      if (Name != null)
      {
        hashCode = Name.GetHashCode();
      }

      return ( hashCode );
    }




    private void initailizeProperties()
    {
      String MN = "::initailizeProperties";
      CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MN);

      // Both constructors run this first, so the two-argument constructor's values replace these
      // defaults.
      Name = DEFAULT_AUDIO_PRESET_NAME;
      Index = DEFAULT_AUDIO_PRESET_INDEX;
    }



    private bool equals( AudioFileType a, AudioFileType b )
    {
      String MN = "::equals";
      CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MN);

      // Two nulls count as equal, and exactly one null counts as unequal.
      if ((Object)a == null && (Object)b == null)
      {
        return true;
      }

      if ((Object)a == null || (Object)b == null)
      {
        return false;
      }

      // String `!=` compares text, not references, so two separately built "Chime" strings match.
      // A null Name matches only another null.
      if (a.Name != b.Name)
      {
        return false;
      }

      if (a.Index != b.Index)
      {
        return false;
      }

      return true;
    }



  }
}
