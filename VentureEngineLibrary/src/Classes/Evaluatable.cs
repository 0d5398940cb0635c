/*
 * Base for conditions and assignments: PrepareExpression turns the stored text into an
 * NCalc2-ready string by replacing each variable's name with its value, then the random tokens.
 */
using System;
using System.Collections.Generic;

namespace VentureLibrary.Classes
{
    public abstract class Evaluatable
    {
        public abstract object EvaluateExpression(Dictionary<string,Variable> variables);

        public string ExpressionString { get; set; }

        public string PrepareExpression(Dictionary<string,Variable> variables)
        {
            
            var eString = ExpressionString;
            var random = new Random();
            foreach (var variable in variables.Values)
            {    //Replace any variables in the expression before processing
                eString = eString.Replace(variable.Name, variable.Value);
            }
            // Longer tokens go first because RANDOM10 and RANDOM1 are prefixes of RANDOM100; in
            // the reverse order "RANDOM100" would become a number followed by "00".
            eString = eString.Replace("RANDOM100", $"{random.Next(100)}");
            eString = eString.Replace("RANDOM10", $"{random.Next(10)}");
            eString = eString.Replace("RANDOM1", $"{random.NextDouble()}");
            return eString;
        }
    }
}
