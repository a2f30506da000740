using System;
using System.Globalization;
using Oblafen.Platform.Core.Expressions.Engine;

namespace ExpressionEngineExample
{
    /// <summary>
    /// Parses a formula with the variables given on the command line and prints the parse errors,
    /// or the value, the unparsed text and the saved XML.
    /// Usage: ExpressionEngineExample "formula" [name=value ...]
    /// A value is read as a decimal, then as true/false, else kept as text.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: ExpressionEngineExample \"{Level} * 2 + {Offset}\" Level=10.5 Offset=1");
                return 2;
            }

            ExpressionEvaluationContext context = new ExpressionEvaluationContext();
            for (int i = 1; i < args.Length; i++)
            {
                int equals = args[i].IndexOf('=');
                if (equals <= 0)
                {
                    Console.Error.WriteLine("Not a name=value pair: " + args[i]);
                    return 2;
                }
                string name = args[i].Substring(0, equals);
                string text = args[i].Substring(equals + 1);
                decimal number;
                bool flag;
                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                {
                    context.AddVariableContext(name, typeof(decimal), number);
                }
                else if (bool.TryParse(text, out flag))
                {
                    context.AddVariableContext(name, typeof(bool), flag);
                }
                else
                {
                    context.AddVariableContext(name, typeof(string), text);
                }
            }

            ExpressionEngine engine = new ExpressionEngine(context);
            ParseResult result = engine.Parse(args[0]);
            if (!result.IsValid)
            {
                foreach (ParseError error in result.ErrorContent)
                {
                    Console.WriteLine("Error at " + error.InvalidCharacterPosition + ": " + error.Message);
                }
                return 1;
            }

            object value = engine.Evaluate(result.Expression);
            Console.WriteLine("Value: " + Convert.ToString(value, CultureInfo.InvariantCulture));
            Console.WriteLine("Unparsed: " + engine.Unparse(result.Expression));
            Console.WriteLine("XML: " + engine.SaveToXml(result.Expression));
            return 0;
        }
    }
}
