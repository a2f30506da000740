/*
 * Keeps the library SinFunction's behaviour unchanged and only supplies its Description text from
 * the project's Resources.
 */
using USP.Express.Pro;
using USP.Express.Pro.Exceptions;
using Oblafen.Platform.Core.Expressions.Engine.Properties;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
	internal class SinFunction: USP.Express.Pro.Functions.SinFunction
	{
				public override string Description {
						get {
                return Resources.SinFunctionDescription;
						}
				}
	}
}
