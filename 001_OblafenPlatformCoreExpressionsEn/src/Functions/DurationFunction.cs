using System;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// Gets the duration of the provided timespan.
    /// </summary>
    internal class DurationFunction : Function
    {
        public DurationFunction()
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
                return "Duration";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "Duration(timespan)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.DurationFunctionDescription;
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
            // Only a single argument at index 0 is accepted, and it must be a time span type.
            return Index == 0 && DateAndTimeTypeHelper.IsTimeSpan(Type);
        }

        /// <summary>
        /// Gets the duration.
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

            TimeSpan duration;

            try
            {
                // Duration gives the absolute value, for example -90 minutes becomes 90 minutes.
                // TimeSpan.MinValue has no positive counterpart and overflows.
                duration = timeSpan.Duration();
            }
            catch (OverflowException)
            {
                // The overflow is turned into the library's out-of-range error so expression
                // callers get one consistent error type.
                throw new USP.Express.Pro.Exceptions.ArgumentOutOfRangeException();
            }

            return duration;
        }
        #endregion
    }
}
