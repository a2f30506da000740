/*
 * Keeps the library's arc cosine function as it is and replaces only its description, so name,
 * syntax, argument checks and evaluation all come from the base class.
 */
using USP.Express.Pro.Constants;
using USP.Express.Pro.Functions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// The arc cos.
    /// </summary>
    internal class ArcCosFunction : USP.Express.Pro.Functions.ArcCosFunction
    {
        #region Public Properties

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description 
        {
            get
            {
                // The text is read from this assembly's resources on every get.
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.ArcCosFunctionDescription;
            }
        }

        #endregion
    }
}
