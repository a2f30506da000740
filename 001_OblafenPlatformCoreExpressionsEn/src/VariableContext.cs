/*
 * One named entry of ExpressionEvaluationContext: Type is searched by reflection when checking and
 * typing dotted ids, while Value is walked for property values, so the two should describe the
 * same object.
 */
using System;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    public class VariableContext
    {
        private string _name;
        private Type _type;
        private object _value;

        public string Name
        {
            set
            {
                _name = value;
            }
            get
            {
                return _name;
            }
        }

        public Type Type
        {
            set
            {
                _type = value;
            }
            get
            {
                return _type;
            }
        }

        public object Value
        {
            set
            {
                _value = value;
            }
            get
            {
                return _value;
            }
        }
    }
}
