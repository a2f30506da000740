/*
 * Reports an expression string longer than ExpressionDefinition.MaxExpressionStringLength. The
 * definition constructors and ExpressionEngine.Parse throw it through the constructor that takes
 * the length.
 */
using System;
using System.Runtime.Serialization;
using Oblafen.Platform.Core.Expressions.Engine.Properties;


namespace Oblafen.Platform.Core.Expressions.Engine
{
	[Serializable]
	public class ExpressionStringTooLongException : Exception
	{
		#region Properties

		public int ExpressionStringLength
		{
			get
			{
				return _expressionStringLength;
			}
		}

		public int MaxExpressionStringLength
		{
			get
			{
				return _maxExpressionStringLength;
			}
		}

		#endregion Properties

		#region Others

		private int _expressionStringLength;
		/// <summary>
		/// The field initializer runs for every constructor, so this always reports the limit of
		/// 4096.
		/// </summary>
		private int _maxExpressionStringLength = ExpressionDefinition.MaxExpressionStringLength;
		#endregion Others

		#region Constructors

		public ExpressionStringTooLongException()
			: base(Resources.ExpressionStringTooLong)
		{
		}

		public ExpressionStringTooLongException(string message)
			: base(message)
		{
		}

		public ExpressionStringTooLongException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected ExpressionStringTooLongException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public ExpressionStringTooLongException(int length)
			: base(Resources.ExpressionStringTooLong)
		{
			// Only this constructor records the length; the others leave ExpressionStringLength at
			// 0.
			_expressionStringLength = length;
		}

		#endregion Constructors
	}
}
