/*
 * Keeps the library TanFunction's behaviour unchanged and only supplies its Description text from
 * the project's Resources.
 */
using USP.Express.Pro;
using USP.Express.Pro.Exceptions;
using Oblafen.Platform.Core.Expressions.Engine.Properties;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
	internal class TanFunction: USP.Express.Pro.Functions.TanFunction
	{
				public override string Description {
						get {
                return Resources.TanFunctionDescription;
						}
				}
	}
}
