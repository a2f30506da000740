// Stand-in for the platform's named request parameter (Oblafen.Platform.Core.DOR.Types), not the real platform code.
namespace Oblafen.Platform.Core.DOR.Types
{
    public class Parameter
    {
        public Parameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }
}
