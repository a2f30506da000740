using System;
using System.Collections.Generic;
using System.Linq;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    /// <summary>
    /// Resolves variable ids, names and types by asking each provider in array order; the first
    /// provider whose VariableExists returns true answers. In test mode only value lookups use the
    /// preset values.
    /// </summary>
    public class ExpressionVariableProviderManager
    {
        #region Private Fields

        /// <summary>
        /// The variable providers.
        /// </summary>
        private IExpressionVariableProvider[] _variableProviders;

        /// <summary>
        /// True when in test mode.
        /// </summary>
        private bool _testMode;

        /// <summary>
        /// List of test variables when in test mode.
        /// </summary>
        private List<ExpressionVariable> _testModeVariables = new List<ExpressionVariable>();

        /// <summary>
        /// The test mode values.
        /// </summary>
        private Dictionary<ExpressionVariableId, object> _testModeValues = new Dictionary<ExpressionVariableId, object>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionVariableProviderManager"/> class.
        /// </summary>
        /// <param name="variableProviders">
        /// The variable providers.
        /// </param>
        public ExpressionVariableProviderManager(params IExpressionVariableProvider[] variableProviders)
        {
            // A null array is rejected here so the lookups can loop over the providers without a
            // null check. An empty array is accepted, and then every lookup finds nothing.
            if (variableProviders == null)
            {
                throw new ArgumentNullException("variableProviders");
            }

            // The caller's array is kept as given, not copied, so the order the providers were
            // passed in is the order they are asked.
            this._variableProviders = variableProviders;
        }

        /// <summary>
        /// Gets the variable providers.
        /// </summary>
        public IExpressionVariableProvider[] VariableProviders
        {
            get
            {
                return this._variableProviders;
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Gets the variable value.
        /// </summary>
        /// <param name="variableId">
        /// The variable Id.
        /// </param>
        /// <returns>
        /// The variable value from one of the providers.
        /// </returns>
        /// <exception cref="ExpressionVariableEvaluationException">
        /// Thrown if variable cannot be found by any provider.
        /// </exception>
        internal object GetVariableValue(ExpressionVariableId variableId)
        {
            if (variableId == null)
            {
                throw new ArgumentNullException("variableId");
            }

            bool variableFound = false;

            object value = null;

            // In test mode the providers are never asked for values. A variable with no preset
            // value fails even if a provider knows it.
            if (this._testMode)
            {
                // A preset value of null still counts as found, so null is returned rather than an
                // exception being thrown.
                if (this._testModeValues.ContainsKey(variableId))
                {
                    value = this._testModeValues[variableId];
                    variableFound = true;
                }
            }
            else
            {
                // Earlier providers shadow later ones. If two providers both report the same id,
                // only the first one's value is used.
                foreach (IExpressionVariableProvider expressionVariableProvider in this._variableProviders)
                {
                    if (expressionVariableProvider.VariableExists(variableId))
                    {
                        value = expressionVariableProvider.GetVariableValue(variableId);
                        variableFound = true;
                        break;
                    }
                }
            }

            // The flag, not the value, decides whether the lookup failed, because a provider may
            // legitimately return null.
            if (!variableFound)
            {
                throw new ExpressionVariableEvaluationException(variableId);
            }

            return value;
        }

        /// <summary>
        /// Gets the name of the variable.
        /// </summary>
        /// <param name="variableId">
        /// The variable Id.
        /// </param>
        /// <returns>
        /// Variable name from one of the providers.
        /// </returns>
        /// <exception cref="ExpressionVariableNotFoundException">
        /// Thrown if variable cannot be found by any provider.
        /// </exception>
        /// <exception cref="ExpressionVariableNameInvalidException">
        /// Thrown if the variable name is empty or null.
        /// </exception>
        internal string GetVariableName(ExpressionVariableId variableId)
        {
            if (variableId == null)
            {
                throw new ArgumentNullException("variableId");
            }

            string name = string.Empty;

            bool variableFound = false;

            // Names always come from the providers, even in test mode; test mode only changes
            // value lookups.
            foreach (IExpressionVariableProvider expressionVariableProvider in this._variableProviders)
            {
                if (expressionVariableProvider.VariableExists(variableId))
                {
                    name = expressionVariableProvider.GetVariableName(variableId);

                    // A provider that claims the variable but returns a null or empty name is
                    // treated as an error. The search does not move on to the next provider.
                    if (string.IsNullOrEmpty(name))
                    {
                        throw new ExpressionVariableNameInvalidException(variableId);
                    }

                    variableFound = true;
                    break;
                }
            }

            if (!variableFound)
            {
                throw new ExpressionVariableNotFoundException(variableId);
            }

            return name;
        }

        /// <summary>
        /// Gets the variable ids that support the name.
        /// </summary>
        /// <param name="variableName">
        /// The variable name.
        /// </param>
        /// <param name="parentId">
        /// The parent Id.
        /// </param>
        /// <returns>
        /// The <see cref="ExpressionVariableIdCollection"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Thrown if the variable name is null or empty.
        /// </exception>
        internal ExpressionVariableIdCollection GetVariableIds(string variableName, ExpressionVariableId parentId)
        {
            // ArgumentException is thrown for both null and empty names, with the parameter name
            // passed as the message text.
            if (string.IsNullOrEmpty(variableName))
            {
                throw new ArgumentException("variableName");
            }

            List<ExpressionVariableId> variableIds = new List<ExpressionVariableId>();

            // Ids from every provider are collected, not only the first match. Duplicates across
            // providers are kept and returned in provider order.
            foreach (IExpressionVariableProvider expressionVariableProvider in this._variableProviders)
            {
                variableIds.AddRange(expressionVariableProvider.GetVariableIds(variableName, parentId));
            }

            return new ExpressionVariableIdCollection(variableIds);
        }

        /// <summary>
        /// Gets the variable.
        /// </summary>
        /// <param name="variableId">
        /// The variableId.
        /// </param>
        /// <returns>
        /// The <see cref="ExpressionVariable"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown if variableId is null.
        /// </exception>
        internal ExpressionVariable GetVariable(ExpressionVariableId variableId)
        {
            if (variableId == null)
            {
                throw new ArgumentNullException("variableId");
            }

            ExpressionVariable variable = null;

            // Returns null when no provider knows the id; callers must check for null rather than
            // expect an exception.
            foreach (IExpressionVariableProvider expressionVariableProvider in this._variableProviders)
            {
                if (expressionVariableProvider.VariableExists(variableId))
                {
                    string name = expressionVariableProvider.GetVariableName(variableId);
                    variable = new ExpressionVariable(variableId, name, expressionVariableProvider.GetVariableType(variableId));

                    // In test mode each resolved variable is recorded so TestModeVariables can
                    // list what an expression used. Repeated lookups add the same variable again.
                    if (this.TestMode)
                    {
                        this._testModeVariables.Add(variable);
                    }

                    break;
                }
            }

            return variable;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the testing value.
        /// </summary>
        /// <param name="variable">
        /// The variable to set the value for.
        /// </param>
        /// <param name="value">
        /// The value to set.
        /// </param>
        public void SetTestValue(ExpressionVariable variable, object value)
        {
            // Keyed by variable.Id, so setting a value again replaces the earlier one. A null
            // variable throws here.
            this._testModeValues[variable.Id] = value;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether in test mode.
        /// </summary>
        public bool TestMode
        {
            get
            {
                return this._testMode;
            }

            set
            {
                this._testMode = value;
            }
        }

        /// <summary>
        /// Gets the test mode variables.
        /// </summary>
        public ExpressionVariable[] TestModeVariables
        {
            // Returns a snapshot copy, so callers cannot change the recorded list.
            get { return this._testModeVariables.ToArray(); }
        }

        #endregion
    }
}
