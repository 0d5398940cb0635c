/*
 * A player choice parsed from "caption|destination page" followed by CONDITION lines. GameEngine
 * offers it only when all its conditions hold, and Validate checks that the destination is a page
 * Id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VentureLibrary.Classes;

namespace VentureLibrary
{
    public class Option : GameNode
    {
        public string Caption { get; set; }
        public int Destination { get; set; }

        public List<Condition> Conditions { get; set; } = new List<Condition>();

        public Option(string data)
        {
            var parts = data.Split(new[] {'|'});
            Caption = parts[0];
            // short.Parse limits destinations to -32768..32767, the same range as page Ids, which
            // Page also parses as short; non-numeric text throws FormatException.
            Destination = short.Parse(parts[1]);
            Trace.WriteLine("Option.Constructor." + Caption);
        }

        public override void ParseLine(List<string> lines, ref int nextLine)
        {
            Trace.WriteLine("Option.ParseLine");
            Trace.Indent();
            while (true)
                if (nextLine == lines.Count)
                {
                    break;
                }
                else
                {
                    var parts = lines[nextLine].Trim()
                        .Split(new[] {"::"}, StringSplitOptions.RemoveEmptyEntries);
                    // Parsing stops at the first line whose tag is not CONDITION, leaving nextLine
                    // on it for Page.ParseLine to read next.
                    if (ExpectedNodes.Contains(parts[0]))
                    {
                        if (parts[0] == "CONDITION")
                        {
                            Condition condition = new Condition(parts[1]);
                            Conditions.Add(condition);
                            nextLine += 1;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

            Trace.Unindent();
        }
        private static readonly List<string> ExpectedNodes = new List<string>
        {
            "CONDITION"
        };


    }
}
