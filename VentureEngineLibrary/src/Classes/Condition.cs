/*
 * Boolean test over game variables: PrepareExpression substitutes variable values and random
 * tokens into the stored text, NCalc2 evaluates it, and the result is cast to bool.
 */
using System.Collections.Generic;

namespace VentureLibrary.Classes
{
    public class Condition : Evaluatable
    {
        public Condition(string data)
        {
            ExpressionString = data;
            System.Diagnostics.Trace.WriteLine("Condition.Constructor." + ExpressionString);
        }

        public override object EvaluateExpression(Dictionary<string,Variable> variables)
        {
            NCalc2.Expression e = new NCalc2.Expression(PrepareExpression(variables));
            return (bool)e.Evaluate();
        }
    }
}
