// Stand-in for the platform's request item (Oblafen.Platform.Core.DOR.Types), not the real platform code.
namespace Oblafen.Platform.Core.DOR.Types
{
    /// <summary>One value of a request, at a position.</summary>
    public class CrudItem
    {
        public CrudItem(int index, object value)
        {
            Index = index;
            Value = value;
        }

        public int Index { get; private set; }

        public object Value { get; private set; }
    }
}
