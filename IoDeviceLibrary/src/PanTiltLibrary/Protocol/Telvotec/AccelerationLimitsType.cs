using CommonLibrary.BaseTypes;
using CommonLibrary;
using System;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// This data structure defines the lower and upper limits of acceleration for the associated parameter. The min and max acceleration are defined in degrees per second squared.
    /// </summary>
    [ComVisible(false)]
    public class AccelerationLimitsType : PhysicsLimitType
    {
        #region Constants
        /// <summary>
        /// Real-unit limits in degrees per second squared; machine values run from 0 to 250 across
        /// 0 to these maxima.
        /// </summary>
        public const Single MAXIMUM_PAN_ACCELERATION = 120.0F;
        public const Single MINIMUM_PAN_ACCELERATION = 0.0F;
        public const Single MAXIMUM_TILT_ACCELERATION = 60.0F;
        public const Single MINIMUM_TILT_ACCELERATION = 0.0F;
        private const string className = nameof(AccelerationLimitsType);
        #endregion // Constants

        #region Fields
        /// <summary>
        /// Pan (horizontal axis) acceleration parameter of type ConstrainedFloatType.
        /// </summary>
        private ConstrainedFloatType panAcceleration;

        /// <summary>
        /// Tilt (vertical axis) acceleration parameter of type ConstrainedFloatType.
        /// </summary>
        private ConstrainedFloatType tiltAcceleration;

        /// <summary>
        /// The pan acceleration maximum
        /// </summary>
        private Single panAccelerationMax;

        /// <summary>
        /// The pan acceleration minimum
        /// </summary>
        private Single panAccelerationMin;

        /// <summary>
        /// The tilt acceleration maximum
        /// </summary>
        private Single tiltAccelerationMax;
        /// <summary>
        ///  The tilt acceleration minimum
        /// </summary>
        private Single tiltAccelerationMin;
        #endregion // Fields

        #region Properties
        /// <summary>
        /// Normalized PanAcceleration constrained float type
        /// </summary>
        public ConstrainedFloatType PanAcceleration
        {
            get
            {
                return this.panAcceleration;
            }

            // The base Pan and PanAcceleration are kept in step only by the property setters and
            // the constructors.
            private set
            {
                if (value != this.panAcceleration)
                {
                    this.panAcceleration = value;
                }
            }
        }

        /// <summary>
        /// Normalized TiltAcceleration constrained float type
        /// </summary>
        public ConstrainedFloatType TiltAcceleration
        {
            get
            {
                return this.tiltAcceleration;
            }

            private set
            {
                if (value != this.tiltAcceleration)
                {
                    this.tiltAcceleration = value;
                }
            }
        }

        /// <summary>
        /// Pan parameter of type ConstrainedIntegerType.
        /// 
        /// sets the Pan acceleration limit between maximum and minimum.
        /// setting a value updates the pan acceleration property.
        /// </summary>
        public override ConstrainedIntegerType Pan
        {
            get
            {
                return base.Pan;
            }

            set
            {
                // The base value must be stored before the update below, because the update reads
                // it back from base.Pan.
                base.Pan = value;
                updatePanAccelerationLimitFromPanProperty();
            }
        }

        /// <summary>
        /// Tilt parameter of type ConstrainedIntegerType.
        ///
        /// sets the Tilt acceleration limit between maximum and minimum.
        /// setting a value updates the tilt acceleration property.
        /// </summary>
        public override ConstrainedIntegerType Tilt
        {
            get
            {
                return base.Tilt;
            }

            set
            {
                // The base value must be stored before the update below, because the update reads
                // it back from base.Tilt.
                base.Tilt = value;
                updateTiltAccelerationLimitFromTiltProperty();
            }
        }

        /// <summary>
        /// PanPercent parameter of type ConstrainedIntegerType.
        /// </summary>
        public override ConstrainedIntegerType PanPercent
        {
            get
            {
                return base.PanPercent;
            }

            set
            {
                base.PanPercent = value;
                updatePanAccelerationLimitFromPanProperty();
            }
        }

        /// <summary>
        /// TiltPercent parameter of type ConstrainedIntegerType.
        /// </summary>
        public override ConstrainedIntegerType TiltPercent
        {
            get
            {
                return base.TiltPercent;
            }

            set
            {
                base.TiltPercent = value;
                updateTiltAccelerationLimitFromTiltProperty();
            }
        }
        #endregion // Properties

        #region Constructors and Initialization

        /// <summary>
        /// Initializes a new instance of the AccelerationLimitsType class.
        /// </summary>
        public AccelerationLimitsType()
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(AccelerationLimitsType) + "()");
            // The default range is 0 to the class maxima, and both accelerations start at their
            // minimum of 0.
            inializeBoundaries(AccelerationLimitsType.MINIMUM_PAN_ACCELERATION, AccelerationLimitsType.MAXIMUM_PAN_ACCELERATION, AccelerationLimitsType.MINIMUM_TILT_ACCELERATION, AccelerationLimitsType.MAXIMUM_TILT_ACCELERATION);
            PanAcceleration = new ConstrainedFloatType(panAccelerationMin, panAccelerationMin, panAccelerationMax);
            TiltAcceleration = new ConstrainedFloatType(tiltAccelerationMin, tiltAccelerationMin, tiltAccelerationMax);
        }

        /// <summary>
        /// Initializes a new instance of the AccelerationLimitsType class.
        /// </summary>
        /// <param name="panMachineLimit">Pan movement limit in integer format</param>
        /// <param name="tiltMachineLimit">Tilt movement limit in integer format</param>
        public AccelerationLimitsType(int panMachineLimit, int tiltMachineLimit)
            : base(panMachineLimit, tiltMachineLimit)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(AccelerationLimitsType) + "(int, int)");
            inializeBoundaries(AccelerationLimitsType.MINIMUM_PAN_ACCELERATION, AccelerationLimitsType.MAXIMUM_PAN_ACCELERATION, AccelerationLimitsType.MINIMUM_TILT_ACCELERATION, AccelerationLimitsType.MAXIMUM_TILT_ACCELERATION);
            PanAcceleration = createAccelerationLimit(panMachineLimit, panAccelerationMin, panAccelerationMax);
            TiltAcceleration = createAccelerationLimit(tiltMachineLimit, tiltAccelerationMin, tiltAccelerationMax);
        }

        /// <summary>
        /// Initializes a new instance of the AccelerationLimitsType class.
        /// </summary>
        /// <param name="panAccelerationLimit">The pan acceleration limit.</param>
        /// <param name="tiltAccelerationLimit">The tilt acceleration limit.</param>
        public AccelerationLimitsType(Single panAccelerationLimit, Single tiltAccelerationLimit)
            : base(
                createMachineAccelerationLimit(panAccelerationLimit, AccelerationLimitsType.MAXIMUM_PAN_ACCELERATION),
                createMachineAccelerationLimit(tiltAccelerationLimit, AccelerationLimitsType.MAXIMUM_TILT_ACCELERATION))
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(AccelerationLimitsType) + "(float, float)");
            inializeBoundaries(AccelerationLimitsType.MINIMUM_PAN_ACCELERATION, AccelerationLimitsType.MAXIMUM_PAN_ACCELERATION, AccelerationLimitsType.MINIMUM_TILT_ACCELERATION, AccelerationLimitsType.MAXIMUM_TILT_ACCELERATION);
            PanAcceleration = new ConstrainedFloatType(panAccelerationLimit, panAccelerationMin, panAccelerationMax);
            TiltAcceleration = new ConstrainedFloatType(tiltAccelerationLimit, tiltAccelerationMin, tiltAccelerationMax);
        }

        /// <summary>
        /// Initializes a new instance of the AccelerationLimitsType class.
        /// </summary>
        /// <param name="panAccelerationLimit">The pan acceleration limit.</param>
        /// <param name="panAccelerationLimitMax">The pan acceleration limit maximum.</param>
        /// <param name="tiltAccelerationLimit">The tilt acceleration limit.</param>
        /// <param name="tiltAccelerationLimitMax">The tilt acceleration limit maximum.</param>
        public AccelerationLimitsType(Single panAccelerationLimit, Single panAccelerationLimitMax, Single tiltAccelerationLimit, Single tiltAccelerationLimitMax)
            : base(
                    createMachineAccelerationLimit(panAccelerationLimit, panAccelerationLimitMax),
                    createMachineAccelerationLimit(tiltAccelerationLimit, tiltAccelerationLimitMax))
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(AccelerationLimitsType) + "(float, float, float, float)");
            // The boundaries must be set before the ConstrainedFloatType objects are built,
            // because those read the fields.
            inializeBoundaries(AccelerationLimitsType.MINIMUM_PAN_ACCELERATION, panAccelerationLimitMax, AccelerationLimitsType.MINIMUM_TILT_ACCELERATION, tiltAccelerationLimitMax);
            PanAcceleration = new ConstrainedFloatType(panAccelerationLimit, panAccelerationMin, panAccelerationMax);
            TiltAcceleration = new ConstrainedFloatType(tiltAccelerationLimit, tiltAccelerationMin, tiltAccelerationMax);
        }

        /// <summary>
        /// Initializes a new instance of the AccelerationLimitsType class.
        /// </summary>
        /// <param name="panMachineLimit">Pan movement limit in integer format</param>
        /// <param name="panAccelerationLimitMax">The pan acceleration limit maximum.</param>
        /// <param name="tiltMachineLimit">Tilt movement limit in integer format</param>
        /// <param name="tiltAccelerationLimitMax">The tilt acceleration limit maximum.</param>
        public AccelerationLimitsType(int panMachineLimit, Single panAccelerationLimitMax, int tiltMachineLimit, Single tiltAccelerationLimitMax)
            : base(panMachineLimit, tiltMachineLimit)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(AccelerationLimitsType) + "(int, float, int, float)");
            // The boundaries must be set before createAccelerationLimit is called, because it is
            // given the fields set here.
            inializeBoundaries(AccelerationLimitsType.MINIMUM_PAN_ACCELERATION, panAccelerationLimitMax, AccelerationLimitsType.MINIMUM_TILT_ACCELERATION, tiltAccelerationLimitMax);
            PanAcceleration = createAccelerationLimit(panMachineLimit, panAccelerationMin, panAccelerationMax);
            TiltAcceleration = createAccelerationLimit(tiltMachineLimit, tiltAccelerationMin, tiltAccelerationMax);
        }
        #endregion // Constructors and Initialization

        #region Methods
        /// <inheritdoc />
        public override void SetPercentages(Int32 panPercentValue, Int32 tiltPercentValue)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(SetPercentages));
            // The base updates Pan and Tilt first, and the accelerations are then derived from the
            // new values.
            base.SetPercentages(panPercentValue, tiltPercentValue);

            Int32 range = this.Pan.Maximum - this.Pan.Minimum;
            // The scaling is by the span Maximum - Minimum; with Pan 125 over a 0-250 span and a
            // maximum of 120, this gives 60.
            Single panValue = (Int32)this.Pan / (Single)range * this.PanAcceleration.Maximum;
            PanAcceleration = new ConstrainedFloatType(panValue, PanAcceleration.Minimum, PanAcceleration.Maximum);

            range = this.Tilt.Maximum - this.Tilt.Minimum;
            Single tiltValue = (Int32)this.Tilt / (Single)range * this.TiltAcceleration.Maximum;
            TiltAcceleration = new ConstrainedFloatType(tiltValue, TiltAcceleration.Minimum, TiltAcceleration.Maximum);

            // This logs the result at Critical level on every call, so it shows in traces that
            // filter out verbose messages.
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, Debugging.BAD_CODE_PATH, className + "::" + nameof(SetPercentages) + ": PanAcceleration: " + PanAcceleration.ToString() + ", TiltAcceleration: " + TiltAcceleration.ToString());
        }

        /// <summary>
        /// Parses the parameters from a string.
        /// format = in iteger format "(panLimit 119, tiltLimit 119)"
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="panMaximum">The panAccelerationMax value used in conversion.</param>
        /// <param name="tiltMaximum">The tiltAccelerationMax value used in conversion.</param>
        /// <returns>
        /// A new instance of the AccelerationLimitType class, or null on failure.
        /// </returns>
        public static AccelerationLimitsType TryParseInt(String value, Single panMaximum = AccelerationLimitsType.MAXIMUM_PAN_ACCELERATION, Single tiltMaximum = AccelerationLimitsType.MAXIMUM_TILT_ACCELERATION)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(TryParseInt));
            try
            {
                // Any exception from ParseInt, including a null value, is logged here and turned
                // into a null return.
                return ParseInt(value, panMaximum, tiltMaximum);
            }
            catch (Exception exp)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.ARGUMENT_VALIDATION, className + "::" + nameof(TryParseInt) + ": " + exp.ToString());
            }

            return null;
        }

        /// <summary>
        /// Parses the parameters from a string.
        /// format = in iteger format "(panLimit 119, tiltLimit 119)"
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="panMaximum">The panAccelerationMax value used in conversion.</param>
        /// <param name="tiltMaximum">The tiltAccelerationMax value used in conversion.</param>
        /// <returns>
        /// A new instance of the AccelerationLimitType class.
        /// </returns>
        /// <exception cref="System.FormatException">ParseInt</exception>
        public static AccelerationLimitsType ParseInt(String value, Single panMaximum = AccelerationLimitsType.MAXIMUM_PAN_ACCELERATION, Single tiltMaximum = AccelerationLimitsType.MAXIMUM_TILT_ACCELERATION)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(ParseInt));

            // automatically replace the decimal point from user input with local culture info
            string text = value;
            var decimalSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (decimalSeparator != ".")
            {
                text = text.Replace(".", decimalSeparator);
            }

            // The expected input is "(a, b)"; the leading "(" is cut from the first part and the
            // trailing ")" from the second.
            String[] values = text.Split(new char[] { ',' });
            if (null == values)
            {
                return null;
            }

            // With no comma, a single space is tried as the separator, so "(125 60)" also parses.
            if (values.Length < 2)
            {
                values = text.Split(new char[] { ' ' });
                if (values.Length < 2)
                {
                    throw new FormatException(className + "::" + nameof(ParseInt) + ": " + text);
                }
            }
            else if (values.Length > 2)
            {
                // Four parts arise when the culture uses a comma as the decimal separator as well,
                // as in "(1,5, 2,5)", and pairs are joined back into two numbers.
                if (values.Length != 4)
                {
                    throw new FormatException(className + "::" + nameof(ParseInt) + ": " + text);
                }

                // combine the integer and decimal part
                values[0] = values[0] + decimalSeparator + values[1];
                values[1] = values[2] + decimalSeparator + values[3];
            }

            // Int32.Parse throws on decimals, and values[1] keeps any leading space, which
            // Int32.Parse allows under default number styles.
            return new AccelerationLimitsType(Int32.Parse(values[0].Substring(1)), panMaximum, Int32.Parse(values[1].Substring(0, values[1].Length - 1)), tiltMaximum);
        }

        /// <summary>
        /// Parses the parameters from a string.
        /// format = "(panLimit 119.90f, tiltLimit 119.90f)"
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="panMaximum">The panAccelerationMax value used in conversion.</param>
        /// <param name="tiltMaximum">The tiltAccelerationMax value used in conversion.</param>
        /// <returns>
        /// A new instance of the AccelerationLimitType class, or null on failure.
        /// </returns>
        public static AccelerationLimitsType TryParseFloat(String value, Single panMaximum = AccelerationLimitsType.MAXIMUM_PAN_ACCELERATION, Single tiltMaximum = AccelerationLimitsType.MAXIMUM_TILT_ACCELERATION)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(TryParseFloat));
            try
            {
                return ParseFloat(value, panMaximum, tiltMaximum);
            }
            catch (Exception exp)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.ARGUMENT_VALIDATION, className + "::" + nameof(TryParseFloat) + ": " + exp.ToString());
            }

            return null;
        }

        /// <summary>
        /// Parses the parameters from a string.
        /// format = "(panLimit 119.9f, tiltLimit 119.9f)"
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="panMaximum">The panAccelerationMax value used in conversion.</param>
        /// <param name="tiltMaximum">The tiltAccelerationMax value used in conversion.</param>
        /// <returns>
        /// A new instance of the AccelerationLimitType class.
        /// </returns>
        /// <exception cref="System.FormatException"></exception>
        public static AccelerationLimitsType ParseFloat(String value, Single panMaximum = AccelerationLimitsType.MAXIMUM_PAN_ACCELERATION, Single tiltMaximum = AccelerationLimitsType.MAXIMUM_TILT_ACCELERATION)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(ParseFloat));

            string text = value;
            var decimalSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            String[] values = text.Split(new char[] { ',' });
            if (null == values)
            {
                return null;
            }

            if (values.Length < 2)
            {
                values = text.Split(new char[] { ' ' });
                if (values.Length < 2)
                {
                    throw new FormatException(className + "::" + nameof(ParseFloat) + ": " + text);
                }
            }
            else if (values.Length > 2)
            {
                if (values.Length != 4)
                {
                    throw new FormatException(className + "::" + nameof(ParseFloat) + ": " + text);
                }

                // combine the integer and decimal part
                values[0] = values[0] + decimalSeparator + values[1];
                values[1] = values[2] + decimalSeparator + values[3];
            }

            // automatically replace the decimal point from user input with local culture info,
            // after the split so that it cannot add separators
            if (decimalSeparator != ".")
            {
                values[0] = values[0].Replace(".", decimalSeparator);
                values[1] = values[1].Replace(".", decimalSeparator);
            }

            // The float is parsed with the current culture after the separator swap, and the
            // maxima parameters are passed on.
            return new AccelerationLimitsType(float.Parse(values[0].Substring(1)), panMaximum, float.Parse(values[1].Substring(0, values[1].Length - 1)), tiltMaximum);
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public AccelerationLimitsType Clone()
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(Clone));
            // Rebuilding from real values and stored maxima re-derives the machine values, which
            // are truncated to an integer, so a clone's Pan can differ slightly from the source's.
            return new AccelerationLimitsType(PanAcceleration.Value, panAccelerationMax, TiltAcceleration.Value, tiltAccelerationMax);
        }

        /// <inheritdoc />
        public static Boolean operator ==(AccelerationLimitsType a, AccelerationLimitsType b)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::operator ==");
            // Casting to object compares references, which stops this operator from calling
            // itself.
            if ((object)a == (object)b)
            {
                return true;
            }

            if ((object)a == null || (object)b == null)
            {
                return false;
            }

            return AccelerationLimitsType.equals(a, b);
        }

        /// <inheritdoc />
        public static Boolean operator !=(AccelerationLimitsType a, AccelerationLimitsType b)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::operator !=");
            return !(a == b);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        public override Boolean Equals(object obj)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(Equals));

            if (null == obj)
            {
                return false;
            }

            var value = obj as AccelerationLimitsType;
            if (null == (object)value)
            {
                return false;
            }

            return AccelerationLimitsType.equals(this, value);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.  Specialized for AccelerationLimitsType.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// True if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        public Boolean Equals(AccelerationLimitsType value)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(Equals));

            if (null == (Object)value)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// Returns the pan and tilt accelerations with their units.
        /// </summary>
        public string ToLongString()
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(ToString));
            String value = string.Empty;
            // Both parts must be present; otherwise the result is an empty string.
            if ((this.PanAcceleration != (ConstrainedFloatType)null) && (this.TiltAcceleration != (ConstrainedFloatType)null))
            {
                value = "(" + this.PanAcceleration.ToString() + "°/sec²," + this.TiltAcceleration.ToString() + "°/sec²)";
            }

            return value;
        }

        /// <inheritdoc />
        public override Int32 GetHashCode()
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(GetHashCode));

            // Only the base hash is used, so two instances that are equal here also hash the same.
            return base.GetHashCode();
        }

        /// <summary>
        /// Initializes the acceleration boundaries.
        /// </summary>
        /// <param name="panMin">The pan acceleration minimum.</param>
        /// <param name="panMax">The pan acceleration maximum.</param>
        /// <param name="tiltMin">The tilt acceleration minimum.</param>
        /// <param name="tiltMax">The tilt acceleration maximum.</param>
        private void inializeBoundaries(Single panMin, Single panMax, Single tiltMin, Single tiltMax)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(inializeBoundaries));
            this.panAccelerationMax = panMax;
            this.panAccelerationMin = panMin;
            this.tiltAccelerationMax = tiltMax;
            this.tiltAccelerationMin = tiltMin;
        }

        /// <summary>
        /// Updates the pan acceleration limit if the pan property changes.
        /// </summary>
        private void updatePanAccelerationLimitFromPanProperty()
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(updatePanAccelerationLimitFromPanProperty));

            // Scales by the instance's panAccelerationMax; for example Pan 125 on a 0-250 span
            // with a maximum of 120 gives 60.
            Single value = (((Int32)base.Pan * this.panAccelerationMax) / (base.Pan.Maximum - base.Pan.Minimum));
            PanAcceleration = new ConstrainedFloatType(value, this.panAccelerationMin, this.panAccelerationMax);
        }

        /// <summary>
        /// Updates the tilt acceleration limit if the tilt property changes.
        /// </summary>
        private void updateTiltAccelerationLimitFromTiltProperty()
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(updateTiltAccelerationLimitFromTiltProperty));

            // Scales by the instance's tiltAccelerationMax; for example Tilt 125 on a 0-250 span
            // with a maximum of 60 gives 30.
            Single value = (((Int32)base.Tilt * this.tiltAccelerationMax) / (base.Tilt.Maximum - base.Tilt.Minimum));
            TiltAcceleration = new ConstrainedFloatType(value, this.tiltAccelerationMin, this.tiltAccelerationMax);
        }

        /// <summary>
        /// Creates a machine acceleration limit from an acceleration limit based on the maximum acceleration.
        /// </summary>
        /// <param name="accelerationLimit">The acceleration limit in degrees/second.</param>
        /// <param name="accelerationLimitMaximum">The acceleration limit maximum.</param>
        /// <returns>
        /// Returns a constrained integer type
        /// </returns>
        /// <exception cref="System.OverflowException"></exception>
        private static ConstrainedIntegerType createMachineAccelerationLimit(Single accelerationLimit, Single accelerationLimitMaximum)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(createMachineAccelerationLimit));

            // Maps 0 to the maximum onto 0 to 250, and the cast to Int32 truncates; for example
            // 59.9 of 120 gives 124.79, which becomes 124.
            Single value = (accelerationLimit * 250.0F) / accelerationLimitMaximum;
            return new ConstrainedIntegerType((Int32)value, 0, 250);
        }

        /// <summary>
        /// Creates an actual acceleration limit from a machine acceleration limit based on the maximum acceleration.
        /// </summary>
        /// <param name="machineAcceleration">The machine acceleration.</param>
        /// <param name="accelerationLimitMinimum">The acceleration limit minimum.</param>
        /// <param name="accelerationLimitMaximum">The acceleration limit maximum.</param>
        /// <returns></returns>
        private static ConstrainedFloatType createAccelerationLimit(Int32 machineAcceleration, Single accelerationLimitMinimum, Single accelerationLimitMaximum)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(createAccelerationLimit));

            // This is the inverse of the machine conversion; for example 124 of 250 with a maximum
            // of 120 gives 59.52.
            Single value = (machineAcceleration * accelerationLimitMaximum) / 250.0F;
            return new ConstrainedFloatType(value, accelerationLimitMinimum, accelerationLimitMaximum);
        }

        /// <summary>
        /// Creates the machine values from the physical values.
        /// </summary>
        private void createMachineValues()
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(createMachineValues));

            var machinePan = Math.Round(((Int32)this.Pan - this.Pan.Minimum) * 250 / (Double)AccelerationLimitsType.MAXIMUM_PAN_ACCELERATION);
            var machineTilt = Math.Round(((Int32)this.Tilt - this.Tilt.Minimum) * 250 / (Double)AccelerationLimitsType.MAXIMUM_TILT_ACCELERATION);
        }

        private AccelerationLimitsType(ConstrainedIntegerType panProperty, ConstrainedIntegerType tiltProperty)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(AccelerationLimitsType) + "(ConstrainedIntegerType, ConstrainedIntegerType)");
        }

        /// <summary>
        /// Compares two instances member by member.
        /// </summary>
        /// <param name="a">a.</param>
        /// <param name="b">The b.</param>
        /// <returns></returns>
        private static Boolean equals(AccelerationLimitsType a, AccelerationLimitsType b)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(equals));

            // base members
            if (!PhysicsLimitType.Equals((PhysicsLimitType)a, (PhysicsLimitType)b))
            {
                return false;
            }

            // local members
            if ((a.PanAcceleration == (ConstrainedFloatType)null) && (b.PanAcceleration != (ConstrainedFloatType)null))
            {
                return false;
            }

            if (!a.PanAcceleration.Equals(b.PanAcceleration))
            {
                return false;
            }

            if ((a.TiltAcceleration == (ConstrainedFloatType)null) && (b.TiltAcceleration != (ConstrainedFloatType)null))
            {
                return false;
            }

            if (!a.TiltAcceleration.Equals(b.TiltAcceleration))
            {
                return false;
            }

            return true;
        }
        #endregion // Methods
    }
}
