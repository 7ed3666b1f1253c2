/*
 * Extends a mass-notification streamer device with status tracking and control of four attached
 * boards: an MPB, a PMB and two APBs. InitializeProperties resets the four board-detail fields
 * without raising notifications, then registers the handler for response code 224. CloseConnection
 * resets the same details through the properties, so listeners see the change. The query and
 * control methods only build a command and add it to the transmit queue. Replies arrive later
 * through ProcessMoxaResponse, which looks up the handler for the response's command code in
 * messageHandlers; the status handler copies each board's details into the properties, and the
 * Is...Connected and Is...Online methods read them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using ObneVex.Protocol.NxtBoards.Commands;
using ObneVex.Protocol.Teensy.Responses;
using ObneVex.Protocol.Teensy.BaseClasses;
using MassNotificationLibrary.Devices;
using MassNotificationLibrary.Protocol.Teensy.Apb.BaseClasses;
using PanTiltLibrary.Protocol.Telvotec;

namespace ObneVex.Devices {
    [System.Runtime.InteropServices.ComVisible(false)]
    
    public class NxtBoardControlledDevice : TelvotecMassNotificationStreamerIoDevice, INxtBoardControlledDevice {

        /// <summary>
        /// Prefixed to every trace message this class writes, so the method names in the log are
        /// qualified by it.
        /// </summary>
        private const string className = "TeensyControlledDevice";
        

        /// <summary>
        /// Explicit ids 1 through 9 for the switchable power outputs; because each value is fixed,
        /// reordering the members does not change them.
        /// </summary>
        public enum PowerOutIdType {
            Apb1PowerOut = 1,
            Apb2PowerOut = 2,
            K300PowerOut = 3,
            CameraPowerOut = 4,
            MaxaBeamPowerOut = 5,
            LaserDazzlerPowerOut = 6,
            RangeFinderPowerOut = 7,
            ScHubPowerOut = 8,
            MotorsPowerOut = 9
        }

        #region properties

        /// <summary>
        /// Backing field; InitializeProperties writes it directly so that no change notification
        /// fires during setup.
        /// </summary>
        private MpbBoardDetailsType mpbDetails;
        public MpbBoardDetailsType MpbDetails {
            get {
                return mpbDetails;
            }

            set {
                // The setter calls Equals on the current value, so the field must be non-null
                // before the first set; PropertyChanged fires only when the details differ, so
                // repeated identical status replies raise no events.
                if (!mpbDetails.Equals(value)) {
                    mpbDetails = value;
                    OnPropertyChanged("MpbDetails");
                }
            }
        }

        private PmbBoardDetailsType pmbDetails;
        public PmbBoardDetailsType PmbDetails {
            get {
                return pmbDetails;
            }

            set {
                if (!pmbDetails.Equals(value)) {
                    pmbDetails = value;
                    OnPropertyChanged("PmbDetails");
                }
            }
        }

        /// <summary>
        /// APB 1 and APB 2 have separate fields, and IsApbConnected and IsApbOnline choose between
        /// them by number.
        /// </summary>
        private ApbBoardDetailsType apb1Details;
        public ApbBoardDetailsType Apb1Details {
            get {
                return apb1Details;
            }

            set {
                if (!apb1Details.Equals(value)) {
                    apb1Details = value;
                    OnPropertyChanged("Apb1Details");
                }
            }
        }

        private ApbBoardDetailsType apb2Details;
        public ApbBoardDetailsType Apb2Details {
            get {
                return apb2Details;
            }

            set {
                if (!apb2Details.Equals(value)) {
                    apb2Details = value;
                    OnPropertyChanged("Apb2Details");
                }
            }
        }
        #endregion


        /// <param name="remoteIpAddress">originating end point of message</param>
        /// <param name="response">response message received from client</param>
        /// <param name="command">command sent by this service to client that caused response message</param>
        protected delegate void ProcessMoxaResponseDelegate(IPEndPoint remoteIpAddress, MoxaResponse response, MoxaCommand command = null);

        /// <summary>
        /// Maps a response CommandCode byte to its handler. AddResponseHandler creates it lazily,
        /// and ProcessMoxaResponse reads it and needs it non-null, so InitializeResponseHandlers
        /// must have run first.
        /// </summary>
        protected Dictionary<byte, ProcessMoxaResponseDelegate> messageHandlers;


        #region constructors and initializers
        
        /// <summary>
        /// Only traces; the board details and the handler table are set up by InitializeProperties,
        /// not here.
        /// </summary>
        protected NxtBoardControlledDevice()
        {
            const string methodName = "()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);
        }

        /// <summary>
        /// closes channels and resets the board details
        /// </summary>
        /// <param name="reason">human readable string containing an explanation of reason for close</param>
        protected override void CloseConnection(string reason)
        {
            string methodName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);

            // Assigning through the properties rather than the fields raises PropertyChanged for
            // each board whose details differ from a new default instance; the board details are
            // reset before the base class closes the channels.
            MpbDetails = new MpbBoardDetailsType();
            PmbDetails = new PmbBoardDetailsType();
            Apb1Details = new ApbBoardDetailsType();
            Apb2Details = new ApbBoardDetailsType();

            base.CloseConnection(reason);
        }

        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);

            // Fields are set directly so that no notifications fire during initialization; they
            // must be non-null before any property setter or status handler calls Equals on them.
            mpbDetails = new MpbBoardDetailsType();
            pmbDetails = new PmbBoardDetailsType();
            apb1Details = new ApbBoardDetailsType();
            apb2Details = new ApbBoardDetailsType();
            
            base.InitializeProperties();

            // Handlers are registered after base initialization; InitializeResponseHandlers is
            // virtual, so subclasses can add their own codes.
            InitializeResponseHandlers();
        }
        #endregion constructors and initializers

        //****************************************************************************
        #region methods

        /// <summary>
        /// queries lower serial devices for more information
        /// does not block, doesn't wait for a response
        /// </summary>
        public override void QueryStatus()
        {
            const string methodName = "::QueryStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);

            // The base query runs first, then the board-detail request is queued; neither step
            // waits for a reply.
            base.QueryStatus();

            GetNxtBoardsStatusDetailCommand cmd = new GetNxtBoardsStatusDetailCommand();
            AddCommandToTransmitQueue(cmd);
        }

        public bool IsMpbConnected()
        {
            // Null details count as not connected.
            return ((MpbDetails != null) &&
                    (MpbDetails.ConnectionState == ConnectionStateType.Connected));
        }

        public bool IsMpbOnline()
        {
            // Online means connected and in neither FATALLY_FAULTED nor LOWPOWER status; any other
            // status counts as online.
            return (IsMpbConnected() &&
                (MpbDetails.Status != OperationalStatusType.FATALLY_FAULTED) &&
                (MpbDetails.Status != OperationalStatusType.LOWPOWER));
        }

        public bool IsPmbConnected()
        {
            return ((PmbDetails != null) &&
                    (PmbDetails.ConnectionState == ConnectionStateType.Connected));
        }

        public bool IsPmbOnline()
        {
            return (IsPmbConnected() &&
                (PmbDetails.Status != OperationalStatusType.FATALLY_FAULTED) &&
                (PmbDetails.Status != OperationalStatusType.LOWPOWER));
        }

        public bool IsApbConnected(byte apbNumber)
        {
            // Only 1 and 2 are valid; for example, IsApbConnected(0) or IsApbConnected(3) throws
            // IndexOutOfRangeException instead of returning false.
            switch (apbNumber)
            {
                case 1:
                    return ((Apb1Details != null) &&
                        (Apb1Details.ConnectionState == ConnectionStateType.Connected));
                case 2:
                    return ((Apb2Details != null) &&
                        (Apb2Details.ConnectionState == ConnectionStateType.Connected));
                default:
                    throw new IndexOutOfRangeException("NxtBoardControlledDevice only supports apbNumber 1 or 2");
            }
        }

        public bool IsApbOnline(byte apbNumber)
        {
            switch (apbNumber)
            {
            case 1:
                    // The connection check runs first, so when the details are null the Status
                    // reads are short-circuited away.
                    return (IsApbConnected(apbNumber) &&
                        (Apb1Details.Status != OperationalStatusType.FATALLY_FAULTED) &&
                        (Apb1Details.Status != OperationalStatusType.LOWPOWER));
                case 2:
                    return (IsApbConnected(apbNumber) &&
                        (Apb2Details.Status != OperationalStatusType.FATALLY_FAULTED) &&
                        (Apb2Details.Status != OperationalStatusType.LOWPOWER));
                default:
                    throw new IndexOutOfRangeException("NxtBoardControlledDevice only supports apbNumber 1 or 2");
            }
        }

        public override bool IsAmplifierOn(byte ampIndex)
        {
            // The list entry is cast to ApbDetailsType, so an entry of another type throws
            // InvalidCastException; any status other than LOWPOWER, including FATALLY_FAULTED,
            // counts as on.
            ApbDetailsType amp = (ApbDetailsType)AmplifierDetailsList[ampIndex];
            return (amp.Status != OperationalStatusType.LOWPOWER);
        }

        public void QueryAllBoardsStatusDetail()
        {
            const string methodName = "::QueryTeensyDetails";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);
            // Sends the same request that QueryStatus queues, but any exception while building or
            // queueing the command is logged as a warning and swallowed instead of reaching the
            // caller.
            try
            {
                GetNxtBoardsStatusDetailCommand command = new GetNxtBoardsStatusDetailCommand();
                AddCommandToTransmitQueue(command);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                    className + methodName + ": " + ex.Message);
            }
        }
        

        public void SetPowerOutput(SetNxtBoardPowerOutStateCommand.PowerOutIdParameterType outputId, bool newState)
        {
            const string methodName = "::SetPowerOutput";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);

            // Only queues the command; the output state is not changed locally, and this class
            // registers no reply handler for it.
            SetNxtBoardPowerOutStateCommand command = new SetNxtBoardPowerOutStateCommand(outputId, newState);
            AddCommandToTransmitQueue(command);
        }

        public void ResetMpb()
        {
            const string methodName = "::ResetMpb";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);

            // The MPB reset passes 0 as the board number; ResetApb is the only reset here that
            // passes a real number.
            ResetNxtBoardCommand command = new ResetNxtBoardCommand(ResetNxtBoardCommand.BoardIdParameterType.Mpb, 0);
            AddCommandToTransmitQueue(command);
        }

        public void ResetApb(byte apbNumber)
        {
            const string methodName = "::ResetApb";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);

            // apbNumber is forwarded as-is, without the 1-or-2 check that IsApbConnected applies.
            ResetNxtBoardCommand command = new ResetNxtBoardCommand(ResetNxtBoardCommand.BoardIdParameterType.Apb, apbNumber);
            AddCommandToTransmitQueue(command);
        }

        public void ResetMpbUsbHub()
        {
            const string methodName = "::ResetMpbUsbHub";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);

            ResetMpbUsbHubCommand command = new ResetMpbUsbHubCommand();
            AddCommandToTransmitQueue(command);
        }

        public void ResetPmb()
        {
            const string methodName = "::ResetPmb";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);

            ResetNxtBoardCommand command = new ResetNxtBoardCommand(ResetNxtBoardCommand.BoardIdParameterType.Pmb, 0);
            AddCommandToTransmitQueue(command);
        }

        public void ResetPmbUsbHub()
        {
            const string methodName = "::ResetPmbUsbHub";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);

            ResetPmbUsbHubCommand command = new ResetPmbUsbHubCommand();
            AddCommandToTransmitQueue(command);
        }

        public void SetPmbMotorFanState(bool fan1, bool fan2)
        {
            const string methodName = "::SetMpbMotorFanState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);

            // Both fan flags travel in the same command.
            SetPmbMotorFanStateCommand command = new SetPmbMotorFanStateCommand(fan1, fan2);
            AddCommandToTransmitQueue(command);
        }



        protected virtual void InitializeResponseHandlers()
        {
            const string methodName = "::initializeCommandHandlers";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);

            // Code 224 is routed to the board-status parser. Because AddResponseHandler keeps the
            // first handler registered for a code, an override that registers 224 before calling
            // this base method keeps its own handler.
            AddResponseHandler(224, processGetTeensyDetailedStatus);
         }

        protected bool ProcessMoxaResponse(IPEndPoint remoteIpEndpoint, MoxaResponse response, MoxaCommand command)
        {
            const string methodName = "ProcessMoxaResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                (className + "::" + methodName));
            // Unknown codes are logged as errors, and the method falls through to return false.
            if (!messageHandlers.ContainsKey(response.CommandCode))
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                    methodName + "," + remoteIpEndpoint + ",command #" +
                    response.CommandCode + ": not supported");
            }
            else
            {
                try
                {
                    ProcessMoxaResponseDelegate handlerDelegate = messageHandlers[response.CommandCode];
                    // The delegate runs synchronously; true is returned only when it completes
                    // without throwing.
                    handlerDelegate.Invoke(remoteIpEndpoint, response, command);
                    return true;
                }
                catch (Exception ex)
                {
                    // A handler exception is logged as a warning, using its inner exception when
                    // there is one, and false is returned; the exception does not propagate.
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                        methodName + "," + remoteIpEndpoint + ",command #" +
                        response.CommandCode + ": " + (ex.InnerException ?? ex));
                }
            }
            return false;
        }
        #endregion methods
        //****************************************************************************

        //****************************************************************************
        #region response handlers
        private void processGetTeensyDetailedStatus(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            const string methodName = "::processGetTeensyDetailedStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);

            // Parses the raw reply into the four board records.
            GetNxtBoardStatusDetailResponse getTeensyStatus = new GetNxtBoardStatusDetailResponse(response);
            if (getTeensyStatus == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                    className + methodName + ": getAmplifierDetails == null");
                return;
            }

            // Each board is compared and assigned on its own, through its property so
            // PropertyChanged fires; for example, a reply where only APB 2 changed raises only
            // Apb2Details.
            if ((mpbDetails == null) || 
                (!mpbDetails.Equals(getTeensyStatus.MpbDetails)))
            {
                MpbDetails = getTeensyStatus.MpbDetails;
            }

            if ((pmbDetails == null) ||
                (!pmbDetails.Equals(getTeensyStatus.PmbDetails)))
            {
                PmbDetails = getTeensyStatus.PmbDetails;
            }

            if ((apb1Details == null) ||
                (!apb1Details.Equals(getTeensyStatus.Apb1Details)))
            {
                Apb1Details = getTeensyStatus.Apb1Details;
            }

            if ((apb2Details == null) ||
                (!apb2Details.Equals(getTeensyStatus.Apb2Details)))
            {
                Apb2Details = getTeensyStatus.Apb2Details;
            }
        }


        protected void AddResponseHandler(byte command, ProcessMoxaResponseDelegate handler)
        {
            const string methodName = "::AddCommandHandler";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);

            // The table is created on the first registration, so the order in which handlers are
            // added does not matter.
            if (messageHandlers == null)
            {
                messageHandlers = new Dictionary<byte, ProcessMoxaResponseDelegate>();
            }
            // Duplicate codes are ignored silently: the first handler registered for a code stays
            // in place.
            if (messageHandlers.ContainsKey(command))
            {
                return;
            }
            messageHandlers.Add(command, handler);
        }

        #endregion response handlers
        //****************************************************************************
    }
}
