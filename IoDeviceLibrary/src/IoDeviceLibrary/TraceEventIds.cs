/*
 * Named trace event ids for the library's tracing calls, grouped into one enum for each naming
 * scheme. Many groups give one number to several names, such as Important, Highlight and Intent
 * all at 8. A logged value therefore tells only the level, and ToString of a shared value may
 * return any of its names.
 */
using System.Runtime.InteropServices;

namespace IoDeviceLibrary
{
	// Trace event ids the I/O device library's files name. Each id carries the level of its event
	// (Critical 1, Error 2, Warning 4, Information 8, Verbose 16), as the literal ids in the code do.

	[ComVisible(false)]
	public enum IoTraceEvents
	{
		IO_DEVICE_LIBRARY_PROGRAMMING_ERROR_MSG = 2,
		IO_DEVICE_LIBRARY_TIMEOUT_MSG = 4,
		/// <summary>
		/// Shares 4 with IO_DEVICE_LIBRARY_TIMEOUT_MSG, so the two cannot be told apart once cast
		/// to int.
		/// </summary>
		IO_DEVICE_LIBRARY_INVALID_PARAMETER_MSG = 4,
		IO_DEVICE_LIBRARY_SERIALIZABLE_PROPERTIES = 8,
		IO_DEVICE_LIBRARY_GENERAL_MSG = 16
	}

	[ComVisible(false)]
	public enum TraceEventVerbosity
	{
		ERROR = 2,
		METHOD_ENTRY = 16
	}

	[ComVisible(false)]
	public enum EventType
	{
		Protocol = 8,
		ProtocolInformation = 8,
		ProtocolDetail = 16
	}

	[ComVisible(false)]
	public enum AppLoggingCategories
	{
		Error = 2,
		Alarm = 4,
		Important = 8,
		Highlight = 8,
		Intent = 8,
		Development = 16
	}

	[ComVisible(false)]
	public enum EventMessageType
	{
		Default = 2,
		Init = 8,
		AllMessageType = 16
	}

	[ComVisible(false)]
	public enum EventCode
	{
		ErrorBlock = 2,
		Exception = 2,
		InfoBlock = 8,
		Start = 8,
		Xml = 16,
		Beg = 16
	}

	[ComVisible(false)]
	public static class Events
	{
		/// <summary>
		/// Unlike the other groups, this one is a uint nested in a static class, so callers write
		/// Events.ID.TEENSY_PROTOCOL_COMMAND.
		/// </summary>
		public enum ID : uint
		{
			TEENSY_PROTOCOL_COMMAND = 16
		}
	}

	[ComVisible(false)]
	public enum DebugTraceLevels
	{
		Errors = 2,
		Action = 8,
		Communications = 8,
		Parse = 16
	}

	[ComVisible(false)]
	public enum TraceCategory
	{
		ExceptionThrown = 4,
		Enter = 16
	}

	[ComVisible(false)]
	public enum TeensySoftwareTrace
	{
		TeensyInterface = 16
	}

	[ComVisible(false)]
	public enum TraceMessages
	{
		Unexpected = 2,
		InvalidDataReceived = 4,
		Entering = 16
	}

	[ComVisible(false)]
	public enum SourcelID
	{
		Errors = 2,
		Warnings = 4,
		SettingsFile = 8,
		DeviceErrors = 16
	}

	[ComVisible(false)]
	public enum TraceEvents
	{
		Exceptions = 2,
		Initialization = 8,
		General = 16
	}
}
