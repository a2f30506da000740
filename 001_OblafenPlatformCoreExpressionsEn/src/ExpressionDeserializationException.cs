/*
 * Exception for expression deserialization failures; the parameterless and internal wrapping
 * constructors fill in a resource message, while the others take the caller's message.
 */
using System;
using Oblafen.Platform.Core.Expressions.Engine.Properties;
using System.Runtime.Serialization;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    [Serializable()]
    public class ExpressionDeserializationException : Exception
    {
        public ExpressionDeserializationException()
            : base(Resources.ExpressionSerializationError)
        {
        }

        public ExpressionDeserializationException(string message)
            : base(message)
        {
        }

        public ExpressionDeserializationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Used by runtime serialization, together with the Serializable attribute, to rebuild the
        /// exception when it crosses a serialization boundary.
        /// </summary>
        protected ExpressionDeserializationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        internal ExpressionDeserializationException(Exception innerException)
            : base(Resources.ExpressionSerializationError, innerException)
        {
        }
    }
}
