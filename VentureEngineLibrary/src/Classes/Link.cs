/*
 * A page link parsed from "id|display text|link text" together with the EXPRESSION lines that
 * follow it. Links whose text starts with http, ignoring case, are typed Url, and all others
 * Popup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace VentureLibrary.Classes
{
    public class Link : GameNode
    {
        public enum LinkType { Popup, Url }

        public string Id { get; set; }
        public string DisplayText { get; set; }
        public string LinkText { get; set; }
        public LinkType Type { get; set; }

        public List<Expression> Expressions { get; set; } = new List<Expression>();

        public Link(string data)
        {
            var parts = data.Split(new[] { '|' });
            Id = parts[0];
            DisplayText = parts[1];
            LinkText = parts[2];
            Type = (LinkText.ToLower().StartsWith("http"))?  LinkType.Url : LinkType.Popup;
            Trace.WriteLine("Link.Constructor." + Id);
        }

        public override void ParseLine(List<string> lines, ref int nextLine)
        {
            Trace.WriteLine("Link.ParseLine");
            Trace.Indent();
            while (true)
            {
                // The loop stops at the end or at the first line whose tag is not EXPRESSION,
                // leaving nextLine there for Page.ParseLine.
                if (nextLine == lines.Count)
                {
                    break;
                }

                var parts = lines[nextLine].TrimStart()
                        .Split(new[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                // This check runs before the tag is looked at, so any following line without a
                // "::" part throws, even one that would end the block.
                if (parts.Length == 1) throw new Exception("Problem with line - " + parts[0]);

                if (ExpectedNodes.Contains(parts[0]))
                {
                    if (parts[0] == "EXPRESSION")
                    {
                        // Each EXPRESSION line is a "target|expression" assignment that GameEngine
                        // runs when the link is visited.
                        var expression = new Expression(parts[1]);
                        nextLine += 1;
                        Expressions.Add(expression);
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
            "EXPRESSION"
        };
    }
}
