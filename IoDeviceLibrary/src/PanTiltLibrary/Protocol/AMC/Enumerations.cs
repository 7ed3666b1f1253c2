/*
 * Bit flags and codes for the AMC servo drive protocol: access groups, drive status words, drive
 * control words, a status-word index and parameter store and restore selectors. Most of these
 * enums are [Flags] over ushort, with one bit per condition. A raw status word is therefore cast
 * to the enum and tested with a mask or HasFlag, and several bits can be set at once.
 */
using System;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.AMC
{
    /// <summary>
    /// Reserved is 0 and carries no bit, so HasFlag(Reserved) is true for every value.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum AccessGroupType : byte
    {
        Reserved = 0x00,
        Operational = 0x01,
        Tuning = 0x02,
        Comm1 = 0x04
    }

    /// <summary>
    /// Each bit is one condition. For example, a word of 0x0005 means Absolute_Position_Valid and
    /// Negative_Stop_Active.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum ActiveConfigurationStatus : ushort
    {
        Absolute_Position_Valid = 0x0001,
        Positive_Stop_Active = 0x0002,
        Negative_Stop_Active = 0x0004
    }

    /// <summary>
    /// Bridge state bits. For example, 0x0081 decodes as Bridge_Enabled plus External_Brake_Active.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum DriveBridgeStatus : ushort
    {
        Bridge_Enabled = 0x0001,
        Dynamic_Brake_Enabled = 0x0002,
        Stop_Enabled = 0x0004,
        Positive_Stop_Enabled = 0x0008,
        Negative_Stop_Enabled = 0x0010,
        Positive_Torque_Inhibit_Active = 0x0020,
        Negative_Torque_Inhibit_Active = 0x0040,
        External_Brake_Active = 0x0080
    }

    /// <summary>
    /// None (0) is the empty word, and bits are combined with | to build a command. For example,
    /// Software_Disable | Reset_Events gives 0x1001.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum DriveControlWord0 : ushort
    {
        None = 0x0000,
        Software_Disable = 0x0001,
        Zero_Position_Error = 0x0002,
        Phase_Detect = 0x0004,
        Set_Position = 0x0008,
        Motion_Engine_Enable = 0x0010,
        Home_Execute = 0x0020,
        Commanded_Stop = 0x0040,
        Capture_1_Arm = 0x0080,
        Capture_2_Arm = 0x0100,
        Capture_3_Arm = 0x0200,
        Commanded_Positive_Limit = 0x0400,
        Commanded_Negative_Limit = 0x0800,
        Reset_Events = 0x1000
    }

    /// <summary>
    /// Jog_Select_0 and Jog_Select_1 are separate bits, so both can be set together as 0x0060.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum DriveControlWord1 : ushort
    {
        None = 0x0000,
        Gain_Parameters_Set = 0x0001,
        Command_Limiter_Parameters_Set = 0x0002,
        Command_Source_Modifier_Set = 0x0004,
        Jog_Plus = 0x0008,
        Jog_Minus = 0x0010,
        Jog_Select_0 = 0x0020,
        Jog_Select_1 = 0x0040
    }

    [Flags]
    [ComVisible(false)]
    public enum DriveProtectionStatus : ushort
    {
        Drive_Reset = 0x0001,
        Drive_Internal_Error = 0x0002,
        Short_Circuit = 0x0004,
        Current_Overshoot = 0x0008,
        Under_Voltage = 0x0010,
        Over_Voltage = 0x0020,
        Drive_Over_Temperature = 0x0040
    }

    /// <summary>
    /// These are not flags but plain positions 0 to 6, and their names match the status enums in
    /// this file.
    /// </summary>
    [ComVisible(false)]
    public enum DriveStatusOffsetType : byte
    {
        drive_bridge_status = 0,
        drive_protection_status = 1,
        system_protection_status = 2,
        drive_system_status_1 = 3,
        drive_system_status_2 = 4,
        drive_system_status_3 = 5,
        active_configuration_status = 6,
    }

    /// <summary>
    /// The first system status word uses all 16 bits, from 0x0001 through 0x8000.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum DriveSystemStatus1 : ushort
    {
        Log_Entry_Missed = 0x0001,
        Software_Disable = 0x0002,
        User_Disable = 0x0004,
        User_Positive_Inhibit = 0x0008,
        User_Negative_Inhibit = 0x0010,
        Current_Limiting = 0x0020,
        Continuous_Current_Foldback = 0x0040,
        Current_Loop_Saturated = 0x0080,
        User_Under_Voltage = 0x0100,
        User_Over_Voltage = 0x0200,
        Non_sinusoidal_Commutation = 0x0400,
        Phase_Detection = 0x0800,
        Motion_Engine_Active = 0x1000,
        User_Auxiliary_Disable = 0x2000,
        Shunt_Regulator = 0x4000,
        Phase_Detect_Done = 0x8000
    }

    /// <summary>
    /// The second system status word also fills all 16 bits, including the member named Reserved at
    /// 0x0800.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum DriveSystemStatus2 : ushort
    {
        Zero_Velocity = 0x0001,
        At_Command = 0x0002,
        Velocity_Following_Error = 0x0004,
        Positive_Target_Velocity_Limit = 0x0008,
        Negative_Target_Velocity_Limit = 0x0010,
        Command_Limiter_Active = 0x0020,
        In_Home_Position = 0x0040,
        Position_Following_Error = 0x0080,
        Max_Target_Position_Limit = 0x0100,
        Min_Target_Position_Limit = 0x0200,
        Set_Position_Active = 0x0400,
        Reserved = 0x0800,
        Homing_Active = 0x1000,
        Safe_Torque_Off_Status = 0x2000,
        Homing_Complete = 0x4000,
        Zero_Position_Error = 0x8000
    }

    /// <summary>
    /// The third status word names 13 bits, 0x0001 to 0x1000, and leaves the top three bits
    /// unnamed.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum DriveSystemStatus3 : ushort
    {
        PVT_Buffer_Full = 0x0001,
        PVT_Buffer_Empty = 0x0002,
        PVT_Buffer_Threshold = 0x0004,
        PVT_Buffer_Failure = 0x0008,
        PVT_Buffer_Empty_Stop = 0x0010,
        PVT_Buffer_Sequence_Error = 0x0020,
        Commanded_Stop = 0x0040,
        User_Stop = 0x0080,
        Capture_1_Active = 0x0100,
        Capture_2_Active = 0x0200,
        Capture_3_Active = 0x0400,
        Commanded_Positive_Limit = 0x0800,
        Commanded_Negative_Limit = 0x1000
    }

    /// <summary>
    /// These are not flags; each member is a single code, and the trailing comment gives its
    /// decimal value.
    /// </summary>
    [ComVisible(false)]
    public enum RestoreDriveParametersType : uint
    {
        CANopen_communication_parameters = 0x165B, // 5,723
        RS232_communication_parameters = 0x1CAE,  // 7,342
        non_axis_parameters = 0x7405, // 29,701
        axis_parameters = 0x8137  // 33,079
    }

    /// <summary>
    /// Store selectors are held as ushort while the restore selectors use uint; all four codes fit
    /// in 16 bits.
    /// </summary>
    [ComVisible(false)]
    public enum StoreDriveParametersType : ushort
    {
        CANopen_communication_parameters = 0x1CAE,  // 7,342
        RS232_communication_parameters = 0x165B, // 5,723
        non_axis_parameters = 0x7405, // 29,701
        axis_parameters = 0x8137  // 33,079
    }

    /// <summary>
    /// System protection faults use 14 bits, 0x0001 to 0x2000. For example, 0x0050 means
    /// Motor_Over_Temperature and Feedback_Sensor_Error.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum SystemProtectionStatus : ushort
    {
        Parameter_Restore_Error = 0x0001,
        Parameter_Store_Error = 0x0002,
        Invalid_Hall_State = 0x0004,
        Phase_Sync_Error = 0x0008,
        Motor_Over_Temperature = 0x0010,
        Phase_Detection_Fault = 0x0020,
        Feedback_Sensor_Error = 0x0040,
        Motor_Over_Speed = 0x0080,
        Max_Measured_Position = 0x0100,
        Min_Measured_Position = 0x0200,
        Comm_Error_Node_Guarding = 0x0400,
        PWM_And_Dir_Broken_Wire = 0x0800,
        Motion_Engine_Error = 0x1000,
        Motion_Engine_Abort = 0x2000
    }
}
