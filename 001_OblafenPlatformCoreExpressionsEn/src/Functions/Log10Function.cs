/*
 * Keeps the library Log10Function's behaviour unchanged and only supplies its Description text
 * from the project's Resources.
 */
using USP.Express.Pro;
using Oblafen.Platform.Core.Expressions.Engine.Properties;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
	internal class Log10Function : USP.Express.Pro.Functions.Log10Function
	{
				public override string Description {
						get {
                return Resources.Log10FunctionDescription;
						}
				}
	}
}
