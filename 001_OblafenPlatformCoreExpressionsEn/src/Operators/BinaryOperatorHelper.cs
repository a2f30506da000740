/*
 * Static helpers shared by the operator overrides. DecimalParameters decides at evaluation time
 * whether a pair of operands is computed in decimal, and GetReturnType picks a result type by
 * convertibility. ValidateNumericTypes accepts numeric pairs that convert at least one way, and
 * GetUnderlyingTypes unwraps types before base validation.
 */
using System;
using USP.Express.Pro;
using Oblafen.Platform.Core.OblafenSystem.Types;

namespace Oblafen.Platform.Core.Expressions.Engine.Operators
{
    internal class BinaryOperatorHelper
    {
        public static bool DecimalParameters(object[] values)
        {
            // True when one operand is exactly decimal and the other converts to decimal. Two
            // doubles or two ints give false, so those pairs fall through to the library's own
            // arithmetic.
            return (values[0].GetType() == typeof(System.Decimal) && TypeConverter.CanConvert(values[1].GetType(), typeof(System.Decimal))) ||
                    (values[1].GetType() == typeof(System.Decimal) && TypeConverter.CanConvert(values[0].GetType(), typeof(System.Decimal)));
        }

        public static Type GetReturnType(Type[] types)
        {
            // The first type converting to the second wins, so for mutually convertible types the
            // second type is returned. A null result signals that neither converts and that
            // callers should ask their base.
            if (USP.Express.Pro.TypeConverter.CanConvert(types[0], types[1]))
            {
                return types[1];
            }
            else if (TypeConverter.CanConvert(types[1], types[0]))
            {
                return types[0];
            }

            return null;
        }

        public static bool ValidateNumericTypes(Type[] types)
        {
            // Each side must convert to double or decimal, and the two sides must also convert to
            // each other in at least one direction.
            if ((!TypeConverter.CanConvert(types[0], typeof(double)) && !TypeConverter.CanConvert(types[0], typeof(decimal))) ||
                (!TypeConverter.CanConvert(types[1], typeof(double)) && !TypeConverter.CanConvert(types[1], typeof(decimal))))
            {
                return false;
            }
            else if (!TypeConverter.CanConvert(types[0], types[1]) && !TypeConverter.CanConvert(types[1], types[0]))
            {
                return false;
            }

            return true;
        }

        // this function returns underlying types for nullable types 
        // so for types other than nullable it will return same type
        public static Type[] GetUnderlyingTypes(Type[] types)
        {
            // A null array is passed through as null rather than converted.
            if (types == null)
                return null;

            return Array.ConvertAll(types, new Converter<Type, Type>(SystemDataTypes.GetUnderlyingType)); 
        }
    }
}
