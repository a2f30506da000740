using System;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

using Oblafen.Platform.Core.Expressions.Engine.Properties;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// Gets the total milliseconds of the provided time span in double format.
    /// </summary>
    internal class TotalMillisecondsFunction : Function
    {
        /// <summary>
        /// GetReturnType and MultArgsSupported are not overridden, so these come from the base
        /// Function class.
        /// </summary>
        public TotalMillisecondsFunction()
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
                return "TotalMilliseconds";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "TotalMilliseconds(timespan)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.TotalMillisecondsFunctionDescription;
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
            return Index == 0 && DateAndTimeTypeHelper.IsTimeSpan(Type);
        }

        /// <summary>
        /// Gets the total milliseconds.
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
                timeSpan = DateAndTimeTypeHelper.GetTimeSpan(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // The total is a fractional count of the whole span, for example 1.5 seconds gives
            // 1500.0.
            return timeSpan.TotalMilliseconds;
        }
        #endregion
    }

    /// <summary>
    /// Gets the total seconds of the provided time span in double format.
    /// </summary>
    internal class TotalSecondsFunction : Function
    {
        /// <summary>
        /// GetReturnType and MultArgsSupported are not overridden, so these come from the base
        /// Function class.
        /// </summary>
        public TotalSecondsFunction()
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
                return "TotalSeconds";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "TotalSeconds(timespan)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.TotalSecondsFunctionDescription;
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
            return Index == 0 && DateAndTimeTypeHelper.IsTimeSpan(Type);
        }

        /// <summary>
        /// Gets the total seconds.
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
                timeSpan = DateAndTimeTypeHelper.GetTimeSpan(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // The total is fractional, for example 1 minute 30 seconds gives 90.0.
            return timeSpan.TotalSeconds;
        }
        #endregion
    }

    /// <summary>
    /// Gets the total hours of the provided time span in double format.
    /// </summary>
    internal class TotalHoursFunction : Function
    {
        /// <summary>
        /// GetReturnType and MultArgsSupported are not overridden, so these come from the base
        /// Function class.
        /// </summary>
        public TotalHoursFunction()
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
                return "TotalHours";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "TotalHours(timespan)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.TotalHoursFunctionDescription;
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
            return Index == 0 && DateAndTimeTypeHelper.IsTimeSpan(Type);
        }

        /// <summary>
        /// Gets the total hours.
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
                timeSpan = DateAndTimeTypeHelper.GetTimeSpan(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // The total is fractional and includes days, for example 1 day 6 hours gives 30.0.
            return timeSpan.TotalHours;
        }
        #endregion
    }

    /// <summary>
    /// Gets the total minutes of the provided time span in double format.
    /// </summary>
    internal class TotalMinutesFunction : Function
    {
        /// <summary>
        /// GetReturnType and MultArgsSupported are not overridden, so these come from the base
        /// Function class.
        /// </summary>
        public TotalMinutesFunction()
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
                return "TotalMinutes";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "TotalMinutes(timespan)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.TotalMinutesFunctionDescription;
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
            return Index == 0 && DateAndTimeTypeHelper.IsTimeSpan(Type);
        }

        /// <summary>
        /// Gets the total minutes.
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
                timeSpan = DateAndTimeTypeHelper.GetTimeSpan(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // The total is fractional, for example 1 hour 30 seconds gives 60.5.
            return timeSpan.TotalMinutes;
        }
        #endregion
    }
}
