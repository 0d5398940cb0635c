/*
 * A piece of page text followed by CONDITION lines. GameEngine shows it only when every condition
 * holds, and the text keeps its *TOKEN* markers for the formatter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VentureLibrary.Classes;

namespace VentureLibrary {
    public class TextBlock : GameNode {
        public string PageText { get; set; }
        
        public List<Condition> Conditions { get; set; } = new List<Condition>();

        public TextBlock(string data) {
            PageText = data;
            // Only the first ten characters, or the whole text if it is shorter, go to the trace.
            Trace.WriteLine("TextBlock.Constructor." + 
                            data.Substring(0, PageText.Length < 10 ? PageText.Length : 10));
        }

        public override void ParseLine(List<string> lines, ref int nextLine) {
            Trace.WriteLine("TextBlock.ParseLine");

            while (true)
                if (nextLine == lines.Count) {
                    break;
                } else {
                    var parts = lines[nextLine].Trim()
                        .Split(new[] {"::"}, StringSplitOptions.RemoveEmptyEntries);
                    // Parsing stops at the first line whose tag is not CONDITION; a CONDITION line
                    // without "::" content throws on parts[1].
                    if (ExpectedNodes.Contains(parts[0])) {
                        if (parts[0] == "CONDITION") {
                            var condition = new Condition(parts[1]);
                            nextLine += 1;
                            Conditions.Add(condition);
                        }
                    } else {
                        break;
                    }
                }
        }

        private static readonly List<string> ExpectedNodes = new List<string> {
            "CONDITION"
        };
    }
}
