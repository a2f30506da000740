/*
 * Keeps the library PowerFunction's behaviour unchanged and only supplies its Description text
 * from the project's Resources.
 */
using USP.Express.Pro;
using Oblafen.Platform.Core.Expressions.Engine.Properties;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
	internal class PowerFunction : USP.Express.Pro.Functions.PowerFunction
	{
				public override string Description {
						get {
                return Resources.PowerFunctionDescription;
						}
				}
	}
}
