// Stand-in for the platform's data value (Oblafen.Platform.Core.OblafenSystem.Types), not the real platform code.
namespace Oblafen.Platform.Core.OblafenSystem.Types
{
    /// <summary>A value read from the platform.</summary>
    public class DataValue
    {
        private readonly object _value;

        public DataValue(object value)
        {
            _value = value;
        }

        public object ObjectValue
        {
            get { return _value; }
        }
    }
}
