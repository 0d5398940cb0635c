/*
 * Runs a text adventure in the console on top of a GameEngine. Main sets up the engine from
 * command-line switches, subscribes the page, win and loss handlers, shows a title screen and then
 * loops forever reading keys. The handlers and helpers share the static fields below. The engine
 * needs Initialize before anything reads its GameDetails, and the handlers must be attached before
 * the first page is visited.
 */
using System;
using System.CommandLine.DragonFruit;
using System.Diagnostics;
using System.IO;
using VentureLibrary.Classes;

namespace CommandLineVenture
{
    public class Program
    {
        /// <summary>
        /// Shared by Main and every event handler, which read the current page and game details
        /// through it.
        /// </summary>
        private static GameEngine Engine;
        /// <summary>
        /// Turns on validation output at start-up and enables the 'r' key.
        /// </summary>
        private static bool DebugMode;
        /// <summary>
        /// Chooses white text on black when set, otherwise black text on white.
        /// </summary>
        private static bool DarkMode;
        /// <summary>
        /// Halves the width used both by the formatter and by CentreText.
        /// </summary>
        private static bool CompactMode = false;

        /// <summary>
        /// DragonFruit turns these parameters into command-line options, so the switches map
        /// straight onto the flags stored here.
        /// </summary>
        public static void Main(FileInfo fileName, bool debug = false, bool compact = false, bool darkmode = false)
        {
            DebugMode = debug;
            DarkMode = darkmode;
            CompactMode = compact;

            // Compact mode halves the column count with integer division, so an 81-column window
            // gives 40 columns.
            Engine = new GameEngine(new PlainTextFormatter { NumberOfColumns = compact ? Console.WindowWidth / 2 : Console.WindowWidth }, DebugMode);
            Engine.LostEventHandler += Engine_Lost;
            Engine.WonEventHandler += Engine_Won;
            Engine.NextPageEventHandler += Engine_NextPage;
            Engine.GameFile = fileName.FullName;
            // Every occurrence of the game-file extension in the full path is swapped for the save
            // extension. If the path lacks it, SaveFile ends up equal to GameFile.
            Engine.SaveFile = Engine.GameFile.Replace(GameEngine.GameFileExtension, GameEngine.SaveFileExtension);
            Engine.CharacterFile = "character.txt";
            Engine.Initialize();
            // Both of these read Engine.GameDetails, so they must come after Initialize.
            ValidateGameDetails();
            ShowTitleScreen();            

            Engine.GotoPageNumber(0);

            while (true) // We need to prompt for input until we exit or win etc, so we are in an inescapable loop
            {
                var gotoNextPage = false;
                // Keys that match no case, or that are rejected by a continue, fall back here to
                // read another key. Only a choice that sets gotoNextPage leaves this inner loop.
                while (gotoNextPage == false)
                    if (Engine.CurrentPage.Options.Count > 0) // Normal page with actions
                    {
                        // Passing true keeps the pressed key from being echoed, so only the "You
                        // chose" line shows it.
                        ConsoleKeyInfo key = Console.ReadKey(true);
                        char input = key.KeyChar;
                        Console.WriteLine("You chose " + input);
                        Console.WriteLine("");
                        switch (input)
                        {
                            case 'x':
                                // The process ends here, so the continue after it is never
                                // reached.
                                Environment.Exit(0);
                                continue;
                            case 'a':
                            case 'b':
                            case 'c':
                            case 'd':
                            case 'e':
                            case 'f':
                                // Subtracting chars gives an int, so 'a' looks up "LINK0" and 'c'
                                // looks up "LINK2". A missing key is ignored and another key is
                                // read.
                                if (!Engine.CurrentPage.Links.TryGetValue("LINK" + (input - 'a'), out var theLink)) //Links names start at 'a'
                                    continue;
                                Console.ForegroundColor = ConsoleColor.Cyan;
                                Console.WriteLine("\n{0}", theLink.LinkText);
                                // Only text starting with "http" is opened, and UseShellExecute
                                // hands it to the system's default handler. Other link text is
                                // only printed.
                                if (theLink.LinkText.StartsWith("http"))
                                    Process.Start(new ProcessStartInfo(theLink.LinkText) {UseShellExecute = true});
                                Console.ForegroundColor = ConsoleColor.White;
                                break;
                            case 'l':
                                ResetForegroundColour();
                                Engine.LoadGame();
                                // Loading restores the saved page number, which is then visited so
                                // that page is shown again.
                                Engine.GotoPageNumber(Engine.GameDetails.GameState.CurrentPageNumber);
                                Console.WriteLine("\nGame Loaded");
                                gotoNextPage = true;
                                break;
                            case 's':
                                ResetForegroundColour();
                                Engine.SaveGame();
                                Console.WriteLine("\nGame Saved");
                                break;
                            // Outside debug mode the key is ignored; in debug mode the current
                            // page is visited again.
                            case 'r': // Again a useful function for debugging
                                if (!DebugMode)
                                    continue;
                                Engine.GotoPageNumber(Engine.CurrentPage.Id);
                                gotoNextPage = true;
                                break;
                            case '1':
                            case '2':
                            case '3':
                            case '4':
                            case '5':
                            case '6':
                            case '7':
                            case '8':
                            case '9':
                                // Maps '1' to option 0 and '9' to option 8, so at most nine
                                // options can be chosen. An index past the end is ignored.
                                var optionIndex = int.Parse(input.ToString()) - 1;
                                if (optionIndex >= Engine.CurrentPage.Options.Count)
                                    continue;
                                Engine.GotoPageNumber(Engine.CurrentPage.Options[optionIndex]
                                    .Destination);
                                gotoNextPage = true;
                                break;
                        }
                    }
                    else // Press any key page
                    {
                        // Pages with no options move straight to their Bypass page number, and no
                        // key is read in this branch.
                        Engine.GotoPageNumber(Engine.CurrentPage.Bypass);
                        gotoNextPage = true;
                    }
            }
        }

        // Handler for next page
        private static void Engine_NextPage(object sender, EventArgs e)
        {
            // Both colours are reset first so the page starts in the mode's default colours.
            ResetBackgroundColour();
            ResetForegroundColour();
            ProcessColour(Engine.CurrentPage.PageText);
            Console.WriteLine(""); //Blank line
            if (Engine.CurrentPage.Links.Count > 0)
            {
                Console.ForegroundColor = ConsoleColor.Cyan;
                // Letters are handed out in the order of Links.Values and only to Popup and Url
                // links, so other link types use up no letter.
                var index = 'a';
                foreach (var link in Engine.CurrentPage.Links.Values)
                    switch (link.Type)
                    {
                        case Link.LinkType.Popup:
                            Console.WriteLine("{0} - Examine {1}", index++, link.DisplayText);
                            break;
                        case Link.LinkType.Url:
                            Console.WriteLine("{0} - Go to {1}", index++, link.DisplayText);
                            break;
                    }

                Console.WriteLine("");
            }

            if (Engine.CurrentPage.Options.Count > 0)
            {
                Console.ForegroundColor = ConsoleColor.Green;
                // Write options
                var index = 1;
                foreach (var option in Engine.CurrentPage.Options)
                    Console.WriteLine(string.Format("{0} - {1}", index++, option.Caption));
                Console.WriteLine("");
            }

            ResetForegroundColour(); // Reset to Default colour
            // A prompt appears only on pages with options; an empty or null Prompt falls back to
            // the default question.
            if (Engine.CurrentPage.Options.Count > 0)
            {
                if (!string.IsNullOrEmpty(Engine.CurrentPage.Prompt))
                    Console.WriteLine(Engine.CurrentPage.Prompt);
                else
                    Console.WriteLine("What do you do?");
            }
        }

        /// <summary>
        /// Waits for a key so the message stays visible, then exits with code 0.
        /// </summary>
        private static void Engine_Won(object sender, EventArgs e)
        {
            Console.WriteLine("The End");
            Console.ReadKey(true);
            Environment.Exit(0);
        }

        /// <summary>
        /// Same pattern as Engine_Won: show the message, wait for a key, exit with code 0.
        /// </summary>
        private static void Engine_Lost(object sender, EventArgs e)
        {
            Console.WriteLine("You Lost!");
            Console.ReadKey(true);
            Environment.Exit(0);
        }

        private static void ValidateGameDetails()
        {
            if (DebugMode)
            {
                // Validation messages are printed in red and only in debug mode.
                var messages = Engine.GameDetails.Validate();
                Console.ForegroundColor = ConsoleColor.Red;
                foreach (string message in messages)
                    Console.WriteLine(message);
                ResetForegroundColour();
            }
        }

        private static void ProcessColour(string pageText)
        {
            // Text between asterisks that exactly matches a colour name sets the colour for the
            // next segment, which is then printed and the colour reset. For "Hi *RED*danger* ok",
            // "Hi " prints in the default colour, "danger" prints in red and " ok" prints in the
            // default colour. The asterisks themselves never print, and an unknown name such as
            // "WHITE" prints as plain text.
            string[] parts = pageText.Split('*');
            foreach (string text in parts)
                switch (text)
                {
                    case "RED":
                        Console.ForegroundColor = ConsoleColor.Red;
                        break;
                    case "GREEN":
                        Console.ForegroundColor = ConsoleColor.Green;
                        break;
                    case "BLUE":
                        Console.ForegroundColor = ConsoleColor.Blue;
                        break;
                    case "CYAN":
                        Console.ForegroundColor = ConsoleColor.Cyan;
                        break;
                    case "YELLOW":
                        Console.ForegroundColor = ConsoleColor.Yellow;
                        break;
                    case "MAGENTA":
                        Console.ForegroundColor = ConsoleColor.Magenta;
                        break;
                    case "GRAY":
                        Console.ForegroundColor = ConsoleColor.Gray;
                        break;
                    default:
                        Console.Write(text);
                        ResetForegroundColour();
                        break;
                }
        }

        private static void ResetBackgroundColour()
        {
            Console.BackgroundColor = DarkMode ? ConsoleColor.Black : ConsoleColor.White;
        }

        private static void ResetForegroundColour()
        {
            Console.ForegroundColor = DarkMode ? ConsoleColor.White : ConsoleColor.Black;
        }

        private static void ShowTitleScreen()
        {
            ResetBackgroundColour();
            ResetForegroundColour();

            // The clear comes after the colours are set so the cleared screen takes on the mode's
            // background.
            Console.Clear();
            Console.WriteLine(CentreText(Engine.GameDetails.Name));
            Console.WriteLine(CentreText("By"));
            Console.WriteLine(CentreText(Engine.GameDetails.Author));
            Console.WriteLine(CentreText(""));
            Console.WriteLine(CentreText(Engine.GameDetails.Description));
            Console.WriteLine(CentreText(""));
            Console.WriteLine(CentreText(""));
            Console.WriteLine(CentreText("AdvGa Created By Jordan Vale"));
            Console.WriteLine(CentreText(""));
            Console.WriteLine(CentreText(""));
            Console.WriteLine(CentreText("Press any Key to  continue"));
            Console.ReadKey(true);
            Console.Clear();
        }

        private static string CentreText(string text)
        {
            // With an 80-column window, compact mode centres within 40 columns.
            var actualConsoleWidth = CompactMode ? Console.WindowWidth / 2 : Console.WindowWidth;
            // Integer division: width 80 and a 20-character text give padding 30. Text longer than
            // the width gets no padding at all, because Math.Max stops a negative count from
            // reaching the string constructor.
            var padding = Math.Max(0, (actualConsoleWidth - text.Length) / 2);
            return new string(' ', padding) + text;
        }
    }
}
