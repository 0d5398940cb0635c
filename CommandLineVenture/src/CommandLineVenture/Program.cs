/*
 * Runs a text adventure in the console on top of a GameEngine from VentureLibrary. Main configures
 * the engine from command-line values, shows a title screen, starts at page 0, and then loops
 * reading single key presses that become link visits, save, load or page changes. The engine calls
 * back into the handlers here to draw pages, show messages, open URLs and end the game. Colours
 * are not tracked per call: every helper reads the shared DarkMode flag to pick a palette and
 * writes straight to Console.ForegroundColor and BackgroundColor.
 */
using System;
using System.Diagnostics;
using System.IO;
using VentureLibrary;
using VentureLibrary.Classes;
using Xamarin.Essentials;

namespace CommandLineVenture
{
    public class Program
    {
        /// <summary>
        /// Shared by Main and every event handler; it is assigned once in Main before any handler
        /// is subscribed.
        /// </summary>
        private static GameEngine Engine;
        /// <summary>
        /// When true, game validation output is printed at start-up and the 'r' refresh key is
        /// enabled.
        /// </summary>
        private static bool DebugMode;
        /// <summary>
        /// Chooses the palette: bright colours on a black background when true, dark variants on a
        /// white background when false.
        /// </summary>
        private static bool DarkMode;
        /// <summary>
        /// Halves the usable width, both for the formatter's column count and for title centring.
        /// </summary>
        private static bool CompactMode;

        public static void Main(FileInfo fileName,
            bool debug = false,
            bool compact = false,
            bool darkmode = false,
            string logfile = "")
        {
            // A blank or whitespace-only logfile leaves the default trace listeners untouched;
            // otherwise the listener at index 0 is replaced by a DefaultTraceListener that also
            // writes to the given file.
            if (!string.IsNullOrWhiteSpace(logfile))
            {
                Trace.Listeners.RemoveAt(0);
                DefaultTraceListener trace = new DefaultTraceListener();
                Trace.Listeners.Add(trace);
                trace.LogFileName = logfile;
            }

            Trace.WriteLine("Started the console application");

            DebugMode = debug;
            DarkMode = darkmode;
            CompactMode = compact;

            // In compact mode a 120-column window gives the formatter 60 columns; otherwise it
            // gets the full 120.
            Engine = new GameEngine(
                new PlainTextFormatter
                {
                    NumberOfColumns = compact ? Console.WindowWidth / 2 : Console.WindowWidth
                }
                , DebugMode);

            Engine.LostEventHandler += Engine_Lost;
            Engine.WonEventHandler += Engine_Won;
            Engine.NextPageEventHandler += Engine_NextPage;
            Engine.LaunchUrlEventHandler += Engine_LaunchUrlEventHandler;
            Engine.ShowMessageEventHandler += Engine_ShowMessageEventHandler;
            Engine.GameFile = fileName.FullName;
            // The save file sits beside the game file: every occurrence of the game extension in
            // the full path is swapped for the save extension.
            Engine.SaveFile = Engine.GameFile.Replace(GameEngine.GameFileExtension,GameEngine.SaveFileExtension);
            Engine.CharacterFile = "character.txt";
            Engine.FileWatcher = new FileSystemWatcher();

            // File paths, the watcher and all event handlers are assigned before Initialize runs.
            Engine.Initialize();

            // The palette is applied before Clear so the cleared screen takes the chosen
            // background.
            ResetBackgroundColour();
            ResetForegroundColour();
            Console.Clear();

            ValidateGameDetails();

            ShowTitleScreen();

            Engine.GotoPageNumber(0);

            // Each pass of the outer loop resets bypassFlag, so the inner loop runs until one key
            // or automatic bypass moves to another page, then the cycle starts over on the new
            // page.
            while (true)
            {
                bool bypassFlag = false;

                while (!bypassFlag)
                {
                    // Only pages with options wait for a key; a page with no options follows its
                    // Bypass page at once.
                    if (Engine.CurrentPage.Options.Count > 0)
                    {

                        // ------------------------------------------------------
                        // display a prompt and get a choice from the user
                        // ------------------------------------------------------

                        ConsoleKeyInfo key = Console.ReadKey(true);

                        char keypressed = key.KeyChar;

                        Console.WriteLine("You chose {0}", keypressed.ToString());
                        Console.WriteLine("");

                        switch (keypressed)
                        {
                            case 'x':
                                Environment.Exit(0);
                                // Environment.Exit ends the process, so the continue after it is
                                // never reached.
                                continue;

                            case 'a':
                            case 'b':
                            case 'c':
                            case 'd':
                            case 'e':
                            case 'f':
                                // clicked a link
                                SetForegroundColour("CYAN");
                                // The key is turned into a zero-based link key by offsetting from
                                // 'a', so 'a' gives "LINK0" and 'c' gives "LINK2", matching the
                                // letters assigned in Engine_NextPage.
                                Engine.LinkVisited("LINK" + (keypressed - 'a'));
                                ResetForegroundColour();

                                continue;

                            case 'l':
                                // load the game- so options are ignored but we get a notification
                                ResetForegroundColour();
                                Engine.LoadGame();
                                // After loading, the saved page number is revisited so the
                                // restored page is drawn, and bypassFlag ends the inner loop.
                                Engine.GotoPageNumber(Engine.GameDetails.GameState.CurrentPageNumber);
                                Console.WriteLine("\nGame Loaded");
                                bypassFlag = true;
                                continue;

                            case 's':
                                //  save the game - so options are ignored but we get  a notification
                                ResetForegroundColour();
                                // Saving leaves bypassFlag false, so the same page keeps waiting
                                // for a key.
                                Engine.SaveGame();
                                Console.WriteLine("\nGame Saved");
                                continue;

                            case 'r':
                                // Outside debug mode 'r' is ignored like any unmapped key.
                                if (!DebugMode)
                                {
                                    continue;
                                }
                                Engine.GotoPageNumber(Engine.CurrentPage.Id);
                                bypassFlag = true;
                                continue;

                            case '1':
                            case '2':
                            case '3':
                            case '4':
                            case '5':
                            case '6':
                            case '7':
                            case '8':
                            case '9':
                                // user chose one of the options, go to the specified page
                                int choice = int.Parse(keypressed.ToString()) - 1;
                                if (choice >= Engine.CurrentPage.Options.Count)
                                {
                                    continue;
                                }

                                Engine.GotoPageNumber(
                                    Engine.CurrentPage.Options[choice].Destination);

                                bypassFlag = true; // bypass the prompt so we go to the next page
                                continue;

                            case '?':
                                // show help
                                Console.WriteLine("s - save a game" + Environment.NewLine +
                                                  "l - load a game" + Environment.NewLine +
                                                  "x - exit a game" + Environment.NewLine +
                                                  "r - refresh screen (in debug mode)");
                                continue;


                            default:
                                continue;
                        }
                    }
                    else
                    {
                        // a bypass is definied
                        Engine.GotoPageNumber(Engine.CurrentPage.Bypass);
                        bypassFlag = true; // bypass the prompt so we go to the next page
                    }
                }
            }
        }

        /// <summary>
        /// The message is written through ProcessColour, so it can contain the same asterisk colour
        /// markup as page text; colours are reset first so earlier output colour does not carry
        /// over.
        /// </summary>
        private static void Engine_ShowMessageEventHandler(object sender, ShowMessageEventArgs e)
        {
            ResetBackgroundColour();
            ResetForegroundColour();
            ProcessColour(e.Message);
            Console.WriteLine("");
        }

        private static void Engine_LaunchUrlEventHandler(object sender, LaunchUriEventArgs e)
        {
            // Only URIs whose absolute form starts with "http" are opened; any other scheme is
            // silently skipped.
            if (e.Uri.AbsoluteUri.StartsWith("http"))
            {
                Launcher.OpenAsync(e.Uri);
            }
        }

        /// <summary>
        /// Draws the engine's current page: the text with colour markup, then lettered links in
        /// cyan, then numbered options in green under the page prompt or a default question.
        /// </summary>
        private static void Engine_NextPage(object sender, EventArgs e)
        {
            ResetBackgroundColour();
            ResetForegroundColour();
            // print the text for each screen
            ProcessColour(Engine.CurrentPage.PageText);
            Console.WriteLine("");

            // Print out all links specified
            if (Engine.CurrentPage.Links.Count > 0)
            {
                // Letters advance only for Popup and Url links, so links of any other type get no
                // letter.
                char currentLetterReference = 'a'; // this is a unicode value, not a character so we can add to it

                // set the colour for all options to display
                SetForegroundColour("CYAN");

                foreach (Link link in Engine.CurrentPage.Links.Values)
                {
                    switch (link.Type)
                    {
                        case Link.LinkType.Popup:
                            Console.WriteLine("{0} - Examine {1}", currentLetterReference++, link.DisplayText);
                            break;
                        case Link.LinkType.Url:
                            Console.WriteLine("{0} - Go to {1}", currentLetterReference++, link.DisplayText);
                            break;
                    }
                }

                Console.WriteLine("");
            }

            // print out all options available
            if (Engine.CurrentPage.Options.Count > 0)
            {
                if (!string.IsNullOrEmpty(Engine.CurrentPage.Prompt))
                {
                    Console.WriteLine(Engine.CurrentPage.Prompt);
                }
                else
                {
                    Console.WriteLine("");
                    Console.WriteLine("What do you do?");
                }

                SetForegroundColour("GREEN");

                // Numbering starts at 1 to match the digit keys handled in Main.
                int i = 1;

                foreach (Option option in Engine.CurrentPage.Options)
                {
                    Console.WriteLine(string.Format("{0} - {1}", i++, option.Caption));
                }
            }

            ResetForegroundColour();
        }

        /// <summary>
        /// Waits for any key and then ends the process with exit code 0.
        /// </summary>
        private static void Engine_Won(object sender, EventArgs e)
        {
            Console.WriteLine("The End");
            Console.ReadKey(true);
            Environment.Exit(0);
        }

        /// <summary>
        /// Same shutdown as Engine_Won, with a different closing line.
        /// </summary>
        private static void Engine_Lost(object sender, EventArgs e)
        {
            Console.WriteLine("You Lost!");
            Console.ReadKey(true);
            Environment.Exit(0);
        }

        /// <summary>
        /// Only in debug mode: prints each string returned by the game's Validate call in cyan and
        /// waits for a key before the title screen appears.
        /// </summary>
        private static void ValidateGameDetails()
        {
            if (DebugMode)
            {
                ResetBackgroundColour();
                ResetForegroundColour();
                Console.WriteLine("Validating Game File");
                Console.WriteLine("");

                var results = Engine.GameDetails.Validate();
                SetForegroundColour("CYAN");

                foreach (string result in results)
                {
                    Console.WriteLine(result);
                }

                ResetForegroundColour();
                Console.WriteLine("Press Any Key");
                Console.ReadKey(true);
            }
        }


        /// <summary>
        /// Text is split on '*', and any piece that exactly matches a colour name sets the colour
        /// for the next piece, while other pieces are printed and then reset to the default colour.
        /// For "Hi *RED*there*" the pieces are "Hi ", "RED", "there" and ""; "Hi " prints in the
        /// default colour, "there" prints in red, and the trailing empty piece only resets the
        /// colour. A colour therefore lasts for a single piece, and no newline is written.
        /// </summary>
        private static void ProcessColour(string pageText)
        {
            string[] textLine = pageText.Split('*');

            foreach (string text in textLine)
            {
                switch (text)
                {
                    case "WHITE":
                        Console.ForegroundColor = ConsoleColor.White;
                        continue;

                    case "BLACK":
                        Console.ForegroundColor = ConsoleColor.Black;
                        continue;

                    case "RED":
                        Console.ForegroundColor = DarkMode ? ConsoleColor.Red : ConsoleColor.DarkRed;
                        continue;

                    case "GREEN":
                        Console.ForegroundColor = DarkMode ? ConsoleColor.Green : ConsoleColor.DarkGreen;
                        continue;

                    case "BLUE":
                        Console.ForegroundColor = DarkMode ? ConsoleColor.Blue : ConsoleColor.DarkBlue;
                        continue;

                    case "CYAN":
                        Console.ForegroundColor = DarkMode ? ConsoleColor.Cyan : ConsoleColor.DarkCyan;
                        continue;

                    case "YELLOW":
                        Console.ForegroundColor = DarkMode ? ConsoleColor.Yellow : ConsoleColor.DarkYellow;
                        continue;

                    case "MAGENTA":
                        Console.ForegroundColor = DarkMode ? ConsoleColor.Magenta : ConsoleColor.DarkMagenta;
                        continue;

                    case "GRAY":
                        Console.ForegroundColor = DarkMode ? ConsoleColor.Gray : ConsoleColor.DarkGray;
                        continue;

                    default:
                        Console.Write(text);
                        ResetForegroundColour();
                        break;
                }
            }
        }

        /// <summary>
        /// Accepts only the seven colour names listed below; any other name, including WHITE and
        /// BLACK, which ProcessColour does accept, throws an exception.
        /// </summary>
        private static void SetForegroundColour(string colour)
        {
            switch (colour)
            {
                case "RED":
                    Console.ForegroundColor = DarkMode ? ConsoleColor.Red : ConsoleColor.DarkRed;
                    break;

                case "GREEN":
                    Console.ForegroundColor = DarkMode ? ConsoleColor.Green : ConsoleColor.DarkGreen;
                    break;

                case "BLUE":
                    Console.ForegroundColor = DarkMode ? ConsoleColor.Blue : ConsoleColor.DarkBlue;
                    break;

                case "CYAN":
                    Console.ForegroundColor = DarkMode ? ConsoleColor.Cyan : ConsoleColor.DarkCyan;
                    break;

                case "YELLOW":
                    Console.ForegroundColor = DarkMode ? ConsoleColor.Yellow : ConsoleColor.DarkYellow;
                    break;

                case "MAGENTA":
                    Console.ForegroundColor = DarkMode ? ConsoleColor.Magenta : ConsoleColor.DarkMagenta;
                    break;

                case "GRAY":
                    Console.ForegroundColor = DarkMode ? ConsoleColor.Gray : ConsoleColor.DarkGray;
                    break;

                default:
                    throw new Exception("Unknown color " + colour);
            }
        }

        /// <summary>
        /// Dark mode uses a black background, light mode a white one; ResetForegroundColour uses
        /// the opposite colour so text stays readable.
        /// </summary>
        private static void ResetBackgroundColour()
        {
            Console.BackgroundColor = DarkMode ? ConsoleColor.Black : ConsoleColor.White;
        }

        private static void ResetForegroundColour()
        {
            Console.ForegroundColor = DarkMode ? ConsoleColor.White : ConsoleColor.Black;
        }

        /// <summary>
        /// Shows the game's name, author and description centred, then waits for a key and clears
        /// the screen so the first page starts on a blank console.
        /// </summary>
        private static void ShowTitleScreen()
        {
            Console.Clear();
            Console.WriteLine(CentreText(Engine.GameDetails.Name));
            Console.WriteLine(CentreText("By"));
            Console.WriteLine(CentreText(Engine.GameDetails.Author));
            Console.WriteLine(CentreText(""));
            Console.WriteLine(CentreText(Engine.GameDetails.Description));
            Console.WriteLine(CentreText(""));
            Console.WriteLine(CentreText(""));
            Console.WriteLine(CentreText("AdvGa Created By Alex Sample"));
            Console.WriteLine(CentreText(""));
            Console.WriteLine(CentreText(""));
            Console.WriteLine(CentreText("Press any Key to  continue")); // wait for a key press
            Console.ReadKey(true);
            Console.Clear();
        }

        /// <summary>
        /// With an 80-column window and 20 characters of text, (80 - 20) / 2 gives 30 leading
        /// spaces. In compact mode a 50-character line in a 40-column half width gives -5, which
        /// Math.Max clamps to 0, so the text is not padded.
        /// </summary>
        private static string CentreText(string text)
        {
            int someSortOfNumberOfSpacesToPUtAtTheStart = ((CompactMode
                ? Console.WindowWidth / 2 // we are in columns mode, only half the screen
                : Console.WindowWidth) - text.Length) / 2;

            return new string(' ', Math.Max(0, someSortOfNumberOfSpacesToPUtAtTheStart)) + text;
        }
    }
}
