using System;
using System.Collections.Generic;
using System.Diagnostics;
using CommonLibrary;

namespace RouterLibrary.Protocol.MikroTik
{
	/// <summary>
	/// Class for MikroTik login responses
	/// </summary>
	class LoginResponse : MikroTikResponse
	{
		private const string className = "LoginResponse";

		/// <summary>
		/// Login response constructor
		/// </summary>
		/// <param name="response">(MikroTikResponse) response to process</param>
		public LoginResponse(MikroTikResponse response) : base(response)
		{
			string methodName = "::LoginResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName + "(MikroTikResponse)");
		}
	}


	class LoginHashResponse : MikroTikResponse
	{
		private const string className = "LoginHashResponse";

		public string Hash { get; private set; }

		public LoginHashResponse(MikroTikResponse response) : base(response)
		{
			string methodName = "::LoginHashResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName + "(MikroTikResponse)");

			Hash = string.Empty;

			// If "ret=" is absent, Split returns the whole Message as one element, so Hash becomes
			// the entire message. If "ret=" is present, Hash is the text after its last
			// occurrence.
			string[] components = Message.Split(new string[] { "ret=" }, StringSplitOptions.None);

			if(components.Length == 0)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventFilter.Error, className + methodName + ": Message.Split <= 0: " + Message);
				Error = true;
			}
			else
			Hash = components[components.Length - 1];
		}
	}

	class SystemPackageGetallResponse : MikroTikResponse
	{
		private const string className = "SystemPackageGetallResponse";

		public string Version { get; private set; }

		public List<SystemPackageGetallFieldsType> SystemPackageGetallFieldsList { get; private set; }

		#region Constructors
		/// <summary>
		/// SystemPackageGetallResponse constructor
		/// </summary>
		/// <param name="dataBuffer">(byte[]) buffer to create object from</param>
		/// <param name="startIndex">(int) index in dataBuffer to start processing</param>
		/// <param name="dataLength">(int) length of data in dataBuffer</param>
		public SystemPackageGetallResponse(byte[] dataBuffer, int startIndex, int dataLength) : base(dataBuffer, startIndex, dataLength)
		{
			string methodName = "::SystemPackageGetallResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);

			Version = string.Empty;

			// The list is created before any early return, so callers see an empty list rather
			// than null.
			SystemPackageGetallFieldsList = new List<SystemPackageGetallFieldsType>();

			// An error reply stops parsing and leaves Version empty.
			if (Error)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName + ": Error: " + Message);
				return;
			}

			if (!Success)
			{
				return;
			}

			//ensure there are response messages to process
			if (null == ResponseStrings)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName);
				return;
			}
			//no data
			else if (ResponseStrings.Count <= 0)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName);
				return;
			}

			// Index 0 is skipped; each block runs from the item after the previous marker up to
			// the next start or done marker.
			int startIndex1 = 1;
			int startIndex2 = startIndex1;
			while (startIndex1 < ResponseStrings.Count)
			{
				if (ResponseStrings[startIndex1] == RESPONSE_START || ResponseStrings[startIndex1] == RESPONSE_DONE)
				{
					SystemPackageGetallFieldsType response = new SystemPackageGetallFieldsType(ResponseStrings, startIndex2, startIndex1);

					if (response.IsValidResponse)
					{
						SystemPackageGetallFieldsList.Add(response);
						// When several packages are listed, Version ends up as that of the last
						// valid one.
						Version = response.Version;
					}
					else
					{
						Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName);
					}
					startIndex2 = startIndex1 + 1;
				}
				startIndex1++;
			}

			// did we end up with a valid list?
			if (null == SystemPackageGetallFieldsList || SystemPackageGetallFieldsList.Count <= 0)
			{
				Error = true;
			}
		}
		#endregion Constructors
	}


	class IpAddressGetallReponse : MikroTikResponse
	{
		private const string className = "IpAddressGetallReponse";

		/// <summary>
		/// IpAddressGetallReponse constructor
		/// </summary>
		/// <param name="dataBuffer">(byte[]) buffer to create object from</param>
		/// <param name="startIndex">(int) index in dataBuffer to start processing</param>
		/// <param name="dataLength">(int) length of data in dataBuffer</param>
		public IpAddressGetallReponse(byte[] dataBuffer, int startIndex, int dataLength) : base(dataBuffer, startIndex, dataLength)
		{
			string methodName = "::IpAddressGetallReponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);

			// The list is created before any early return, so it is never null afterwards.
			IpAddressGetallFieldsList = new List<IpAddressGetallFieldsType>();

			if (Error)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName + ": Error: " + Message);
				return;
			}

			if (!Success)
			{
				return;
			}

			//ensure there are response messages to process
			if (null == ResponseStrings)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName);
				return;
			}
			//no data
			else if (ResponseStrings.Count <= 0)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName);
				return;
			}

			// Blocks are split at start or done markers, starting after index 0; each block spans
			// from startIndex2 up to the marker at startIndex1.
			int startIndex1 = 1;
			int startIndex2 = startIndex1;
			while (startIndex1 < ResponseStrings.Count)
			{
				if (ResponseStrings[startIndex1] == RESPONSE_START || ResponseStrings[startIndex1] == RESPONSE_DONE)
				{
					IpAddressGetallFieldsType response = new IpAddressGetallFieldsType(ResponseStrings, startIndex2, startIndex1);

					if (response.IsValidResponse)
					{
						IpAddressGetallFieldsList.Add(response);
					}
					else
					{
						Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName);

					}
					startIndex2 = startIndex1 + 1;
				}
				startIndex1++;
			}

			// did we end up with a valid list?
			if (null == IpAddressGetallFieldsList || IpAddressGetallFieldsList.Count <= 0)
			{
				Error = true;
			}
		}

		public List<IpAddressGetallFieldsType> IpAddressGetallFieldsList { get; private set; }
	}


	/// <summary>
	/// /ip/address/print response class
	/// </summary>
	class IpAddressPrintResponse : MikroTikResponse
	{
		private const string className = "IpAddressPrintResponse";

		#region Constructors
		/// <summary>
		/// IpAddressPrintResponse constructor
		/// </summary>
		/// <param name="dataBuffer">(byte[]) buffer to create object from</param>
		/// <param name="startIndex">(int) index in dataBuffer to start processing</param>
		/// <param name="dataLength">(int) length of data in dataBuffer</param>
		public IpAddressPrintResponse(byte[] dataBuffer, int startIndex, int dataLength) : base(dataBuffer, startIndex, dataLength)
		{
			string methodName = "::IpAddressPrintResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);

			// The list is created before any early return, so it is never null afterwards.
			IpAddressPrintFieldsList = new List<IpAddressPrintFieldsType>();

			if (Error)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName + ": Error: " + Message);
				return;
			}

			if (!Success)
			{
				return;
			}

			//ensure there are response messages to process
			if (null == ResponseStrings || ResponseStrings.Count <= 0)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName + ": no ResponseStrings");
			}
			else
			{
				int startIndex1 = 1;
				int startIndex2 = startIndex1;
				//parse the response
				while (startIndex1 < ResponseStrings.Count)
				{
					// Each start or done marker closes the block that began after the previous
					// marker.
					if (ResponseStrings[startIndex1] == RESPONSE_START || ResponseStrings[startIndex1] == RESPONSE_DONE)
					{
						IpAddressPrintFieldsType response = new IpAddressPrintFieldsType(ResponseStrings, startIndex2, startIndex1);

						if (response.IsValidResponse)
						{
							IpAddressPrintFieldsList.Add(response);
						}
						else
						{
							Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName);
						}
						startIndex2 = startIndex1 + 1;
					}

					startIndex1++;
				}

				// did we end up with a valid list?
				if (null == IpAddressPrintFieldsList || IpAddressPrintFieldsList.Count <= 0)
				{
					Error = true;
				}
			}
		}
		#endregion Constructors

		#region Public Properties
		public List<IpAddressPrintFieldsType> IpAddressPrintFieldsList { get; private set; }
		#endregion Public Properties
	}


	/// <summary>
	///   "/system/gps/monitor" response class
	/// </summary>
	class SystemGpsMonitorResponse : MikroTikResponse
	{
		private const string className = "SystemGpsMonitorResponse";

		#region Constructors
		/// <summary>
		/// SystemGpsMonitorResponse constructor
		/// </summary>
		/// <param name="dataBuffer">(byte[]) buffer to create object from</param>
		/// <param name="startIndex">(int) index in dataBuffer to start processing</param>
		/// <param name="dataLength">(int) length of data in dataBuffer</param>
		public SystemGpsMonitorResponse(byte[] dataBuffer, int startIndex, int dataLength) : base(dataBuffer, startIndex, dataLength)
		{
			string methodName = "::SystemGpsMonitorResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);

			// A default field set is assigned first, so the property is never null even on error.
			SystemGpsMonitorFields = new SystemGpsMonitorFieldsType();

			if (Error)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName + ": Error: " + Message);
				return;
			}

			if (!Success)
			{
				return;
			}

			//ensure there are response messages to process
			if (null == ResponseStrings || ResponseStrings.Count <= 0)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName + ": no ResponseStrings");
			}
			else
			{

				int startIndex1 = 1;
				int startIndex2 = startIndex1;
				//parse the response
				while (startIndex1 < ResponseStrings.Count)
				{
					// Each block replaces the previous one, so only the last block before a marker
					// is kept.
					if (ResponseStrings[startIndex1] == RESPONSE_START || ResponseStrings[startIndex1] == RESPONSE_DONE)
					{
						SystemGpsMonitorFields = new SystemGpsMonitorFieldsType(ResponseStrings, startIndex2, startIndex1);
					}

					startIndex1++;
				}

				// Validity is judged on that last block only.
				if (null == SystemGpsMonitorFields || !SystemGpsMonitorFields.IsValidResponse)
				{
					Error = true;
				}
			}
		}
		#endregion Constructors

		#region Public Properties
		public SystemGpsMonitorFieldsType SystemGpsMonitorFields { get; private set; }
		#endregion Public Properties
	}


	/// <summary>
	///   "/system/gps/print" response class
	/// </summary>
	class SystemGpsPrintResponse : MikroTikResponse
	{
		private const string className = "SystemGpsPrintResponse";

		#region Constructors
		/// <summary>
		/// SystemGpsPrintResponse constructor
		/// </summary>
		/// <param name="dataBuffer">(byte[]) buffer to create object from</param>
		/// <param name="startIndex">(int) index in dataBuffer to start processing</param>
		/// <param name="dataLength">(int) length of data in dataBuffer</param>
		public SystemGpsPrintResponse(byte[] dataBuffer, int startIndex, int dataLength) : base(dataBuffer, startIndex, dataLength)
		{
			string methodName = "::SystemGpsPrintResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);

			// A default field set is assigned first, so the property is never null even on error.
			SystemGpsPrintFields = new SystemGpsPrintFieldsType();

			if (Error)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName + ": Error: " + Message);
				return;
			}

			if (!Success)
			{
				return;
			}

			//ensure there are response messages to process
			if (null == ResponseStrings || ResponseStrings.Count <= 0)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName + ": no ResponseStrings");
			}
			else
			{
				int startIndex1 = 1;
				int startIndex2 = startIndex1;
				//parse the response
				while (startIndex1 < ResponseStrings.Count)
				{
					// Each block replaces the previous one, so only the last block is kept and
					// checked below.
					if (ResponseStrings[startIndex1] == RESPONSE_START || ResponseStrings[startIndex1] == RESPONSE_DONE)
					{
						SystemGpsPrintFields = new SystemGpsPrintFieldsType(ResponseStrings, startIndex2, startIndex1);
					}
					startIndex1++;
				}

				if (null == SystemGpsPrintFields || !SystemGpsPrintFields.IsValidResponse)
				{
					Error = true;
				}
			}
		}
		#endregion Constructors

		#region Public Properties
		public SystemGpsPrintFieldsType SystemGpsPrintFields { get; private set; }
		#endregion Public Properties
	}
}
