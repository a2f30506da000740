/*
 * Keeps the library SqrtFunction's behaviour unchanged and only supplies its Description text from
 * the project's Resources.
 */
using USP.Express.Pro;
using USP.Express.Pro.Exceptions;
using Oblafen.Platform.Core.Expressions.Engine.Properties;
using Oblafen.Platform.Core.OblafenSystem.Types;


namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
	internal class SqrtFunction: USP.Express.Pro.Functions.SqrtFunction
	{
				public override string Description {
						get {
                return Resources.SqrtFunctionDescription;
						}
				}
	}
}
