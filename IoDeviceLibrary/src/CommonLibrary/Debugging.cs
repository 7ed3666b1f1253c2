/*
 * Routes every library trace event through one static TraceSource and supplies the event-id
 * constants callers pass with it. The TRACE_EVENT overloads take ids as int, uint, long or enum
 * and fold them all into the int overload, the only one that touches the source; the overload
 * without an id uses the event type's own number. The constants are compile-time values drawn from
 * TraceEventType and grouped into nested classes. Many names therefore share one number, and a
 * listener can tell events apart only by type and message, never by id.
 */
using System;
using System.Diagnostics;

namespace CommonLibrary
{
	/// <summary>
	/// Tracing for the whole library: every class writes its events through TRACE_EVENT to one trace source,
	/// "GalteRex", whose switch and listeners the application's configuration sets (off when none is set).
	/// The event ids below are grouped the way the callers name them; each id carries the level of its event
	/// (Critical 1, Error 2, Warning 4, Information 8, Verbose 16), as the literal ids in the code do.
	/// </summary>
	public static class Debugging
	{
		/// <summary>
		/// Built once, when Debugging is first used. Every overload below writes through this
		/// single source, so one switch level and one set of listeners govern all tracing in the
		/// process.
		/// </summary>
		private static readonly TraceSource traceSource = new TraceSource("GalteRex");

		/// <summary>Writes a trace event with its id and message.</summary>
		public static void TRACE_EVENT(TraceEventType eventType, int id, string message)
		{
			// TraceSource checks its switch against eventType before any listener runs. A
			// filtered-out event costs only the message string the caller already concatenated
			// before the call.
			traceSource.TraceEvent(eventType, id, message);
		}

		/// <summary>Writes a trace event whose id is an unsigned number.</summary>
		public static void TRACE_EVENT(TraceEventType eventType, uint id, string message)
		{
			// Unchecked, an id above int.MaxValue wraps instead of throwing. For example,
			// 2147483649 becomes -2147483647.
			TRACE_EVENT(eventType, unchecked((int)id), message);
		}

		/// <summary>Writes a trace event whose id is a long number.</summary>
		public static void TRACE_EVENT(TraceEventType eventType, long id, string message)
		{
			// Only the low 32 bits survive the unchecked cast. For example, 4294967312 (2^32 + 16)
			// is written as 16.
			TRACE_EVENT(eventType, unchecked((int)id), message);
		}

		/// <summary>Writes a trace event whose id is an enumeration value.</summary>
		public static void TRACE_EVENT(TraceEventType eventType, Enum id, string message)
		{
			// The enum value is widened to long through IConvertible and then truncated to 32 bits
			// like the long overload. A null reference reads as 0 through Convert.ToInt64.
			TRACE_EVENT(eventType, unchecked((int)Convert.ToInt64(id)), message);
		}

		/// <summary>Writes a trace event whose id is its event type.</summary>
		public static void TRACE_EVENT(TraceEventType eventType, string message)
		{
			// The id equals the level's numeric value, so a Warning event is written with id 4 and
			// an Error event with id 2.
			TRACE_EVENT(eventType, (int)eventType, message);
		}

		/// <summary>
		/// Every constant here is a C# const, which the compiler copies into each calling assembly.
		/// A changed value takes effect there only after the callers are rebuilt.
		/// </summary>
		public const int ARGUMENT_VALIDATION = (int)TraceEventType.Verbose;
		/// <summary>
		/// These nested classes are ordinary non-static classes that hold only constants. They
		/// group names so callers write forms such as Debugging.AutomationTrace.ACTIONS; nothing
		/// ever needs an instance of them.
		/// </summary>
		public class AutomationTrace
		{
			public const int ACTIONS = (int)TraceEventType.Verbose;
		}
		public const int BAD_CODE_PATH = (int)TraceEventType.Verbose;
		public const int BASIC_LEVEL = (int)TraceEventType.Verbose;
		public const int BRANCH = (int)TraceEventType.Verbose;
		public const int CONSTRUCTOR_EVENT_ID = (int)TraceEventType.Verbose;
		public const int CONSTRUCTOR_TRACE_FILTER = (int)TraceEventType.Verbose;
		public const int CPU_PROFILE_METHOD_EVENT = (int)TraceEventType.Verbose;
		/// <summary>
		/// Critical carries 1, the most severe level, which passes any switch that is not Off.
		/// </summary>
		public const int CRITICAL_ALL = (int)TraceEventType.Critical;
		/// <summary>
		/// Category names resolve to the same numbers as the flat constants. Categories.Error and
		/// ERROR, for example, are both 2, so the grouping does not separate them in the output.
		/// </summary>
		public class Categories
		{
			public const int Error = (int)TraceEventType.Error;
			public const int Information = (int)TraceEventType.Information;
			public const int Warning = (int)TraceEventType.Warning;
			public const int XML = (int)TraceEventType.Verbose;
		}
		/// <summary>
		/// Critical_Constructors and Critical_Errors both resolve to 1 despite their different
		/// names.
		/// </summary>
		public const int Critical_Constructors = (int)TraceEventType.Critical;
		public const int Critical_Errors = (int)TraceEventType.Critical;
		public const int DATA = (int)TraceEventType.Verbose;
		public const int DEBUG_CRITICAL = (int)TraceEventType.Critical;
		public const int DEBUG_EVENT_ID_ERROR = (int)TraceEventType.Error;
		public const int DEBUG_EVENT_ID_INFORMATION = (int)TraceEventType.Information;
		public const int DEBUG_EVENT_ID_VERBOSE = (int)TraceEventType.Verbose;
		public const int DEBUG_FUNCTION_ENTRY = (int)TraceEventType.Verbose;
		public const int DEBUG_LEVEL_VISCA_PACKET_PROCESS = (int)TraceEventType.Verbose;
		public const int DEBUG_LOW = (int)TraceEventType.Verbose;
		public const int DEBUG_LOWEST = (int)TraceEventType.Verbose;
		public const int DETAILED_LEVEL = (int)TraceEventType.Verbose;
		public const int DEVICE_STARTUP_EVENT_ID = (int)TraceEventType.Verbose;
		public const int DIAG_ERROR = (int)TraceEventType.Error;
		/// <summary>
		/// Holds a single id, at the Verbose value of 16.
		/// </summary>
		public class DebugTypes
		{
			public const int DebugConstructorDestructor = (int)TraceEventType.Verbose;
		}
		/// <summary>
		/// The default category resolves to Critical, 1, not to a general or informational level.
		/// </summary>
		public const int DefaultCategory = (int)TraceEventType.Critical;
		public const int ENTERING_METHOD = (int)TraceEventType.Verbose;
		public const int ENTERING_S = (int)TraceEventType.Verbose;
		public const int ENUMERATED_EVENT = (int)TraceEventType.Verbose;
		public const int ERROR = (int)TraceEventType.Error;
		public const int ERROR_ALL = (int)TraceEventType.Error;
		public const int ERROR_Automation = (int)TraceEventType.Error;
		public const int ERROR_TRACE = (int)TraceEventType.Error;
		public const int EVENT_CONSTRUCTOR = (int)TraceEventType.Verbose;
		public const int EVENT_ENTERING = (int)TraceEventType.Verbose;
		public const int EVENT_ERROR = (int)TraceEventType.Error;
		public const int EVENT_EXCEPTION = (int)TraceEventType.Error;
		public const int EVENT_FORMAT_ERROR = (int)TraceEventType.Error;
		public const int EVENT_GENERAL_EXCEPTION = (int)TraceEventType.Error;
		public const int EVENT_GENERAL_INFO_1 = (int)TraceEventType.Information;
		public const int EVENT_GENERAL_INFO_2 = (int)TraceEventType.Information;
		public const int EVENT_ID_EXCEPTION_THROWN = (int)TraceEventType.Error;
		public const int EVENT_ID_FUNCTION_ENTRY = (int)TraceEventType.Verbose;
		public const int EVENT_ID_GENERIC_INFO = (int)TraceEventType.Information;
		public const int EVENT_ID_GENERIC_WARNING = (int)TraceEventType.Warning;
		public const int EVENT_INFORMATION = (int)TraceEventType.Information;
		public const int EVENT_INFORMATIONAL_GENERAL = (int)TraceEventType.Information;
		public const int EVENT_LOGGED = (int)TraceEventType.Verbose;
		public const int EVENT_METHOD = (int)TraceEventType.Verbose;
		public const int EVENT_NON_LOGGED = (int)TraceEventType.Verbose;
		public const int EVENT_PROGRAM_FLOW = (int)TraceEventType.Verbose;
		public const int EVENT_UNEXPECTED_VALUE = (int)TraceEventType.Verbose;
		public const int EVENT_VERBOSE = (int)TraceEventType.Verbose;
		public const int EVENT_WARNING = (int)TraceEventType.Warning;
		public const int EXCEPTION = (int)TraceEventType.Error;
		public const int EXCEPTION_TRACE_FILTER = (int)TraceEventType.Error;
		/// <summary>
		/// Nested two levels deep, so callers write Debugging.Enumerations.EventIds.EventIdError.
		/// It is distinct from the top-level EventIds class below, which has different members.
		/// </summary>
		public class Enumerations
		{
			public class EventIds
			{
				public const int EventIdDebug = (int)TraceEventType.Verbose;
				public const int EventIdError = (int)TraceEventType.Error;
				public const int EventIdMethodEntry = (int)TraceEventType.Verbose;
				public const int EventIdWarning = (int)TraceEventType.Warning;
			}
		}
		/// <summary>
		/// EventID and the following EventId differ only in letter case. C# treats them as two
		/// separate classes with different members, so the spelling at a call site decides which
		/// one is meant.
		/// </summary>
		public class EventID
		{
			public const int BasicTrace = (int)TraceEventType.Verbose;
			public const int Error = (int)TraceEventType.Error;
			public const int Information = (int)TraceEventType.Information;
			public const int InformationalWarning = (int)TraceEventType.Warning;
		}
		public class EventId
		{
			public const int ClassInit = (int)TraceEventType.Verbose;
			public const int Entering = (int)TraceEventType.Verbose;
			public const int Information = (int)TraceEventType.Information;
			public const int LogicError = (int)TraceEventType.Error;
			public const int Method = (int)TraceEventType.Verbose;
			public const int PrivaRix = (int)TraceEventType.Verbose;
			public const int ProgramFlow = (int)TraceEventType.Verbose;
			public const int RemoteAction = (int)TraceEventType.Verbose;
			public const int UnhandledException = (int)TraceEventType.Error;
			public const int Values = (int)TraceEventType.Verbose;
		}
		public class EventIdType
		{
			public const int ERROR = (int)TraceEventType.Error;
			public const int HANDLER = (int)TraceEventType.Verbose;
			public const int INFORMATION = (int)TraceEventType.Information;
			public const int METHOD = (int)TraceEventType.Verbose;
		}
		public class EventIdTypes
		{
			public const int BugHunt = (int)TraceEventType.Verbose;
			public const int Constructor = (int)TraceEventType.Verbose;
			public const int Error = (int)TraceEventType.Error;
			public const int MethodStart = (int)TraceEventType.Verbose;
			public const int Warning = (int)TraceEventType.Warning;
		}
		public class EventIds
		{
			public const int InvalidOperation = (int)TraceEventType.Error;
			public const int MethodIssue = (int)TraceEventType.Error;
			public const int MethodStart = (int)TraceEventType.Verbose;
			public const int PowerOn = (int)TraceEventType.Verbose;
			public const int TimeStart = (int)TraceEventType.Verbose;
		}
		/// <summary>
		/// High and Major both resolve to Critical (1), Standard to Information (8) and Low to
		/// Verbose (16). The larger number is the less severe event.
		/// </summary>
		public class EventLevel
		{
			public const int High = (int)TraceEventType.Critical;
			public const int Low = (int)TraceEventType.Verbose;
			public const int Major = (int)TraceEventType.Critical;
			public const int Standard = (int)TraceEventType.Information;
		}
		/// <summary>
		/// Returns the switch's SourceLevels, a flag set rather than a single TraceEventType. At
		/// SourceLevels.Warning, which is 7 (Critical 1 | Error 2 | Warning 4), an Information
		/// event with value 8 shares no bit with the level and is dropped.
		/// </summary>
		public static SourceLevels EventType { get { return traceSource.Switch.Level; } }
		public class Events
		{
			public const int ClassConstructor = (int)TraceEventType.Verbose;
			public const int MethodCall = (int)TraceEventType.Verbose;
			public const int Problem = (int)TraceEventType.Error;
			public const int Trap = (int)TraceEventType.Critical;
		}
		public class GroupCategory
		{
			public const int XML_COMMANDS_IN = (int)TraceEventType.Verbose;
			public const int XML_COMMANDS_OUT = (int)TraceEventType.Verbose;
		}
		public class IDs
		{
			public const int CONSTRUCTOR = (int)TraceEventType.Verbose;
			public const int METHOD_ENTER = (int)TraceEventType.Verbose;
		}
		/// <summary>
		/// IMPORTANT_LEVEL, INFORMATIONAL and INFO_Automation are all Information, 8.
		/// </summary>
		public const int IMPORTANT_LEVEL = (int)TraceEventType.Information;
		public const int INFORMATIONAL = (int)TraceEventType.Information;
		public const int INFO_Automation = (int)TraceEventType.Information;
		/// <summary>
		/// These two are string keys, not event ids. Passing one as an id would not compile against
		/// any TRACE_EVENT overload.
		/// </summary>
		public const string KEY_AudioFileInfoList = "AudioFileInfoList";
		public const string KEY_AudioStreamState = "AudioStreamState";
		public const int LOCATION_ERROR = (int)TraceEventType.Error;
		public const int LOCATION_INFO = (int)TraceEventType.Information;
		public const int LOG_DEBUGGING = (int)TraceEventType.Verbose;
		public const int LOG_ERROR = (int)TraceEventType.Error;
		public const int LOG_FLAG_DEBUG = (int)TraceEventType.Verbose;
		public const int LOG_FLAG_WARN = (int)TraceEventType.Warning;
		public const int LOG_FUNCTION_ENTRY = (int)TraceEventType.Verbose;
		public const int LOG_INSTRUMENTATION = (int)TraceEventType.Verbose;
		public const int LOG_PROTOCOL_LEVEL = (int)TraceEventType.Verbose;
		/// <summary>
		/// Its ERROR and CRITICAL members map to 2 and 1, the same values as the flat ERROR and
		/// CRITICAL_ALL.
		/// </summary>
		public class LogErrorLevel
		{
			public const int CRITICAL = (int)TraceEventType.Critical;
			public const int ERROR = (int)TraceEventType.Error;
		}
		public const int LogFlagsDeviceWarning = (int)TraceEventType.Warning;
		public const int LogFlagsError = (int)TraceEventType.Error;
		public const int LogFlagsMethod = (int)TraceEventType.Verbose;
		public const int LogFlagsMethodStartStop = (int)TraceEventType.Verbose;
		public const int LogFlagsRemoteApp = (int)TraceEventType.Verbose;
		public class LogLevel
		{
			public const int COMM = (int)TraceEventType.Verbose;
			public const int CONSTRUCT = (int)TraceEventType.Verbose;
			public const int DETAIL = (int)TraceEventType.Verbose;
			public const int ERROR = (int)TraceEventType.Error;
			public const int INTERFACE = (int)TraceEventType.Verbose;
			public const int JSON = (int)TraceEventType.Verbose;
			public const int SUCCESS = (int)TraceEventType.Verbose;
		}
		/// <summary>
		/// The mask names hold single level values (2, 8 and 16), not combined bit masks, so none
		/// of them spans more than one level.
		/// </summary>
		public class LogMask
		{
			public const int Error = (int)TraceEventType.Error;
			public const int Information = (int)TraceEventType.Information;
			public const int Verbose = (int)TraceEventType.Verbose;
		}
		/// <summary>
		/// Each member's prefix names the level it carries, for example WARNING_LogWarning is 4.
		/// TRACE_LogAlways is Verbose like the other trace ids and is dropped by any switch below
		/// Verbose.
		/// </summary>
		public class LogMessageIds
		{
			public const int APPMARKER_LogApplicationMarker = (int)TraceEventType.Verbose;
			public const int CRITICAL_LogImportant = (int)TraceEventType.Critical;
			public const int ERROR_LogError = (int)TraceEventType.Error;
			public const int INFORMATION_LogGeneral = (int)TraceEventType.Information;
			public const int TRACE_LogAlways = (int)TraceEventType.Verbose;
			public const int WARNING_LogWarning = (int)TraceEventType.Warning;
		}
		public class LoggingLevels
		{
			public const int TRACE_LEVEL_ALL = (int)TraceEventType.Verbose;
			public const int TRACE_LEVEL_DEVICE_DISCOVERY_SETTINGS = (int)TraceEventType.Verbose;
			public const int TRACE_LEVEL_DISCOVERY_EXECUTION = (int)TraceEventType.Verbose;
			public const int TRACE_LEVEL_DISCOVERY_PROGRESS = (int)TraceEventType.Verbose;
		}
		public const int MEASURE = (int)TraceEventType.Verbose;
		public const int METHODNAMEIN = (int)TraceEventType.Verbose;
		public const int METHODNAMEOUT = (int)TraceEventType.Verbose;
		public const int METHOD_DATA = (int)TraceEventType.Verbose;
		public const int METHOD_ENTRY = (int)TraceEventType.Verbose;
		public const int METHOD_EXIT = (int)TraceEventType.Verbose;
		public const int METHOD_PARAMETERS = (int)TraceEventType.Verbose;
		public const int MSG_ENTERING = (int)TraceEventType.Verbose;
		public const int MSG_PROGRESS = (int)TraceEventType.Verbose;
		public class MessageSources
		{
			public const int NxtDevice = (int)TraceEventType.Verbose;
		}
		public class Modules
		{
			public const int TELVOTEC_PROTOCOL = (int)TraceEventType.Verbose;
		}
		public class ObneVexTrace
		{
			public const int ACTIONS = (int)TraceEventType.Verbose;
			public const int EXCEPTION = (int)TraceEventType.Error;
		}
		/// <summary>
		/// The ids from here to TRACE_EVENT_WARNING are flat constants; severity comes only from
		/// the TraceEventType passed alongside them.
		/// </summary>
		public const int PRINT_MESSAGE_ID = (int)TraceEventType.Verbose;
		public class ProtocolMessageEvents
		{
			public const int TelvotecProtocolCreated = (int)TraceEventType.Verbose;
		}
		public const int RESPONSE_EVENT_ID = (int)TraceEventType.Verbose;
		public const int RET_ERROR = (int)TraceEventType.Error;
		public const int RET_WARNING = (int)TraceEventType.Warning;
		/// <summary>
		/// FUNCTION_ENTRY and FUNCTION_FAILURE are event ids (16 and 2), not return values.
		/// </summary>
		public class ResultCodes
		{
			public const int FUNCTION_ENTRY = (int)TraceEventType.Verbose;
			public const int FUNCTION_FAILURE = (int)TraceEventType.Error;
		}
		public const int SETTINGS_TRACE_FILTER = (int)TraceEventType.Verbose;
		public const int STARTUP_TRACE_FILTER = (int)TraceEventType.Verbose;
		public const int STATE_NOT_EXPECTED_S = (int)TraceEventType.Verbose;
		public class TEC
		{
			public const int CONSTRUCTOR = (int)TraceEventType.Verbose;
			public const int INITIALIZE = (int)TraceEventType.Verbose;
			public const int MESSAGE = (int)TraceEventType.Verbose;
		}
		public const int TEST_METHOD = (int)TraceEventType.Verbose;
		public const int TEXT_LOG_DETAILED = (int)TraceEventType.Verbose;
		public const int TEXT_LOG_ERROR = (int)TraceEventType.Error;
		public const int TEXT_LOG_NORMAL = (int)TraceEventType.Verbose;
		public const int TEXT_LOG_SEPERATOR = (int)TraceEventType.Verbose;
		public const int TEXT_LOG_WARNING = (int)TraceEventType.Warning;
		/// <summary>
		/// DebuggingErrors and DebuggingInfo are single values, 2 and 8, not the bounds of a range.
		/// </summary>
		public class TPV_EventRange
		{
			public const int DebuggingErrors = (int)TraceEventType.Error;
			public const int DebuggingInfo = (int)TraceEventType.Information;
		}
		public const int TRACE_DEVICES = (int)TraceEventType.Verbose;
		public const int TRACE_DLL_ENTRY = (int)TraceEventType.Verbose;
		public const int TRACE_DLL_EXIT = (int)TraceEventType.Verbose;
		public const int TRACE_ERROR = (int)TraceEventType.Error;
		public const int TRACE_ERRORS = (int)TraceEventType.Error;
		public const int TRACE_ERROR_ID = (int)TraceEventType.Error;
		public const int TRACE_EVENT_CONSTRUCTOR = (int)TraceEventType.Verbose;
		public const int TRACE_EVENT_DESTRUCTOR = (int)TraceEventType.Verbose;
		public const int TRACE_EVENT_ERROR = (int)TraceEventType.Error;
		public const int TRACE_EVENT_ID_ERROR = (int)TraceEventType.Error;
		public const int TRACE_EVENT_ID_LOW_LEVEL = (int)TraceEventType.Verbose;
		public const int TRACE_EVENT_ID_TMP = (int)TraceEventType.Verbose;
		public const int TRACE_EVENT_ID_WARNING = (int)TraceEventType.Warning;
		public const int TRACE_EVENT_INFORMATION = (int)TraceEventType.Information;
		public const int TRACE_EVENT_METHOD = (int)TraceEventType.Verbose;
		public const int TRACE_EVENT_METHOD_START = (int)TraceEventType.Verbose;
		/// <summary>
		/// COMMUNICATIONS, PROCESS and SPECIAL all resolve to 16, so only ERROR (2) stands apart in
		/// this group.
		/// </summary>
		public class TRACE_EVENT_NUMBER
		{
			public const int COMMUNICATIONS = (int)TraceEventType.Verbose;
			public const int ERROR = (int)TraceEventType.Error;
			public const int PROCESS = (int)TraceEventType.Verbose;
			public const int SPECIAL = (int)TraceEventType.Verbose;
		}
		public const int TRACE_EVENT_SETACCESSOR = (int)TraceEventType.Verbose;
		public const int TRACE_EVENT_STATUS = (int)TraceEventType.Verbose;
		public const int TRACE_EVENT_TIMEDIFF = (int)TraceEventType.Verbose;
		public const int TRACE_EVENT_WARNING = (int)TraceEventType.Warning;
		public const int TRACE_EXCEPTION = (int)TraceEventType.Error;
		public const int TRACE_EXCEPTIONS = (int)TraceEventType.Error;
		public const int TRACE_EXIT = (int)TraceEventType.Verbose;
		public const int TRACE_EXTENDED = (int)TraceEventType.Verbose;
		public const int TRACE_EXTERNAL_CALL = (int)TraceEventType.Verbose;
		public const int TRACE_FUNCTION_ENTRY = (int)TraceEventType.Verbose;
		public const int TRACE_ID = (int)TraceEventType.Verbose;
		public const int TRACE_INFO = (int)TraceEventType.Information;
		public const int TRACE_INFORMATION = (int)TraceEventType.Information;
		public const int TRACE_INITIALIZATION = (int)TraceEventType.Verbose;
		public const int TRACE_LEVEL_ERROR = (int)TraceEventType.Error;
		public const int TRACE_LEVEL_INFORMATION = (int)TraceEventType.Information;
		public const int TRACE_LEVEL_VERBOSE = (int)TraceEventType.Verbose;
		public const int TRACE_LEVEL_WARNING = (int)TraceEventType.Warning;
		/// <summary>
		/// ERROR_WARNING carries Error, 2, so a listener filtering on id sees it as an error rather
		/// than a warning.
		/// </summary>
		public class TRACE_MODE
		{
			public const int ASPECT = (int)TraceEventType.Verbose;
			public const int DATA_TRANSFER = (int)TraceEventType.Verbose;
			public const int ERROR_WARNING = (int)TraceEventType.Error;
			public const int INTENSIVE = (int)TraceEventType.Verbose;
		}
		public const int TRACE_QUEUE_PROCESS = (int)TraceEventType.Verbose;
		public const int TRACE_RECEIVE = (int)TraceEventType.Verbose;
		public const int TRACE_TIMING_END = (int)TraceEventType.Verbose;
		public const int TRACE_TIMING_START = (int)TraceEventType.Verbose;
		public const int TRACE_VERBOSE = (int)TraceEventType.Verbose;
		public const int TRACE_VERBOSE_PROTOCOL_MESSAGE = (int)TraceEventType.Verbose;
		public const int TRACE_VIEW_CALL = (int)TraceEventType.Verbose;
		public const int TRACE_WARNING = (int)TraceEventType.Warning;
		public const int TRACE_WARNINGS = (int)TraceEventType.Warning;
		public const int TRACE_WARNING_ID = (int)TraceEventType.Warning;
		public const int TRACE_XML = (int)TraceEventType.Verbose;
		/// <summary>
		/// Framework is Verbose (16) and General is Information (8).
		/// </summary>
		public class Trace
		{
			public const int Framework = (int)TraceEventType.Verbose;
			public const int General = (int)TraceEventType.Information;
		}
		public class TraceBits
		{
			public const int ClassEntryAndExit = (int)TraceEventType.Verbose;
			public const int Error = (int)TraceEventType.Error;
		}
		public class TraceEventId
		{
			public const int ErrorEvent = (int)TraceEventType.Error;
			public const int FUNCTION_ENTRY = (int)TraceEventType.Verbose;
			public const int InformationalEvent = (int)TraceEventType.Information;
			public const int VERBOSE = (int)TraceEventType.Verbose;
			public const int VerboseEventId = (int)TraceEventType.Verbose;
			public const int WARNING = (int)TraceEventType.Warning;
			public const int WarningEvent = (int)TraceEventType.Warning;
		}
		public class TraceEventLogMessage
		{
			public const int TraceInternal = (int)TraceEventType.Verbose;
			public const int TraceMessageBox = (int)TraceEventType.Verbose;
			public const int TraceMessageOnly = (int)TraceEventType.Verbose;
			public const int TraceScreen = (int)TraceEventType.Verbose;
		}
		public const int TraceEventType_Error = (int)TraceEventType.Error;
		public const int TraceEventType_Hexdump = (int)TraceEventType.Verbose;
		public const int TraceEventType_Proliferation = (int)TraceEventType.Verbose;
		/// <summary>
		/// Unlike the other groups, this class has instance properties as well as constants, so
		/// callers need a TraceEvents object to read Verbose or TRACE_EVENT_ID. The properties are
		/// evaluated at run time and are not copied into callers the way the consts are.
		/// </summary>
		public class TraceEvents
		{
			/// <summary>Event type of the verbose trace events that an owner of this set writes.</summary>
			public TraceEventType Verbose { get { return TraceEventType.Verbose; } }
			/// <summary>The event ids an owner of this set writes its method events with.</summary>
			public TraceEventIds TRACE_EVENT_ID { get { return new TraceEventIds(); } }
			/// <summary>
			/// Read through a new TraceEventIds built on each TRACE_EVENT_ID access. The values are
			/// fixed: ENTER_METHOD 16, LOAD_SETTINGS 8, CATCH_EXCEPTION 2.
			/// </summary>
			public class TraceEventIds
			{
				public int ENTER_METHOD { get { return (int)TraceEventType.Verbose; } }
				public int LOAD_SETTINGS { get { return (int)TraceEventType.Information; } }
				public int CATCH_EXCEPTION { get { return (int)TraceEventType.Error; } }
			}
			/// <summary>
			/// These constants belong to TraceEvents itself and are reachable without an instance,
			/// unlike the properties above.
			/// </summary>
			public const int Detail = (int)TraceEventType.Verbose;
			public const int Exception = (int)TraceEventType.Error;
			public const int Exceptions = (int)TraceEventType.Error;
			public const int General = (int)TraceEventType.Information;
			public const int Important = (int)TraceEventType.Information;
			public const int Testing = (int)TraceEventType.Verbose;
			public const int Warnings = (int)TraceEventType.Warning;
			public const int Xml_Event = (int)TraceEventType.Verbose;
			public const int TraceError = (int)TraceEventType.Error;
			public const int TraceInformation = (int)TraceEventType.Information;
			public const int TraceWarning = (int)TraceEventType.Warning;
		}
		/// <summary>
		/// The library-named ids and StartupOrder all share Verbose (16), so they do not
		/// distinguish one library's events from another's.
		/// </summary>
		public class TraceId
		{
			public const int AudioStreamerLibrary = (int)TraceEventType.Verbose;
			public const int CommonLibrary = (int)TraceEventType.Verbose;
			public const int StartupOrder = (int)TraceEventType.Verbose;
		}
		/// <summary>
		/// Fault is the only Critical member (1). The construction, communication and device names
		/// are all Verbose (16).
		/// </summary>
		public class TraceLevel
		{
			public const int CONTROL_OBJECT_CONSTRUCT = (int)TraceEventType.Verbose;
			public const int DATA_COMMUNICATION = (int)TraceEventType.Verbose;
			public const int DEVICE = (int)TraceEventType.Verbose;
			public const int ERROR = (int)TraceEventType.Error;
			public const int Fault = (int)TraceEventType.Critical;
			public const int INFO = (int)TraceEventType.Information;
			public const int MethodEntry = (int)TraceEventType.Verbose;
			public const int Warning = (int)TraceEventType.Warning;
		}
		public class TraceLevelType
		{
			public const int EnterExitMethod = (int)TraceEventType.Verbose;
		}
		public class TraceLevels
		{
			public const int Ctors = (int)TraceEventType.Verbose;
			public const int DeviceCtor = (int)TraceEventType.Verbose;
			public const int Error = (int)TraceEventType.Error;
			public const int Info = (int)TraceEventType.Information;
			public const int Track = (int)TraceEventType.Verbose;
			public const int Warning = (int)TraceEventType.Warning;
		}
		/// <summary>
		/// MAJOR_ERROR is Critical (1) and MINOR_ERROR is Error (2), so the two error grades are
		/// the only members carrying different levels.
		/// </summary>
		public class TraceLogClass
		{
			public const int DEBUG_ERROR = (int)TraceEventType.Error;
			public const int MAJOR_ERROR = (int)TraceEventType.Critical;
			public const int MINOR_ERROR = (int)TraceEventType.Error;
			public const int TOUR_START = (int)TraceEventType.Verbose;
			public const int TOUR_STOP = (int)TraceEventType.Verbose;
			public const int UNCATEGORIZED = (int)TraceEventType.Verbose;
		}
		public class TraceOutputTypes
		{
			public const int Information = (int)TraceEventType.Information;
			public const int Verbose = (int)TraceEventType.Verbose;
			public const int Warning = (int)TraceEventType.Warning;
		}
		public class TraceParamsMask
		{
			public const int MaskCommandAndResponse = (int)TraceEventType.Verbose;
		}
		/// <summary>
		/// NO_TRACE is Verbose (16), and TRACE_EVENT applies no special handling to it.
		/// </summary>
		public class TracePoints
		{
			public const int ERROR = (int)TraceEventType.Error;
			public const int NO_TRACE = (int)TraceEventType.Verbose;
		}
		public class TracingEnum
		{
			public const int Tracing_Level_1 = (int)TraceEventType.Verbose;
		}
		/// <summary>
		/// The digit in TxError2 and TxWarning5 is part of the name only; the values are 2 and 4.
		/// </summary>
		public const int TxCriticalEvent = (int)TraceEventType.Critical;
		public const int TxError2 = (int)TraceEventType.Error;
		public const int TxMethodEnter = (int)TraceEventType.Verbose;
		public const int TxStart = (int)TraceEventType.Verbose;
		public const int TxStop = (int)TraceEventType.Verbose;
		public const int TxWarning5 = (int)TraceEventType.Warning;
		public class USER_TRACE_TYPES
		{
			public const int DIAGNOSTIC_TRACING = (int)TraceEventType.Verbose;
		}
		public const int Unicast_TRACE_FILTER = (int)TraceEventType.Verbose;
		/// <summary>
		/// CaughtException and IgnoredException both carry Error (2). InformationalMessage carries
		/// Information (8), and Index carries Verbose (16).
		/// </summary>
		public class UserDefinedEventId
		{
			public const int CaughtException = (int)TraceEventType.Error;
			public const int IgnoredException = (int)TraceEventType.Error;
			public const int Index = (int)TraceEventType.Verbose;
			public const int InformationalMessage = (int)TraceEventType.Information;
		}
		/// <summary>
		/// VERBOSE, VERBOSE_ALL and VERBOSE_TRACE are the same value, 16. The same holds for
		/// WARNING and WARNING_ALL at 4.
		/// </summary>
		public const int VERBOSE = (int)TraceEventType.Verbose;
		public const int VERBOSE_ALL = (int)TraceEventType.Verbose;
		public const int VERBOSE_TRACE = (int)TraceEventType.Verbose;
		public const int WARNING = (int)TraceEventType.Warning;
		public const int WARNING_ALL = (int)TraceEventType.Warning;
		/// <summary>
		/// Only MSG_ERROR_RECEIVED carries Error (2); the entry, exit and event members are all
		/// Verbose (16).
		/// </summary>
		public class eMessages
		{
			public const int MSG_ERROR_RECEIVED = (int)TraceEventType.Error;
			public const int MSG_INTERESTING_EVENT = (int)TraceEventType.Verbose;
			public const int MSG_METHOD_ENTER = (int)TraceEventType.Verbose;
			public const int MSG_METHOD_EXIT = (int)TraceEventType.Verbose;
		}
	}
}
