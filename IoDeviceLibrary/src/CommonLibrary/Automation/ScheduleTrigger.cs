using System;
using System.Collections;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;

namespace CommonLibrary.Automation
{
	// ScheduleTrigger
	//
	/// <summary>Provides a class encapsulating trigger, actions and state for a schedule base trigger.</summary>
	/// <remarks>This class provides methods for managing all aspects of a schedule-based trigger.
	/// Schedule triggers have a start time, a schedule type and an interval.
	/// </remarks>
	[XmlRoot("ScheduleTrigger")]
	[ComVisible(false)]
	public class ScheduleTrigger: AutomationBase, ITrigger
	{
        #region Fields

		private const string className = "ScheduleTrigger";

		private const string XML_ScheduleType = "Type";
		private const string XML_ScheduleState = "State";
		private const string XML_ScheduleInterval = "Interval";

		/// <summary>
		/// Just below the largest due time System.Threading.Timer accepts (uint.MaxValue - 1 ms).
		/// 4294967293 ms is about 49.7 days, so longer waits are capped and re-armed when the timer
		/// fires.
		/// </summary>
		public const uint MAX_INTERVAL_MILLISECONDS = uint.MaxValue - 2;
		/// <summary>
		/// Each limit is the previous one divided down with integer division, giving 4294967 s,
		/// 71582 min, 1193 h, 49 days and 7 weeks.
		/// </summary>
		public const uint MAX_INTERVAL_SECONDS = MAX_INTERVAL_MILLISECONDS / 1000;
		public const uint MAX_INTERVAL_MINUTES = MAX_INTERVAL_SECONDS / 60;
		public const uint MAX_INTERVAL_HOURS = MAX_INTERVAL_MINUTES / 60;
		public const uint MAX_INTERVAL_DAYS = MAX_INTERVAL_HOURS / 24;
		public const uint MAX_INTERVAL_WEEKS = MAX_INTERVAL_DAYS / 7;
		/// <summary>
		/// Treats a month as four weeks, so 7 / 4 gives a limit of 1.
		/// </summary>
		public const uint MAX_INTERVAL_MONTHS = MAX_INTERVAL_WEEKS / 4;

		private uint _scheduleInterval;

		private DateTime _scheduleDateTime;

		private ScheduleType _scheduleType;

		private System.Threading.Timer timer;

		private TimeSpan timerTimeSpan;

		public TimerCallback TimerElapsed;

        #endregion Fields

		#region Constructors

		#region ScheduleTrigger
		//
		// ScheduleTrigger(string)
		//
		/// <summary>Provides default constructor, used only to simplify xml (de)serialization: do not use!.
		/// </summary>
		public ScheduleTrigger()
		{
            string traceMsg = "::ScheduleTrigger";
			Debugging.TRACE_EVENT(TraceEventType.Verbose,
				(uint)TraceVerbosity.Automation_Method,
				className + traceMsg);

			// initialize properties
			//
			initializeProperties();
		}
		#endregion ScheduleTrigger

		#region ScheduleTrigger
		//
		// ScheduleTrigger
		//
		/// <summary>Provides override for ScheduleTrigger() constructor, sets trigger property.
		/// <param name="scheduleDateTime">Reference to schedule time.</param>
		/// <returns>None.</returns>
		/// </summary>
		public ScheduleTrigger(
			DateTime scheduleDateTime,
			ScheduleType scheduleType = ScheduleType.one_time,
			uint scheduleInterval = 1
			)
		{
            string traceMsg = "::ScheduleTrigger";
			Debugging.TRACE_EVENT(TraceEventType.Verbose,
				(uint)TraceVerbosity.Automation_Method,
				className + traceMsg);

			// initialize properties
			//
			initializeProperties();

			// sb information
			//
			ScheduleType = scheduleType;
			ScheduleDateTime = scheduleDateTime;
			ScheduleInterval = scheduleInterval;
		}
		#endregion ScheduleTrigger

		#region ScheduleTrigger
		//
		// ScheduleTrigger
		//
		/// <summary>Provides override for ScheduleTrigger() constructor, trigger.
		/// <param name="scheduleDateTime">Reference to time.</param>
		/// <returns>None.</returns>
		/// </summary>
		public ScheduleTrigger(
			string name,
			DateTime scheduleDateTime,
			ScheduleType scheduleType,
			uint scheduleInterval = 1
			)
		{
            string traceMsg = "::ScheduleTrigger";
			Debugging.TRACE_EVENT(TraceEventType.Verbose,
				(uint)TraceVerbosity.Automation_Method,
				className + traceMsg);

			// initialize properties
			//
			initializeProperties();

            // sb information
			//
			ScheduleType = scheduleType;

			// base information
			//
			this.Name = name;
            this.ScheduleDateTime = scheduleDateTime;
			this.ScheduleInterval = scheduleInterval;
		}
		#endregion ScheduleTrigger

		#region Dispose
		//
		// Dispose
		//
		/// <summary>Provides Dispose of the automation instance.</summary>
		/// <returns>void</returns>
		public void Dispose()
		{
            string traceMsg = "::Dispose";
			Debugging.TRACE_EVENT(TraceEventType.Verbose,
				(uint)TraceVerbosity.Automation_Method,
				className + traceMsg);

            if( timer != null )
            {
				timer.Dispose();
            }
		}
		#endregion Dispose

		#endregion Constructors

		#region Properteis

		[XmlIgnore]
		public bool Armed
		{
			get
			{
				if( timer == null )
				{
					return false;
				}
				return true;
			}
		}

		#region ScheduleDateTime
		//
		// ScheduleDateTime
		//
		/// <summary>Provides access to Time property for the instance.</summary>
		/// <returns>DateTime: schedule time property.</returns>
		[XmlElement(XML_ScheduleState, IsNullable=false)]
		public DateTime ScheduleDateTime
		{
			get { return _scheduleDateTime; }
			set 
			{
				if (_scheduleDateTime != value)
				{
					_scheduleDateTime = value;
					// Setters restart the timer only when one is running. Setting properties while
					// unarmed, as the constructors and initializeProperties do, never starts a
					// timer.
					if( Armed )
					{
						Arm( DateTime.Now );
					}
					OnPropertyChanged("ScheduleDateTime");
				}
			}
		}
		#endregion ScheduleDateTime

		#region ScheduleType
		//
		// ScheduleType
		//
		/// <summary>Provides access to schedule type property for schedule object.</summary>
		/// <returns>ScheduleType</returns>
		[XmlElement(XML_ScheduleType, IsNullable=false)]
		public ScheduleType ScheduleType 
		{
			get { return _scheduleType; }
			set 
			{
				if (_scheduleType != value)
				{
					_scheduleType = value;
					if( Armed )
					{
						Arm( DateTime.Now );
					}
					OnPropertyChanged("ScheduleType");
				}
			}
		}
		#endregion ScheduleType

		#region ScheduleInterval
		//
		// ScheduleInterval
		//
		/// <summary>Provides access to schedule interval for schedule object.</summary>
		/// <returns>uint ScheduleInterval.</returns>
		[XmlElement(XML_ScheduleInterval, IsNullable=false)]
		public uint ScheduleInterval
		{
			get { return _scheduleInterval; }
			set 
			{
				if (_scheduleInterval != value)
				{
					_scheduleInterval = value;
					if( Armed )
					{
						Arm( DateTime.Now );
					}
					OnPropertyChanged("ScheduleInterval");
				}
			}
		}
		#endregion ScheduleInterval

		#endregion Properties

		#region ITrigger Members

		#region ToString
		//
		// ToString
		//
		/// <summary>Overrides default ToString() method. Provides a string for an object used in a config file.</summary>
		/// <returns>String for an object.</returns>
		public override string ToString()
		{
            string traceMsg = "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose,
				(uint)TraceVerbosity.Automation_Method, 
				className + traceMsg);

			string s = string.Empty;
			if (this.ScheduleType == ScheduleType.one_time)
			{
				s = "Schedule " + this.ScheduleType.ToString().Replace('_', ' ') + " at " + ScheduleDateTime.ToString() + " " + Name; 
			}
			else if (ScheduleInterval == 1)
			{
				s = "Schedule every " + this.ScheduleType.ToString() + 
					" starting at " + ScheduleDateTime.ToString() + " " + Name; 
			}
			else 
			{
				s = "Schedule every " + ScheduleInterval.ToString() + " " + this.ScheduleType.ToString() + 
					"s starting at " + ScheduleDateTime.ToString() + " " + Name; 
			}

			// The string always starts with a literal, so s[0] exists.
			return Char.ToUpper(s[0]) + s.Substring(1);
		}
		#endregion ToString

		#region Parse
		//
		// Parse(string)
		//
		/// <summary>Sets the instance from its string representation.</summary>
		/// <param name="trigger">String representation for the schedule object.</param>
		/// <returns>None.</returns>
		public void Parse(string trigger, object o = null)
		{
            string traceMsg = "::Parse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose,
				(uint)TraceVerbosity.Automation_Method,
				className + traceMsg);

			if(string.IsNullOrEmpty(trigger))
			{
				throw new ArgumentNullException(className + traceMsg + ": invalid trigger: " + trigger);
			}

			string s = trigger.ToLower();
			if(!s.StartsWith("schedule"))
			{
				throw new ArgumentNullException(className + traceMsg + ": invalid trigger: " + s);
			}

			// Checks run in this order, so any text containing "day" is read as a daily schedule
			// before the month, week, hour, minute and second checks. Text matching none of them
			// becomes one_time.
			if(s.Contains("daily") || s.Contains("day"))
			{
				this.ScheduleType = ScheduleType.day;
			}
			else if(s.Contains("month"))
			{
				this.ScheduleType = ScheduleType.month;
			}
			else if(s.Contains("week"))
			{
				this.ScheduleType = ScheduleType.week;
			}
			else if(s.Contains("hour"))
			{
				this.ScheduleType = ScheduleType.hour;
			}
			else if(s.Contains("minute"))
			{
				this.ScheduleType = ScheduleType.minute;
			}
			else if(s.Contains("second"))
			{
				this.ScheduleType = ScheduleType.second;
			}
			else
			{
				this.ScheduleType = ScheduleType.one_time;
			}

			// The time is taken from just after the first "at " up to the end. ToString writes a
			// space and then Name after the time, so trailing words are dropped until the rest
			// parses as a date.
			int i = s.IndexOf("at ") + 3;
			string time = s.Substring(i).Trim();
			DateTime parsedTime;
			while( !DateTime.TryParse(time, out parsedTime) && time.LastIndexOf(' ') > 0 )
			{
				time = time.Substring(0, time.LastIndexOf(' '));
			}
			this.ScheduleDateTime = System.DateTime.Parse(time);
			// Resets the interval to 1 before the optional "every N" part. "every minute"
			// therefore keeps interval 1.
			this.ScheduleInterval = 1;
			if( this.ScheduleType != ScheduleType.one_time )
			{
				if(s.Contains("every"))
				{
					// Reads the text between "every " and the type name. For example, "every 5
					// minutes" gives "5 ", which uint.TryParse accepts because trailing white
					// space is allowed. When no number is present, the two positions meet and the
					// interval stays 1.
					int iNumber = s.IndexOf("every ") + 6;
					int iMethod = s.IndexOf(this.ScheduleType.ToString());
					if( iNumber < iMethod )
					{
						string sSubString = s.Substring(iNumber, iMethod - iNumber);
						uint iTemp = 1;
						if( !uint.TryParse(sSubString, out iTemp) )
						{
							throw new ArgumentException(className + traceMsg + ": invalid interval: " + s);
						}

						this.ScheduleInterval = iTemp;
					}
				}
			}
		}
		#endregion Parse

		#region Clone
		//
		// Clone
		//
		/// <summary>Provides a cloned instance of the object.</summary>
		/// <returns>Object specifying the object instance that was copied.</returns>
		public ITrigger Clone()
		{
            string traceMsg = "::Clone";
			Debugging.TRACE_EVENT(TraceEventType.Verbose,
				(uint)TraceVerbosity.Automation_Method, className + traceMsg);

            // The clone copies only the schedule and Name. It has no timer and no TimerElapsed
            // handler, so it starts disarmed.
            ScheduleTrigger clone = new ScheduleTrigger(
				Name,
				ScheduleDateTime,
				ScheduleType,
				ScheduleInterval);

            return clone;
		}
		#endregion Clone

		#region Arm
        /// <summary>
		/// Provides method to arm a trigger
        /// </summary>
        public void Arm(Object o)
        {
            string traceMsg = "::Arm";
			Debugging.TRACE_EVENT(TraceEventType.Verbose,
				(uint)TraceVerbosity.Automation_Method,
				className + traceMsg);

			if( timer != null )
            {
                //
                // already armed
                //
                timer.Dispose();
            }

			if(!(o is DateTime))
			{
				o = DateTime.Now;
			}

			timerTimeSpan = new TimeSpan();
            DateTime dateTimeNow = (DateTime)o;
			// A scheduled time at least one second ahead is used as it is. Otherwise a recurring
			// schedule asks getTicks for its next occurrence.
			long ticks = ScheduleDateTime.Ticks - dateTimeNow.Ticks;
			// A one_time schedule in the past keeps its zero or negative span here, and startTimer
			// then starts no timer for it.
			if( ticks < TimeSpan.TicksPerSecond && this.ScheduleType !=  ScheduleType.one_time )
			{
				ticks = getTicks(dateTimeNow);
			}
			timerTimeSpan = new TimeSpan(ticks);

            string s = ": unknown";
			if(timerTimeSpan != null)
			{
				// Rounds the wait to whole seconds and drops the milliseconds. For example, 10.6 s
				// becomes 11 s and 10.4 s becomes 10 s.
				double secondsFloat = timerTimeSpan.TotalSeconds - (int)timerTimeSpan.TotalSeconds;
				int iSecondsRounded = (int)(secondsFloat + 0.5);
				timerTimeSpan = new TimeSpan(
					timerTimeSpan.Days,
					timerTimeSpan.Hours,
					timerTimeSpan.Minutes,
					timerTimeSpan.Seconds + iSecondsRounded);
			}
			if( timerTimeSpan.TotalSeconds < 1 )
			{
				//
				// warning only, we want to quickly schjedule next occurance
				//
				Debugging.TRACE_EVENT(TraceEventType.Warning,
					(uint)TraceVerbosity.Automation_Method,
					className + traceMsg + ": TotalSeconds < 1");
			}

			// A wait beyond the timer's limit is capped. When the capped timer fires,
			// timer_Elapsed re-arms and the remaining wait is computed again from that moment.
			if( timerTimeSpan.TotalMilliseconds >= MAX_INTERVAL_MILLISECONDS )
			{
				//
				// not an error, let them know, and let the timer roll forward every 50 days or so
				//
				Debugging.TRACE_EVENT(TraceEventType.Warning,
					(uint)TraceVerbosity.Automation_Warning,
					className + traceMsg + ": timer interval out of range: " + timerTimeSpan.TotalMilliseconds.ToString() +
					". Setting to max value.");

				timerTimeSpan = TimeSpan.FromMilliseconds(MAX_INTERVAL_MILLISECONDS);
			}

			DateTime timerNow = new DateTime(dateTimeNow.Ticks);
			timerNow = timerNow.Add(timerTimeSpan);
			s = ": " + timerNow.DayOfWeek.ToString() + ", " + timerNow.ToString() + " (" + dateTimeNow.ToString() +
                " + " + timerTimeSpan.ToString() + "), day initially scheduled: " + ScheduleDateTime.DayOfWeek.ToString();

			Debugging.TRACE_EVENT(TraceEventType.Critical,
				(uint)TraceVerbosity.Automation_Trigger,
				className + traceMsg + ": " + this.ToString() + ": next timer" + s);

            //
            // dispose of current timer if required
            //
			Disarm();
            startTimer();
        }
		#endregion Arm

		#region Disarm
        //
        // Disarm
        //
        /// <summary>
        /// Provides method to disarm a trigger
        /// </summary>
        public void Disarm()
        {
            string traceMsg = "::Disarm";
            
			Debugging.TRACE_EVENT(TraceEventType.Verbose,
				(uint)TraceVerbosity.Automation_Method,
				className + traceMsg);

			if( timer == null )
            {
                return;
            }

			timer.Dispose();
			timer = null;

			Debugging.TRACE_EVENT(TraceEventType.Critical,
				(uint)TraceVerbosity.Automation_Trigger,
				className + traceMsg + ": " + this.ToString());
        }
		#endregion Disarm

		#region Execute
		//
		// Execute
		//
		/// <summary>Provides an mplementation that executes the trigger actions.</summary>
		/// <param name="sender">(object).</param>
		/// <param name="o">(object).</param>
		/// <returns>Boolean.</returns>
		public override bool Execute(object sender, object o)
		{
            string traceMsg = "::Execute";
			Debugging.TRACE_EVENT(TraceEventType.Verbose,
				(uint)TraceVerbosity.Automation_Method,
				className + traceMsg);

			return true;
		}
		#endregion Execute

        #region WriteXml
        //
        // WriteXml
        //
        /// <summary>Provides an xml writer for the automation instance.</summary>
        /// <param name="writer">Reference to the XmlWriter instance.</param>
        public override void WriteXml(XmlWriter writer)
        {
            string traceMsg = "::WriteXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose,
				(uint)TraceVerbosity.Automation_Method,
				className + traceMsg);

			WriteString(writer, XML_ScheduleType, ((int)this.ScheduleType).ToString());
			// The date is written with the en-US culture so the text does not depend on the
			// machine culture. FromHashtable reads it back with the same culture.
			WriteString(writer, XML_ScheduleState, ScheduleDateTime.ToString(CultureInfo.CreateSpecificCulture("en-US")));
			WriteString(writer, XML_ScheduleInterval, ScheduleInterval.ToString());

			base.WriteXml(writer);
        }
        #endregion WriteXml

        #region ParseXml class
        //
        // ParseXml class
        //
        /// <summary>Provides an xml parser for the object instance.</summary>
        /// <remarks>
        /// Elements not handled here are passed to the base class.
        /// </remarks>
        /// <param name="reader">Reference XmlReader instance.</param>
        protected override void ParseXml(XmlReader reader)
        {
            string traceMsg = "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose,
				(uint)TraceVerbosity.Automation_Method,
				className + traceMsg);

			string sValue = string.Empty;
			switch (reader.Name)
			{
				case XML_ScheduleType:
					sValue = GetXmlText(reader);
					// int.Parse throws on text that is not a number. Unlike the date element, this
					// is not caught here.
					this.ScheduleType = (ScheduleType)int.Parse(sValue);

					Debugging.TRACE_EVENT(TraceEventType.Information,
						(uint)TraceVerbosity.Automation_Method,
						className + traceMsg + ": " + reader.Name + ": " + sValue);
					break;
				case XML_ScheduleState:
					try
					{
						sValue = GetXmlText(reader);
						DateTime dateTime = DateTime.Parse(sValue, new CultureInfo("en-US"));
						ScheduleDateTime = dateTime;

						Debugging.TRACE_EVENT(TraceEventType.Information,
							(uint)TraceVerbosity.Automation_Method,
							className + traceMsg + ": " + reader.Name + ": " + sValue);
					}
					catch(Exception ex)
					{
						Debugging.TRACE_EVENT(TraceEventType.Error,
							(uint)TraceVerbosity.Automation_Error,
							className + traceMsg + ": can't parse DateTime: " + sValue + ", exception: " + ex.Message);
					}
					break;
				case XML_ScheduleInterval:
					sValue = GetXmlText(reader);
					// uint.Parse throws on negative or non-numeric text, and the exception leaves
					// this method.
					ScheduleInterval = uint.Parse(sValue);

					Debugging.TRACE_EVENT(TraceEventType.Information,
						(uint)TraceVerbosity.Automation_Method,
						className + traceMsg + ": " + reader.Name + ": " + sValue);
					break;

				default:
					base.ParseXml(reader);
					break;
			}
        }
        #endregion ParseXml

        #region ToHashtable
		//
		// ToHashtable
		//
		/// <summary>Provides method for getting a dictionary entry for the instance.</summary>
		/// <returns>None</returns>
		protected override void ToHashtable(System.Collections.Hashtable hashtable)
		{
            string traceMsg = "::ToHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose,
				(uint)TraceVerbosity.Automation_Method,
				className + traceMsg);

			hashtable.Add(XML_ScheduleType, (int)this.ScheduleType);
			hashtable.Add(XML_ScheduleState, ScheduleDateTime.ToString(CultureInfo.CreateSpecificCulture("en-US")));
			hashtable.Add(XML_ScheduleInterval, ScheduleInterval);

			base.ToHashtable(hashtable);
		}
		#endregion ToHashtable

		#region FromHashtable
		//
		// FromHashtable
		//
		/// <summary>Provides method for setting a dictionary entry for the instance.</summary>
		/// <returns>None</returns>
		protected override void FromHashtable(System.Collections.DictionaryEntry entry)
		{
            string traceMsg = "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose,
				(uint)TraceVerbosity.Automation_Method,
				className + traceMsg);

			string sValue = string.Empty;
			string sKey = (string)entry.Key;
			switch (sKey)
			{
				case XML_ScheduleType:
					// The boxed value must be exactly a double. An int or a string here throws
					// InvalidCastException when unboxed.
					this.ScheduleType = (ScheduleType)(int)((double)(entry.Value));
					break;
				case XML_ScheduleState:
					try
					{
                        sValue = (string)entry.Value;
						DateTime dateTime = DateTime.Parse(sValue, new CultureInfo("en-US"));
						ScheduleDateTime = dateTime;
					}
					catch(Exception ex)
					{
						Debugging.TRACE_EVENT(TraceEventType.Error,
							(uint)TraceVerbosity.Automation_Error,
							className + traceMsg + ": can't parse DateTime: " + sValue + ", exception: " + ex.Message);
					}
					break;
				case XML_ScheduleInterval:
					// Casting from double truncates any fraction. A negative or out-of-range value
					// has no defined uint result in an unchecked context.
					this.ScheduleInterval = (uint)(double)(entry.Value);
					break;

				default:
					base.FromHashtable(entry);
					break;
			}
		}
		#endregion FromHashtable
	
		#endregion ITrigger Members

		#region Methods

		#region initializeProperties
		//
		// initializeProperties
		//
		/// <summary>Provide helper method to initialize all property values to defaults at beginning of constructor.</summary>
		/// <returns>None.</returns>
		private void initializeProperties()
		{
            string traceMsg = "::initializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose,
				(uint)TraceVerbosity.Automation_Method,
				className + traceMsg);

            // reset initial properties
			//
			ReadXmlEndElementName = className;

			// These setters run while no timer exists, so they only set values and raise
			// PropertyChanged.
			this.ScheduleType = ScheduleType.one_time;
			ScheduleDateTime = DateTime.MinValue;
			ScheduleInterval = 1;
		}
		#endregion initializeProperties

        #region startTimer
		//
		// startTimer
		//
		/// <summary>Provides method for starting the schedule timer.</summary>
		/// <remarks>None.</remarks>
		private void startTimer()
		{
            string traceMsg = "::startTimer";
			Debugging.TRACE_EVENT(TraceEventType.Verbose,
				(uint)TraceVerbosity.Automation_Method,
				className + traceMsg);

			// A zero or negative wait starts no timer. This covers a past one_time schedule and
			// the -1 that getTicks returns. The field stays null, so Armed reports false.
			if( timerTimeSpan.TotalMilliseconds <= 0 )
			{
				return;
			}

			// Timeout.Infinite as the period makes the timer fire once. Recurrence comes only from
			// timer_Elapsed calling Arm again.
			timer = new System.Threading.Timer(timer_Elapsed, null, timerTimeSpan, new TimeSpan(0, 0, 0, 0, Timeout.Infinite));
		}
		#endregion startTimer

        #region timer_Elapsed class
		//
		// timer_Elapsed class
		//
		/// <summary>Provides helper method for managing schedule timer elapsed events.</summary>
		/// <remarks>None.</remarks>
		/// <param name="state">Unused.</param>
		void timer_Elapsed(object state)
		{
            string traceMsg = "::timer_Elapsed";
			Debugging.TRACE_EVENT(TraceEventType.Critical,
				(uint)TraceVerbosity.Automation_Method,
				className + traceMsg +  ": " + this.ToString());
        
            //
            // get rid of current timer - it will be replaced below if required
            //
            bool bReArm = Armed;

			Disarm();

			// send event to engine to execute the scheduled item
			//
			if( TimerElapsed != null )
			{
				// The handler runs on a thread-pool thread while the trigger is disarmed. The next
				// due time is computed only after the handler returns, from the time it returned.
				TimerElapsed(this);
			}

			// reset timer for next time
			//
			if( bReArm )
			{
				// A one_time schedule re-armed here gets a past time, so startTimer leaves it
				// unarmed.
				Arm(DateTime.Now);
			}
		}
		#endregion timer_Elapsed 

		#region getTicks
		//
		// getTicks
		//
		/// <summary>gets the ticks for the scheduled time based on specified datetime.</summary>
		/// <remarks>None.</remarks>
		/// <param name="dateTime">Reference to DateTime instance.</param>
		/// <returns>Ticks until the next scheduled time, or -1.</returns>
		private long getTicks(DateTime dateTime)
		{
            string traceMsg = "::getTicks";
			Debugging.TRACE_EVENT(TraceEventType.Verbose,
				(uint)TraceVerbosity.Automation_Method,
				className + traceMsg);

			DateTime scheduleDateTime = this.ScheduleDateTime;
			long ticks = scheduleDateTime.Ticks - dateTime.Ticks;
			// A schedule still at least one second ahead needs no recurrence step.
			if( ticks >= TimeSpan.TicksPerSecond )
			{
				return ticks;
			}
			// A zero interval has no next occurrence to step to.
			if( this.ScheduleInterval == 0 )
			{
				return -1;
			}

			scheduleDateTime = this.ScheduleDateTime;
			DateTime schedule = new DateTime(scheduleDateTime.Ticks);
			if(this.ScheduleType ==  ScheduleType.month )
			{
				scheduleDateTime = this.ScheduleDateTime;
				int iYear = scheduleDateTime.Year;
				scheduleDateTime = this.ScheduleDateTime;
				int iMonth = scheduleDateTime.Month;
				scheduleDateTime = this.ScheduleDateTime;
				int iDay = scheduleDateTime.Day;
				scheduleDateTime = this.ScheduleDateTime;
				int iHour = scheduleDateTime.Hour;
				scheduleDateTime = this.ScheduleDateTime;
				int iMinute = scheduleDateTime.Minute;
				scheduleDateTime = this.ScheduleDateTime;
				// Rebuilds the start with milliseconds zeroed and the caller's DateTimeKind, so
				// the comparisons below use whole seconds and the same kind.
				schedule = new DateTime(iYear, iMonth, iDay, iHour, iMinute, scheduleDateTime.Second, 0 /* millsec */, dateTime.Kind);
				// Steps forward from the original start until strictly after now. AddMonths clamps
				// the day to the month's length, so Jan 31 plus one month gives Feb 28 or 29, and
				// later steps keep that clamped day.
				while( schedule.Ticks <= dateTime.Ticks )
				{
					schedule = schedule.AddMonths((int)this.ScheduleInterval);
				}

				ticks = schedule.Ticks - dateTime.Ticks;
				return ticks;
			}

			TimeSpan factor = new TimeSpan();
			switch( this.ScheduleType )
			{
				case ScheduleType.second:
					// The interval is a whole count of the unit, multiplied as a long, so the span
					// is exact.
					factor = new TimeSpan(this.ScheduleInterval * TimeSpan.TicksPerSecond);
					break;

				case ScheduleType.minute:
					factor = new TimeSpan(this.ScheduleInterval * TimeSpan.TicksPerMinute);
					break;

				case ScheduleType.hour:
					factor = new TimeSpan(this.ScheduleInterval * TimeSpan.TicksPerHour);
					break;

				case ScheduleType.day:
					factor = new TimeSpan(this.ScheduleInterval * TimeSpan.TicksPerDay);
					break;

				case ScheduleType.week:
					factor = new TimeSpan(7 * this.ScheduleInterval * TimeSpan.TicksPerDay);
					break;

				case ScheduleType.month:
					// months can be any length, less than 28 days to more than 31 days
					// do not have a specific number of ticks per month to adjust for
					return -1;

				case ScheduleType.one_time:
					// scheduled events can be removed once they have been executed
					//
					Debugging.TRACE_EVENT(TraceEventType.Error,
						(uint)TraceVerbosity.Automation_Error,
						className + traceMsg + ": " + this.ScheduleType.ToString());
					return -1;

				default:
					Debugging.TRACE_EVENT(TraceEventType.Error,
						(uint)TraceVerbosity.Automation_Error,
						className + traceMsg + ": " + this.ScheduleType.ToString());
					return -1;
			}

			// Same whole-second rounding as in Arm. The spans built above are already whole
			// seconds.
			double secondsFloat = factor.TotalSeconds - (int)factor.TotalSeconds;
			int iSecondsRounded = (int)(secondsFloat + 0.5);
			factor = new TimeSpan(
				factor.Days,
				factor.Hours,
				factor.Minutes,
				factor.Seconds + iSecondsRounded);

			// Intervals of a day or more anchor on the original start date. Shorter intervals
			// anchor on today's date at the schedule's time of day.
			int iDays = (int)factor.TotalDays;
            if( iDays > 0 )
            {
				scheduleDateTime = this.ScheduleDateTime;
				int iYear = scheduleDateTime.Year;
				scheduleDateTime = this.ScheduleDateTime;
				int iMonth = scheduleDateTime.Month;
				scheduleDateTime = this.ScheduleDateTime;
				int iDay = scheduleDateTime.Day;
				scheduleDateTime = this.ScheduleDateTime;
				int iHour = scheduleDateTime.Hour;
				scheduleDateTime = this.ScheduleDateTime;
				int iMinute = scheduleDateTime.Minute;
				scheduleDateTime = this.ScheduleDateTime;
				schedule = new DateTime(iYear, iMonth, iDay, iHour, iMinute, scheduleDateTime.Second, 0 /* millsec */, dateTime.Kind);
			}
			else
            {
				int iYear = dateTime.Year;
				int iMonth = dateTime.Month;
				int iDay = dateTime.Day;
				scheduleDateTime = this.ScheduleDateTime;
				int iHour = scheduleDateTime.Hour;
				scheduleDateTime = this.ScheduleDateTime;
				int iMinute = scheduleDateTime.Minute;
				scheduleDateTime = this.ScheduleDateTime;
				schedule = new DateTime(iYear, iMonth, iDay, iHour, iMinute, scheduleDateTime.Second, 0 /* millsec */, dateTime.Kind);
			}
			TimeSpan timeSpanOneDay = new TimeSpan(1, 0, 0, 0);
			// Steps back whole days until the anchor is not after now, then forward by the
			// interval until strictly after now. For example, with every 2 hours from 09:00 and
			// now at 14:30, the anchor is 09:00 today, then 11:00, 13:00 and 15:00, giving 30
			// minutes.
			while( dateTime < schedule )
			{
				schedule = schedule.Subtract(timeSpanOneDay);
			}
			while( schedule.Ticks <= dateTime.Ticks )
			{
				schedule = schedule.Add(factor);
			}

			ticks = schedule.Ticks - dateTime.Ticks;
			// Guarantees at least one second of lead, matching the one-second threshold Arm uses.
			// Otherwise a due time a fraction of a second away would fire at once.
			if( ticks < TimeSpan.TicksPerSecond )
			{
				schedule = schedule.Add(factor);
				ticks = schedule.Ticks - dateTime.Ticks;
			}
			return ticks;
		}
		#endregion getTicks

		#endregion Methods
	}
	// ScheduleTrigger
}
