/*
 * Assignment parsed from "target|expression": Target names the variable to update, and
 * EvaluateExpression returns the NCalc2 result as a string, which GameEngine stores in that
 * variable's Value.
 */
using System;
using System.Collections.Generic;
using VentureLibrary;

namespace VentureLibrary.Classes
{
    public class Expression : Evaluatable
    {
        public string Target { get; set; }

        public Expression(string data)
        {
            // Fields after the second are ignored; text without a '|' throws on parts[1].
            var parts = data.Split(new[] {'|'});
            Target = parts[0];
            ExpressionString = parts[1];
            System.Diagnostics.Trace.WriteLine("Expression.Constructor." + ExpressionString);
        }

        

        public override object EvaluateExpression(Dictionary<string,Variable> variables)
        {
            NCalc2.Expression e = new NCalc2.Expression(PrepareExpression(variables));
            return e.Evaluate().ToString();
        }
    }
}
