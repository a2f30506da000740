using System;
using System.Linq;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// Gets the milliseconds of the provided time span.
    /// </summary>
    internal class MillisecondsFunction : Function
    {
        /// <summary>
        /// These component functions return int values, unlike the Total functions, which return
        /// double.
        /// </summary>
        public MillisecondsFunction()
            : base()
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Milliseconds";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "Milliseconds(timespan)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.MillisecondsFunctionDescription;
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override GroupType Group
        {
            get { return GroupType.Duration; }
        }
        #endregion
        #region Protected Methods

        /// <summary>
        /// Gets a value indicating whether the input type is supported.
        /// </summary>
        /// <param name="Type">
        /// The input type.
        /// </param>
        /// <param name="Index">
        /// The input index.
        /// </param>
        /// <returns>
        /// True if the type is supported; otherwise, false.
        /// </returns>
        protected override bool InputTypeSupported(Type Type, int Index)
        {
            // Only one argument, at index 0, is accepted, and it must be a time span type.
            return Index == 0 && DateAndTimeTypeHelper.IsTimeSpan(Type);
        }

        /// <summary>
        /// Gets the milliseconds.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// </param>
        /// <returns>
        /// The value.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            TimeSpan timeSpan;
            try
            {
                // Any value the helper cannot read as a time span is reported as an invalid
                // argument.
                timeSpan = DateAndTimeTypeHelper.GetTimeSpan(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }
            
            // This is only the millisecond part, from -999 to 999, for example 2.5 seconds gives
            // 500. Use TotalMilliseconds for the whole span.
            return timeSpan.Milliseconds;
        }
        #endregion
    }

    /// <summary>
    /// Gets the seconds of the provided time span.
    /// </summary>
    internal class SecondsFunction : Function
    {
        /// <summary>
        /// This returns the seconds component of the span only, not its total length in seconds.
        /// </summary>
        public SecondsFunction()
            : base()
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Seconds";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "Seconds(timespan)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.SecondsFunctionDescription;
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override GroupType Group
        {
            get { return GroupType.Duration; }
        }
        #endregion
        #region Protected Methods

        /// <summary>
        /// Gets a value indicating whether the input type is supported.
        /// </summary>
        /// <param name="Type">
        /// The input type.
        /// </param>
        /// <param name="Index">
        /// The input index.
        /// </param>
        /// <returns>
        /// True if the type is supported; otherwise, false.
        /// </returns>
        protected override bool InputTypeSupported(Type Type, int Index)
        {
            // Only one argument, at index 0, is accepted, and it must be a time span type.
            return Index == 0 && DateAndTimeTypeHelper.IsTimeSpan(Type);
        }

        /// <summary>
        /// Gets the seconds.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// </param>
        /// <returns>
        /// The value.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            TimeSpan timeSpan;
            try
            {
                // Any value the helper cannot read as a time span is reported as an invalid
                // argument.
                timeSpan = DateAndTimeTypeHelper.GetTimeSpan(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // This is only the seconds part, from -59 to 59, for example 90 seconds gives 30.
            return timeSpan.Seconds;
        }
        #endregion
    }

    /// <summary>
    /// Gets the minutes of the provided time span.
    /// </summary>
    internal class MinutesFunction : Function
    {
        /// <summary>
        /// This returns the minutes component of the span only, not its total length in minutes.
        /// </summary>
        public MinutesFunction()
            : base()
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Minutes";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "Minutes(timespan)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.MinutesFunctionDescription;
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override GroupType Group
        {
            get { return GroupType.Duration; }
        }
        #endregion
        #region Protected Methods

        /// <summary>
        /// Gets a value indicating whether the input type is supported.
        /// </summary>
        /// <param name="Type">
        /// The input type.
        /// </param>
        /// <param name="Index">
        /// The input index.
        /// </param>
        /// <returns>
        /// True if the type is supported; otherwise, false.
        /// </returns>
        protected override bool InputTypeSupported(Type Type, int Index)
        {
            // Only one argument, at index 0, is accepted, and it must be a time span type.
            return Index == 0 && DateAndTimeTypeHelper.IsTimeSpan(Type);
        }

        /// <summary>
        /// Gets the minutes.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// </param>
        /// <returns>
        /// The value.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            TimeSpan timeSpan;
            try
            {
                // Any value the helper cannot read as a time span is reported as an invalid
                // argument.
                timeSpan = DateAndTimeTypeHelper.GetTimeSpan(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // This is only the minutes part, from -59 to 59, for example 125 minutes gives 5.
            return timeSpan.Minutes;
        }
        #endregion
    }

    /// <summary>
    /// Gets the hours of the provided time span.
    /// </summary>
    internal class HoursFunction : Function
    {
        /// <summary>
        /// This returns the hours component of the span only, not its total length in hours.
        /// </summary>
        public HoursFunction()
            : base()
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Hours";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "Hours(timespan)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.HoursFunctionDescription;
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override GroupType Group
        {
            get { return GroupType.Duration; }
        }
        #endregion
        #region Protected Methods

        /// <summary>
        /// Gets a value indicating whether the input type is supported.
        /// </summary>
        /// <param name="Type">
        /// The input type.
        /// </param>
        /// <param name="Index">
        /// The input index.
        /// </param>
        /// <returns>
        /// True if the type is supported; otherwise, false.
        /// </returns>
        protected override bool InputTypeSupported(Type Type, int Index)
        {
            // Only one argument, at index 0, is accepted, and it must be a time span type.
            return Index == 0 && DateAndTimeTypeHelper.IsTimeSpan(Type);
        }

        /// <summary>
        /// Gets the hours.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// </param>
        /// <returns>
        /// The value.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            TimeSpan timeSpan;
            try
            {
                // Any value the helper cannot read as a time span is reported as an invalid
                // argument.
                timeSpan = DateAndTimeTypeHelper.GetTimeSpan(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }
            
            // This is only the hours part, from -23 to 23, for example 30 hours gives 6.
            return timeSpan.Hours;
        }
        #endregion
    }

    /// <summary>
    /// Gets the days of the provided time span.
    /// </summary>
    internal class DaysFunction : Function
    {
        /// <summary>
        /// This returns the whole-day part of the span; partial days are dropped.
        /// </summary>
        public DaysFunction()
            : base()
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Days";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "Days(timespan)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.DaysFunctionDescription;
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override GroupType Group
        {
            get { return GroupType.Duration; }
        }
        #endregion
        #region Protected Methods

        /// <summary>
        /// Gets a value indicating whether the input type is supported.
        /// </summary>
        /// <param name="Type">
        /// The input type.
        /// </param>
        /// <param name="Index">
        /// The input index.
        /// </param>
        /// <returns>
        /// True if the type is supported; otherwise, false.
        /// </returns>
        protected override bool InputTypeSupported(Type Type, int Index)
        {
            // Only one argument, at index 0, is accepted, and it must be a time span type.
            return Index == 0 && DateAndTimeTypeHelper.IsTimeSpan(Type);
        }

        /// <summary>
        /// Gets the days.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// </param>
        /// <returns>
        /// The value.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            TimeSpan timeSpan;
            try
            {
                // Any value the helper cannot read as a time span is reported as an invalid
                // argument.
                timeSpan = DateAndTimeTypeHelper.GetTimeSpan(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // Whole days, truncated toward zero, for example 36 hours gives 1 and -36 hours gives
            // -1.
            return timeSpan.Days;
        }
        #endregion
    }

    /// <summary>
    /// Gets the timespan from the provided milliseconds value.
    /// </summary>
    internal class FromMillisecondsFunction : Function
    {
        public FromMillisecondsFunction()
            : base()
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "FromMilliseconds";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "FromMilliseconds(milliSeconds)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.FromMillisecondsFunctionDescription;
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override GroupType Group
        {
            get { return GroupType.Duration; }
        }

        /// <summary>
        /// Gets the return type.
        /// </summary>
        /// <param name="Types">
        /// The Types.
        /// </param>
        /// <returns>
        /// The type.
        /// </returns>
        public override Type GetReturnType(Type[] Types)
        {
            return typeof(TimeSpan);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Gets a value indicating whether the input type is supported.
        /// </summary>
        /// <param name="Type">
        /// The input type.
        /// </param>
        /// <param name="Index">
        /// The input index.
        /// </param>
        /// <returns>
        /// True if the type is supported; otherwise, false.
        /// </returns>
        protected override bool InputTypeSupported(Type Type, int Index)
        {
            // Any input that converts to double is accepted, so integer and decimal inputs also
            // work.
            return Index == 0 && TypeConverter.CanConvert(Type, typeof(double));
        }

        /// <summary>
        /// Gets the timespan.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// </param>
        /// <returns>
        /// The value.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            double milliseconds = 0;
            try
            {
                // Converted with the current culture, unlike Abs, which uses the invariant
                // culture.
                milliseconds = Convert.ToDouble(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            TimeSpan timeSpan;

            try
            {
                // The value is rounded to whole milliseconds. Values beyond the TimeSpan range
                // overflow, and NaN throws ArgumentException, which this block does not catch.
                timeSpan = TimeSpan.FromMilliseconds(milliseconds);
            }
            catch (OverflowException)
            {
                // An overflow is reported as the library's out-of-range error rather than an
                // invalid argument.
                throw new USP.Express.Pro.Exceptions.ArgumentOutOfRangeException();
            }

            return timeSpan;
        }
        #endregion
    }

    /// <summary>
    /// Gets the timespan from the provided seconds value.
    /// </summary>
    internal class FromSecondsFunction : Function
    {
        public FromSecondsFunction()
            : base()
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "FromSeconds";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "FromSeconds(seconds)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.FromSecondsFunctionDescription;
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override GroupType Group
        {
            get { return GroupType.Duration; }
        }

        /// <summary>
        /// Gets the return type.
        /// </summary>
        /// <param name="Types">
        /// The Types.
        /// </param>
        /// <returns>
        /// The type.
        /// </returns>
        public override Type GetReturnType(Type[] Types)
        {
            return typeof(TimeSpan);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Gets a value indicating whether the input type is supported.
        /// </summary>
        /// <param name="Type">
        /// The input type.
        /// </param>
        /// <param name="Index">
        /// The input index.
        /// </param>
        /// <returns>
        /// True if the type is supported; otherwise, false.
        /// </returns>
        protected override bool InputTypeSupported(Type Type, int Index)
        {
            // Any input that converts to double is accepted, so integer and decimal inputs also
            // work.
            return Index == 0 && TypeConverter.CanConvert(Type, typeof(double));
        }

        /// <summary>
        /// Gets the timespan.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// </param>
        /// <returns>
        /// The value.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            double seconds = 0;
            try
            {
                // Converted with the current culture, unlike Abs, which uses the invariant
                // culture.
                seconds = Convert.ToDouble(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            TimeSpan timeSpan;

            try
            {
                // For example 1.5 becomes 1500 milliseconds. Values beyond the TimeSpan range
                // overflow, and NaN throws ArgumentException, which this block does not catch.
                timeSpan = TimeSpan.FromSeconds(seconds);
            }
            catch (OverflowException)
            {
                // An overflow is reported as the library's out-of-range error rather than an
                // invalid argument.
                throw new USP.Express.Pro.Exceptions.ArgumentOutOfRangeException();
            }

            return timeSpan;
        }
        #endregion
    }

    /// <summary>
    /// Gets the timespan from the provided minutes value.
    /// </summary>
    internal class FromMinutesFunction : Function
    {
        public FromMinutesFunction()
            : base()
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "FromMinutes";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "FromMinutes(minutes)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.FromMinutesFunctionDescription;
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override GroupType Group
        {
            get { return GroupType.Duration; }
        }

        /// <summary>
        /// Gets the return type.
        /// </summary>
        /// <param name="Types">
        /// The Types.
        /// </param>
        /// <returns>
        /// The type.
        /// </returns>
        public override Type GetReturnType(Type[] Types)
        {
            return typeof(TimeSpan);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Gets a value indicating whether the input type is supported.
        /// </summary>
        /// <param name="Type">
        /// The input type.
        /// </param>
        /// <param name="Index">
        /// The input index.
        /// </param>
        /// <returns>
        /// True if the type is supported; otherwise, false.
        /// </returns>
        protected override bool InputTypeSupported(Type Type, int Index)
        {
            // Any input that converts to double is accepted, so integer and decimal inputs also
            // work.
            return Index == 0 && TypeConverter.CanConvert(Type, typeof(double));
        }

        /// <summary>
        /// Gets the timespan.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// </param>
        /// <returns>
        /// The value.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            double minutes = 0;
            try
            {
                // Converted with the current culture, unlike Abs, which uses the invariant
                // culture.
                minutes = Convert.ToDouble(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            TimeSpan timeSpan;

            try
            {
                // For example 0.5 becomes 30 seconds. Values beyond the TimeSpan range overflow,
                // and NaN throws ArgumentException, which this block does not catch.
                timeSpan = TimeSpan.FromMinutes(minutes);
            }
            catch (OverflowException)
            {
                // An overflow is reported as the library's out-of-range error rather than an
                // invalid argument.
                throw new USP.Express.Pro.Exceptions.ArgumentOutOfRangeException();
            }

            return timeSpan;
        }
        #endregion
    }

    /// <summary>
    /// Gets the timespan from the provided Hours value.
    /// </summary>
    internal class FromHoursFunction : Function
    {
        public FromHoursFunction()
            : base()
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "FromHours";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "FromHours(hours)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.FromHoursFunctionDescription;
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override GroupType Group
        {
            get { return GroupType.Duration; }
        }

        /// <summary>
        /// Gets the return type.
        /// </summary>
        /// <param name="Types">
        /// The Types.
        /// </param>
        /// <returns>
        /// The type.
        /// </returns>
        public override Type GetReturnType(Type[] Types)
        {
            return typeof(TimeSpan);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Gets a value indicating whether the input type is supported.
        /// </summary>
        /// <param name="Type">
        /// The input type.
        /// </param>
        /// <param name="Index">
        /// The input index.
        /// </param>
        /// <returns>
        /// True if the type is supported; otherwise, false.
        /// </returns>
        protected override bool InputTypeSupported(Type Type, int Index)
        {
            // Any input that converts to double is accepted, so integer and decimal inputs also
            // work.
            return Index == 0 && TypeConverter.CanConvert(Type, typeof(double));
        }

        /// <summary>
        /// Gets the timespan.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// </param>
        /// <returns>
        /// The value.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            double hours = 0;
            try
            {
                // Converted with the current culture, unlike Abs, which uses the invariant
                // culture.
                hours = Convert.ToDouble(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            TimeSpan timeSpan;

            try
            {
                // For example 1.25 becomes 1 hour 15 minutes. Values beyond the TimeSpan range
                // overflow, and NaN throws ArgumentException, which this block does not catch.
                timeSpan = TimeSpan.FromHours(hours);
            }
            catch (OverflowException)
            {
                // An overflow is reported as the library's out-of-range error rather than an
                // invalid argument.
                throw new USP.Express.Pro.Exceptions.ArgumentOutOfRangeException();
            }

            return timeSpan;
        }
        #endregion
    }

    /// <summary>
    /// Gets the timespan from the provided Days value.
    /// </summary>
    internal class FromDaysFunction : Function
    {
        public FromDaysFunction()
            : base()
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "FromDays";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "FromDays(days)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.FromDaysFunctionDescription;
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override GroupType Group
        {
            get { return GroupType.Duration; }
        }

        /// <summary>
        /// Gets the return type.
        /// </summary>
        /// <param name="Types">
        /// The Types.
        /// </param>
        /// <returns>
        /// The type.
        /// </returns>
        public override Type GetReturnType(Type[] Types)
        {
            return typeof(TimeSpan);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Gets a value indicating whether the input type is supported.
        /// </summary>
        /// <param name="Type">
        /// The input type.
        /// </param>
        /// <param name="Index">
        /// The input index.
        /// </param>
        /// <returns>
        /// True if the type is supported; otherwise, false.
        /// </returns>
        protected override bool InputTypeSupported(Type Type, int Index)
        {
            // Any input that converts to double is accepted, so integer and decimal inputs also
            // work.
            return Index == 0 && TypeConverter.CanConvert(Type, typeof(double));
        }

        /// <summary>
        /// Gets the timespan.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// </param>
        /// <returns>
        /// The value.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            double days = 0;
            try
            {
                // Converted with the current culture, unlike Abs, which uses the invariant
                // culture.
                days = Convert.ToDouble(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            TimeSpan timeSpan;

            try
            {
                // For example 1.5 becomes 1 day 12 hours. Values beyond the TimeSpan range
                // overflow, and NaN throws ArgumentException, which this block does not catch.
                timeSpan = TimeSpan.FromDays(days);
            }
            catch (OverflowException)
            {
                // An overflow is reported as the library's out-of-range error rather than an
                // invalid argument.
                throw new USP.Express.Pro.Exceptions.ArgumentOutOfRangeException();
            }

            return timeSpan;
        }
        #endregion
    }

    /// <summary>
    /// The Time function: the time part of a date written as a string, in the long time format of
    /// the current culture.
    /// </summary>
    internal class TimeFunction : Function
    {
        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "Time"; }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "Time(date)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.TimeFunctionDescription;
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override GroupType Group
        {
            get { return GroupType.Date; }
        }

        /// <summary>
        /// Gets the return type.
        /// </summary>
        /// <param name="Types">
        /// The Types.
        /// </param>
        /// <returns>
        /// The type.
        /// </returns>
        public override Type GetReturnType(Type[] Types)
        {
            return typeof(string);
        }

        #endregion
        #region Protected Methods

        /// <summary>
        /// Gets a value indicating whether the input type is supported.
        /// </summary>
        /// <param name="Type">
        /// The input type.
        /// </param>
        /// <param name="Index">
        /// The input index.
        /// </param>
        /// <returns>
        /// True if the type is supported; otherwise, false.
        /// </returns>
        protected override bool InputTypeSupported(Type Type, int Index)
        {
            // Only one date argument is accepted.
            return Index == 0 && DateAndTimeTypeHelper.IsDateTime(Type);
        }

        /// <summary>
        /// Evaluate the Time function.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// IV0 is the date.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            DateTime date;
            try
            {
                date = DateAndTimeTypeHelper.GetDateTime(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // The time is read from the wall-clock time in the date's own time zone.
            return date.ToString("T", System.Globalization.CultureInfo.CurrentCulture);
        }
        #endregion
    }
}
