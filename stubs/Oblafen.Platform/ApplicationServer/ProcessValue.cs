// Stand-in for the platform's process value (Oblafen.Platform.Core.OblafenSystem.Types), not the real platform code.
using System;

namespace Oblafen.Platform.Core.OblafenSystem.Types
{
    /// <summary>A value with its quality and the time it was taken.</summary>
    public class ProcessValue : DataValue
    {
        public ProcessValue(object value, PlatformQuality quality, DateTime timestamp)
            : base(value)
        {
            Quality = quality;
            Timestamp = timestamp;
        }

        public PlatformQuality Quality { get; set; }

        public DateTime Timestamp { get; private set; }
    }
}
