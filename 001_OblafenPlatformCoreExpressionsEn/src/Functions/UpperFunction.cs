/*
 * Exposes the library UpperFunction under the name ToUpper, with matching syntax text and a
 * description from Resources. Its evaluation is inherited unchanged.
 */
using Oblafen.Platform.Core.Expressions.Engine.Properties;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
		internal class UpperFunction: USP.Express.Pro.Functions.UpperFunction
		{
				public override string Name {
						get {
							return "ToUpper";
						}
				}
				
				public override string Syntax {
						get {
							return "ToUpper(string)";
						}
				}
				
				public override string Description {
						get {
                return Resources.UpperFunctionDescription;
						}
				}
		}
}
