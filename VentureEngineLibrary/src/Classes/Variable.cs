/*
 * Holds a named, typed game variable whose value is kept as a string and checked against its type.
 * The parsing constructor reads a pipe-separated record of name, type keyword and initial
 * expression. It substitutes other variables' current values into that expression and evaluates it
 * unless the type is String. Line-by-line parsing is refused.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace VentureLibrary.Classes
{
    public enum VariableType {
        Number,
        Decimal,
        String,
        Flag
    }
    public class Variable : GameNode
    {
        // Mandatory properties
        public string Name { get; set; }
        public VariableType Type { get; set; }
        /// <summary>
        /// The check depends on Type, so Type must be set before Value; Type defaults to Number, so
        /// an earlier assignment is checked as an Int32. Flag text is lowercased, so "True" is
        /// stored as "true".
        /// </summary>
        public string Value
        {
            get => _value; set
            {
                if (Type == VariableType.Flag)
                {
                    if (Boolean.TryParse(value, out _))
                        _value = value.ToLower();
                    else
                        throw new Exception(value + " not a valid Boolean");
                }
                else if (Type == VariableType.Decimal)
                {
                    if (Single.TryParse(value, out _))
                        _value = value;
                    else
                        throw new Exception(value + " not a valid Float");
                }
                else if (Type == VariableType.Number)
                {
                    if (Int32.TryParse(value, out _))
                        _value = value;
                    else
                        throw new Exception(value + " not a valid Int");
                }
                else
                    _value = value;
            }
        }
        private string _value = "";

        public Variable() { }

        public Variable(string data, Dictionary<string, Variable> others)
        {
            // Expects "name|TYPE|expression"; with fewer than three fields the indexing below
            // throws.
            string[] code = data.Split('|');
            Name = code[0];
            // Type keywords match only in upper case.
            switch (code[1])
            {
                case "NUMBER": Type = VariableType.Number; break;
                case "DECIMAL": Type = VariableType.Decimal; break;
                case "FLAG": Type = VariableType.Flag; break;
                case "STRING": Type = VariableType.String; break;
                default: throw new Exception("Unknown variable type - " + code[1]);
            }

            string temp = code[2];
            // This is a plain substring replace, so a variable name contained inside another name
            // or word is replaced there too.
            foreach (string name in others.Keys)
                temp = temp.Replace(name, others[name].Value);

            // If we have a string, there's no point evaulating it
            if (Type != VariableType.String)
                temp = (string)((new Expression("TEMP|" + temp)).EvaluateExpression(others));
            // Assigning through the property checks the evaluated result against Type, which
            // throws on a mismatch.
            this.Value = temp;
            Trace.WriteLine("Variable.Constructor."+this.Name);
        }

        public override void ParseLine(List<string> lines, ref int lineNo)
        {
            throw new NotSupportedException("Variables are not parsed line by line");
        }

    }
}
