/*
 * Exposes the library TrimFunction under the name TrimWhitespace, with matching syntax text and a
 * description from Resources. Its evaluation is inherited unchanged.
 */
using Oblafen.Platform.Core.Expressions.Engine.Properties;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
		internal class TrimFunction: USP.Express.Pro.Functions.TrimFunction
		{
				public override string Name {
						get {
							return "TrimWhitespace";
						}
				}
				
				public override string Syntax {
						get {
							return "TrimWhitespace(string)";
						}
				}
				
				public override string Description {
						get {
                return Resources.TrimFunctionDescription;
						}
				}
		}
}
