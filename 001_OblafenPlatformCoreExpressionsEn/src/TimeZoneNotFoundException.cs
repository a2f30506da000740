/*
 * Thrown by DateAndTimeTypeHelper.GetTimeZoneByID, with the requested and resolved ids, when no
 * lookup finds a zone.
 */
using System;
using Oblafen.Platform.Core.Expressions.Engine.Properties;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    public class TimeZoneNotFoundException : Exception
    {
        public TimeZoneNotFoundException(string userId, string timeZoneId)
            : base(String.Format(Resources.TimeZoneNotFoundMessage, userId, timeZoneId))
        { }
    }
}
