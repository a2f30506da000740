using System;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

using Oblafen.Platform.Core.OblafenSystem.Types;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// Gets the timezone ID for the provided date.
    /// </summary>
    internal class GetTimeZoneFunction : Function
    {
        public GetTimeZoneFunction()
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
                return "GetTimeZone";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "GetTimeZone(date)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.GetTimeZoneFunctionDescription;
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override GroupType Group
        {
            get { return GroupType.Time; }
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
            return (Index == 0) && DateAndTimeTypeHelper.IsDateTime(Type);
        }

        /// <summary>
        /// Gets the timezone ID.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// </param>
        /// <returns>
        /// The value.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            TimeZoneInfo timezone;

            try
            {
                // The zone comes from the date value itself; a value the helper cannot read is
                // reported as an invalid argument.
                timezone = DateAndTimeTypeHelper.GetTimeZone(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException(); 
            }

            // The result is the zone's Id string, in the same form that ConvertTimeZone and
            // SpecifyTimeZone accept.
            return timezone.Id;
        }
        #endregion
    }
}
