/*
 * A page parsed from its PAGE line and the child lines after it: text blocks, options and links,
 * each reading its own CONDITION or EXPRESSION lines, plus PRE and POST assignments. GameEngine
 * keeps these as parsed and builds a filtered copy each time the page is shown. It runs
 * PreExpressions before the text is produced and PostExpressions after.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VentureLibrary.Classes;

namespace VentureLibrary
{
    public class Page : GameNode                  //Page is the stuff that is seen on each page
    {
        public int Id { get; set; }
        public int Bypass { get; set; }           //If there is only one option then no prompt is displayed and the this page is bypassed 
        public bool Lost { get; set; }            //Simple way to determine a Game Over
        public bool Won { get; set; }             //Simple way to determine a You Win
        public string Prompt { get; set; }        //Displayed just above the options for choices 

        public List<TextBlock> TextBlocks { get; set; } = new List<TextBlock>();
        public string PageText { get; set; } = "";                    // generated page text
        public List<Option> Options { get; set; } = new List<Option>();
        public Dictionary<string, Link> Links { get; set; } = new Dictionary<string, Link>();
        public List<Expression> PreExpressions { get; set; } = new List<Expression>();
        public List<Expression> PostExpressions { get; set; } = new List<Expression>();

        public Page()
        {
        }

        /// <summary>
        /// Data is "id|status|bypass|prompt": "5|LOST||You died" gives Id 5, Lost true, Bypass -1
        /// because the field is empty, and prompt "You died". A status other than WON or LOST sets
        /// neither flag.
        /// </summary>
        public Page(string data)
        {
            var parts = data.Split(new[] {'|'});
            // Id must be a 16-bit number; a non-numeric value throws.
            Id = short.Parse(parts[0]);
            if (parts[1].Equals("WON"))
            {
                Won = true;
            }
            else if (parts[1].Equals("LOST"))
            {
                Lost = true;
            }
                
            Bypass = parts[2].Length>0 ? int.Parse(parts[2]) : -1;
            Prompt = parts[3];
            Trace.WriteLine($"Page.Constructor.{Id}");
        }

        public override void ParseLine(List<string> lines, ref int nextLine)
        {
            Trace.WriteLine("Page.ParseLine");

            // The loop consumes child lines until the end or the first unknown tag, normally the
            // next PAGE or VARIABLE line, and leaves nextLine there for GameDetails.ParseLine.
            while (true)
                if (nextLine == lines.Count)
                {
                    break;
                }
                else
                {
                    var parts = lines[nextLine].TrimStart()
                        .Split(new[] {"::"}, StringSplitOptions.RemoveEmptyEntries);
                    // A line that has only a tag and no "::" content throws, whatever the tag.
                    if( parts.Length==1 ) throw new Exception("Problem with line - " + parts[0]);

                    if (ExpectedNodes.Contains(parts[0]))
                        switch (parts[0])
                        {
                            case "TEXT":
                                var textBlock = new TextBlock(parts[1]);
                                nextLine += 1;
                                // Each child parser starts on the line after its own and advances
                                // nextLine past its CONDITION or EXPRESSION lines, so the loop
                                // picks up at the next sibling.
                                textBlock.ParseLine(lines, ref nextLine);
                                TextBlocks.Add(textBlock);
                                break;
                            case "OPTION":
                                var option = new Option(parts[1]);
                                nextLine += 1;
                                option.ParseLine(lines, ref nextLine);
                                Options.Add(option);
                                break;
                            case "LINK":
                                var link = new Link(parts[1]);
                                // Links are keyed "LINK"+Id, the same form GameEngine and the
                                // formatters use; a repeated Id throws.
                                Links.Add("LINK"+link.Id, link);
                                nextLine += 1;
                                link.ParseLine(lines, ref nextLine);
                                break;
                            case "PRE":
                                var preExpression = new Expression(parts[1]);
                                PreExpressions.Add(preExpression);
                                nextLine += 1;
                                break;
                            case "POST":
                                var postExpression = new Expression(parts[1]);
                                PostExpressions.Add(postExpression);
                                nextLine += 1;
                                break;
                        }
                    else
                        break;
                }
        }

        private static readonly List<string> ExpectedNodes = new List<string>
        {
            "TEXT",
            "OPTION",
            "PRE",
            "POST",
            "LINK"
        };
    }
}
