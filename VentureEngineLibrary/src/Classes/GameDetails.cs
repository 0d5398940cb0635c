/*
 * Loads a game definition into pages and variables. ReadAllData collects the meaningful lines of
 * the game and character files, placing the character lines right after the header. StartLoading
 * then reads the header, and ParseLine walks the rest, handing each PAGE to Page.ParseLine, which
 * consumes its own child lines and advances the shared line index. Variables land in GameState,
 * the part that is saved and loaded, while OriginalPages stays as parsed. Validate reports
 * references that do not resolve.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using VentureLibrary;

namespace VentureLibrary.Classes
{
    /// <summary>
    /// Mutable play state: the current page number and the variables by name. GameEngine serializes
    /// this object alone to JSON when saving.
    /// </summary>
    public class GameState
    {
        public int CurrentPageNumber { get; set; }
        public Dictionary<string, Variable> Variables { get; set; } = new Dictionary<string, Variable>();

        public GameState()
        {
        }
    }

    public class GameDetails : GameNode
    {
        /// <summary>
        /// Static string containing the expected nodes/controls for the game details
        /// </summary>
        private static readonly List<string> ExpectedNodes = new List<string>
        {
            "PAGE",
            "VARIABLE"
        };
        public string Name { get; set; }
        public string Description { get; set; }
        public string Author { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Trimmed, non-blank, non-comment lines to parse, header first.
        /// </summary>
        private List<string> GameNodes { get; set; } = new List<string>();
        /// <summary>
        /// Pages keyed by Id as parsed; GameEngine builds each displayed page from these.
        /// </summary>
        public Dictionary<int, Page> OriginalPages { get; set; } = new Dictionary<int, Page>();
        public GameState GameState { get; set; } = new GameState();

        public GameDetails()
        {
            Trace.WriteLine("GameDetails.Constructor");
            this.GameState.Variables = new Dictionary<string,Variable>();
        }

        public void StartLoading()
        {
            Trace.WriteLine("GameDetails.StartLoading");

            var nextLine = 0;                       //This is used to ensure each line is handled
            // The header's text after its first "::" holds name|description|author|version, so a
            // header with fewer than four '|' fields throws.
            var parts = GameNodes[nextLine].Split(new[] {"::"}, StringSplitOptions.RemoveEmptyEntries)[1]
                .Split(new[] {'|'});
            Name = parts[0];
            Description = parts[1];
            Author = parts[2];
            Version = parts[3];
            nextLine += 1;
            ParseLine(GameNodes, ref nextLine);
        }

        /// <summary>
        /// Iterates through the lines of the game definition file, checks to make sure that it is an expected node,
        /// create the appropriate object, and add it to the relevant list in GameFile object
        /// </summary>
        /// <param name="lines">Lines from the game definition file</param>
        public override void ParseLine(List<string> lines, ref int nextLine)
        {
            Trace.Indent();
            // The loop ends at the last line or at the first line whose tag is neither PAGE nor
            // VARIABLE; any lines after that are silently left unparsed.
            while (true)
                if (nextLine == GameNodes.Count)
                {
                    break; //We have reached the end, so exit the loop
                }
                else
                {
                    var parts = lines[nextLine].Trim()
                            .Split(new[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                    if (ExpectedNodes.Contains(parts[0]))
                    {
                        switch (parts[0])
                            {
                                    case "PAGE":
                                        var page = new Page(parts[1]);
                                        // Page.ParseLine starts at the line after the PAGE line
                                        // and leaves nextLine on the first line it does not own,
                                        // so this loop resumes there.
                                        nextLine += 1;            //Add the next line to process
                                        page.ParseLine(lines, ref nextLine);   //Pass this line to the page
                                        // Dictionary.Add throws if two pages share an Id.
                                        OriginalPages.Add(page.Id, page);
                                        break;
                                    case "VARIABLE":
                                        // The variable is built with the dictionary filled so far,
                                        // so it holds only variables declared on earlier lines.
                                        var variable = new Variable(parts[1], this.GameState.Variables);
                                        this.GameState.Variables.Add(variable.Name, variable);
                                        nextLine += 1;            //Add the next line to process
                                        break;

                        }
                    }
                    else
                    {
                        break;
                    }
                }
            Trace.Unindent();
        }

        /// <summary>
        /// Reads all the data from the input parameters
        /// </summary>
        internal void ReadAllData(StreamReader gameStream, StreamReader characterStream)
        {
            List<string> charVariables = new List<string>();
            Trace.WriteLine("GameDetails.ReadAllData");
            // Lines are left-trimmed, then blank lines and lines starting with '#' are dropped.
            do
            {
                var line = gameStream.ReadLine().TrimStart();
                if (line.Length > 0)
                {
                    if (!line.StartsWith("#"))
                    {
                        GameNodes.Add(line);
                        Trace.WriteLine(line);
                    }
                }
            } while (!gameStream.EndOfStream);
            do
            {
                var line = characterStream.ReadLine().TrimStart();
                if (line.Length > 0)
                {
                    if (!line.StartsWith("#"))
                    {
                        charVariables.Add(line);
                    }
                }
            } while (!characterStream.EndOfStream);
            if (charVariables.Count > 0)
            {
                // Character lines go in at index 1, right after the header, so they parse before
                // the game's own nodes; for example, header, VARIABLE::a, PAGE::... plus a
                // character file with VARIABLE::hp becomes header, VARIABLE::hp, VARIABLE::a,
                // PAGE::....
                GameNodes.InsertRange(1, charVariables);
            }
            StartLoading();
        }

        /// <summary>
        /// Checks that every option destination is a loaded page Id and that every PRE, POST and
        /// link expression target is a declared variable. It returns one message per failure, or an
        /// empty list when all resolve; condition text is not checked.
        /// </summary>
        public List<string> Validate()
        {
            List<string> errors = new List<string>();
            foreach (Page page in OriginalPages.Values)
            {
                foreach (var option in page.Options)
                {
                    if( !OriginalPages.Keys.Contains(option.Destination))
                    {
                        errors.Add($"Page:{page.Id} Option:{option.Caption} Invalid destination {option.Destination}");
                    }
                }
            }
            foreach (Page page in OriginalPages.Values)
            {
                foreach (var preExpression in page.PreExpressions)
                {
                    if (!this.GameState.Variables.Keys.Contains(preExpression.Target))
                    {
                        errors.Add($"Page:{page.Id} Pre:{preExpression.ExpressionString} Invalid target {preExpression.Target}");
                    }
                }
                foreach (var postExpression in page.PostExpressions)
                {
                    if (!this.GameState.Variables.Keys.Contains(postExpression.Target))
                    {
                        errors.Add($"Page:{page.Id} Post:{postExpression.ExpressionString} Invalid target {postExpression.Target}");
                    }
                }
                foreach (var link in page.Links.Values)
                {
                    foreach (var linkExpression in link.Expressions)
                    {
                        if (!this.GameState.Variables.Keys.Contains(linkExpression.Target))
                        {
                            errors.Add($"Page:{page.Id} Link:{link.DisplayText} Pre:{linkExpression.ExpressionString} Invalid target {linkExpression.Target}");
                        }
                    }
                }

            }

            return errors;
        }
    }
}
