/*
 * Runs a loaded game. Initialize reads the game and character files into GameDetails.
 * GotoPageNumber then moves play to a page: it runs the page's PRE expressions, builds CurrentPage
 * from the options, links and text blocks whose conditions hold, formats the text, runs POST
 * expressions and raises events. LinkVisited handles a clicked link, and SaveGame and LoadGame
 * move only GameState to and from a JSON file. Each page change reloads the definition if the game
 * file's write time has moved, keeping the current variables.
 */
using static System.Diagnostics.Trace;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using VentureLibrary;

namespace VentureLibrary.Classes
{
    public class GameEngine
    {
        public static string SaveFileExtension = "sav";
        public static string GameFileExtension = "txt";
        public static string TranscriptFileExtension = "txt";
        private readonly ITextFormatter TextFormatter;   //Type of formatter to use

        /// <summary>
        /// When set, the page text ends with a list of every variable and its value.
        /// </summary>
        private readonly bool IsDebugMode;


        /// <summary>
        /// Game file with full path
        /// </summary>
        public string GameFile { get; set; }                 //The name and location of the game definition file

        public string CharacterFile { get; set; }

        public event EventHandler LostEventHandler;

        public event EventHandler WonEventHandler;          //Same but for when winning

        public event EventHandler NextPageEventHandler;

        public event EventHandler<LaunchUriEventArgs> LaunchUrlEventHandler;

        public event EventHandler<ShowMessageEventArgs> ShowMessageEventHandler;

        public string SaveFile { get; set; }           //The defined save file

        /// <summary>
        /// Object containing all the details for the game being played
        /// </summary>
        public GameDetails GameDetails { get; set; } = new GameDetails();

        /// <summary>
        /// The page for this instance of the game
        /// </summary>
        public Page CurrentPage = new Page();
        public FileSystemWatcher FileWatcher;
        /// <summary>
        /// Write time of the game file at its last load, compared on each page change to detect
        /// edits.
        /// </summary>
        private DateTime GameFileTime = DateTime.Now;

        public GameEngine(ITextFormatter textFormatter, bool debug)
        {
            TextFormatter = textFormatter;
            IsDebugMode = debug;
        }

        /// <summary>
        /// GameFile and CharacterFile must be set first; both files are read fully and closed
        /// before the write time is recorded. Reading into an already loaded GameDetails would
        /// parse its pages again and throw on duplicate Ids, so Restart and the reload create a
        /// fresh GameDetails before calling this.
        /// </summary>
        public void Initialize()
        {
            WriteLine("GameFile:" + GameFile);
            WriteLine("CharacterFile:" + CharacterFile);
            WriteLine("SaveFile:" + SaveFile);
            var gameStream = new StreamReader(GameFile);
            var cStream = new StreamReader(CharacterFile);
            WriteLine("Reading Game Details");
            GameDetails.ReadAllData(gameStream, cStream);
            gameStream.Close();
            cStream.Close();
            
            GameFileTime = new FileInfo(GameFile).LastWriteTime;
        }

        /// <summary>
        /// Move on to the next page, triggering any expressions
        /// </summary>
        public void GotoPageNumber(int nextPageNo)
        {
            // This runs first so that edits to the game file apply to the page about to be shown,
            // with variables kept.
            CheckIfGameFileHasChanged();
            GameDetails.GameState.CurrentPageNumber = nextPageNo;
            // thisPage is the page as parsed; a number with no page throws KeyNotFoundException.
            var thisPage = GetCurrentPage();
            if (thisPage.PreExpressions.Count>0)
            {
                foreach( Expression expression in thisPage.PreExpressions)
                {
                    // GetVariable throws if the target was never declared; Validate reports such
                    // targets in advance.
                    GetVariable(expression.Target).Value = (string)expression.EvaluateExpression(GameDetails.GameState.Variables);
                }

            }
            // PRE expressions have already run, so conditions on options and text blocks see the
            // updated values. A new Page is built on each visit, so the parsed pages stay as
            // loaded.
            CurrentPage = new Page {
                Id = nextPageNo,
                Bypass = thisPage.Bypass,
                Options = GenerateOptions(),
                Links = GenerateLinks(),
                TextBlocks = GenerateTextBlocks()
            };
            // The page text must come after the object is built, because GeneratePageText reads
            // CurrentPage.TextBlocks and Links.
            CurrentPage.PageText = GeneratePageText();
            CurrentPage.Prompt = thisPage.Prompt;

            AddTextToTranscript(CurrentPage.PageText);
            // POST expressions run after the text is generated, so their changes do not show until
            // a later page.
            if (thisPage.PostExpressions.Count > 0)
            {
                foreach (Expression expression in thisPage.PostExpressions)
                {
                    GetVariable(expression.Target).Value = (string)expression.EvaluateExpression(GameDetails.GameState.Variables);
                }
            }
            // Listeners get the next-page event before any lost or won event for the same page.
            OnNextPage(EventArgs.Empty);
            if (thisPage.Lost) OnGameLost(EventArgs.Empty);
            if (thisPage.Won) OnGameWon(EventArgs.Empty);
        }

        private void AddTextToTranscript(string text)
        {
            var unFormattedText = TextFormatter.GetUnformattedText(text);
        }

        public void SaveGame()
        {
            // Only the page number and variables are written; pages come from the game file, so a
            // save restores into whatever that file contains when it is loaded.
            using (StreamWriter outputFile = new StreamWriter(SaveFile))
            {
                string jsonString = JsonSerializer.Serialize(GameDetails.GameState);
                outputFile.Write(jsonString);
            }
        }

        public void LoadGame()
        {
            // A missing save file leaves the current state unchanged. The loaded state replaces
            // GameState, but CurrentPage is not rebuilt here.
            if (File.Exists(SaveFile))
            {
                using (StreamReader inputFile = new StreamReader(SaveFile))
                {
                    string jsonString = inputFile.ReadToEnd();
                    GameDetails.GameState = JsonSerializer.Deserialize<GameState>(jsonString);
                }
            }
        }

        public void LinkVisited(string linkName)
        {
            // Names are keys like "LINK3"; an unknown name is ignored.
            if (!CurrentPage.Links.TryGetValue(linkName, out var link))
                return;
            // Text starting with "http" raises the URL event, and anything else is shown as a
            // message; the link's expressions run afterwards in either case.
            if (link.LinkText.StartsWith("http"))
            {
                OnLaunchUrl(new LaunchUriEventArgs { Uri = new Uri(link.LinkText) });
            }
            else
            {
                OnShowMessage(new ShowMessageEventArgs { Message = link.LinkText });
            }
            if (link.Expressions.Count > 0)
            {
                foreach (Expression expression in link.Expressions)
                {
                    GetVariable(expression.Target).Value = (string)expression.EvaluateExpression(GameDetails.GameState.Variables);
                }
            }
        }

        /// <summary>
        /// Discards all state, including variables, re-reads both files and shows page 0, so the
        /// game must have a page with Id 0.
        /// </summary>
        public void Restart()
        {
            GameDetails = new GameDetails();
            Initialize();
            GotoPageNumber(0);
        }

        protected virtual void OnGameLost(EventArgs e)
        {
            LostEventHandler?.Invoke(this, e);
        }

        protected virtual void OnGameWon(EventArgs e)
        {
            WonEventHandler?.Invoke(this, e);
        }

        protected virtual void OnNextPage(EventArgs e)
        {
            NextPageEventHandler?.Invoke(this, e);
        }

        protected virtual void OnLaunchUrl(LaunchUriEventArgs e)
        {
            LaunchUrlEventHandler?.Invoke(this, e);
        }

        protected virtual void OnShowMessage(ShowMessageEventArgs e)
        {
            ShowMessageEventHandler?.Invoke(this, e);
        }

        #region Private Methods

        /// <summary>
        /// Gets the current page as per the original version of the game
        /// </summary>
        /// <returns>Page object of the current page</returns>
        private Page GetCurrentPage()
        {
            // This uses the stored page number, so GotoPageNumber must set it before calling this
            // or the generators below.
            return GameDetails.OriginalPages[
                GameDetails.GameState.CurrentPageNumber];
        }


        /// <summary>
        /// Given a variable name, return the variable object
        /// </summary>
        /// <param name="name">The variable name in the game file without braces</param>
        private Variable GetVariable(string name)
        {
            return GameDetails.GameState.Variables[name];
        }

        /// <summary>
        /// Generates the page text to be displayed
        /// </summary>
        /// <returns>A string containing all the textblocks that should be displayed, with any variables replaced with their values</returns>
        private string GeneratePageText()
        {
            // Blocks are joined with no separator, so any spacing must be in the block text or in
            // its *NL* tokens.
            var pageText = "";
            foreach (TextBlock textblock in CurrentPage.TextBlocks)                   //Go through each textblock
            {
                pageText += textblock.PageText;
            }

            if (IsDebugMode)
            {
                // The debug list is added before formatting, so its *NL* tokens become line breaks
                // like the rest.
                pageText += "*NL**NL*";
                foreach (var variable in GameDetails.GameState.Variables.Values)
                {
                    pageText += variable.Name + "=" + variable.Value + " *NL*";
                }
            }
            pageText = TextFormatter.GetFormattedText(pageText,GameDetails.GameState.Variables, CurrentPage.Links);                               //Format the text, which replaces any variable with its display value
            return pageText;
        }

        /// <summary>
        /// Generates a list of text blocks that should be shown on the page.  
        /// Only those text blocks with a condition that evaluates to true will be returned.
        /// </summary>
        /// <returns>List of textblock that should be displayed</returns>
        private List<TextBlock> GenerateTextBlocks()
        {
            List<TextBlock> textBlocks = new List<TextBlock>();
            foreach (TextBlock tb in GetCurrentPage().TextBlocks)
            {
                if (tb.Conditions.Count>0)
                {
                    // Every condition must be true for the block to show, and all of them are
                    // evaluated even after one fails.
                    bool showText = true;
                    foreach (var condition in tb.Conditions)
                    {
                        if ((bool)condition.EvaluateExpression(GameDetails.GameState.Variables) == false) showText = false;
                    }

                    if (showText == true)
                    {
                        textBlocks.Add(tb);
                    }
                }
                else
                {
                    textBlocks.Add(tb);
                }
            }
            return textBlocks;
        }

        private Dictionary<string, Link> GenerateLinks()
        {
            Dictionary<string, Link> links = new Dictionary<string, Link>();
            foreach (Link link in GetCurrentPage().Links.Values)
            {
                // Keys use the same "LINK"+Id form as Page.Links and the HTML formatter's link
                // hrefs, which lets LinkVisited find the clicked link.
                links.Add($"LINK{link.Id}", link);
            }


            return links;
        }

        /// <summary>
        /// Generates a list of options that should be shown to the visitor, based on options and conditions.
        /// </summary>
        private List<Option> GenerateOptions()
        {
            List<Option> OptionsToReturn = new List<Option>();
            foreach (Option option in GetCurrentPage().Options)
            {
                if (option.Conditions.Count > 0)
                {
                    // Same rule as for text blocks: an option shows only if every condition is
                    // true, and an option with no conditions always shows.
                    bool showOption = true;
                    foreach (var condition in option.Conditions)
                    {
                        if ((bool)condition.EvaluateExpression(GameDetails.GameState.Variables) == false) showOption = false;
                    }

                    if (showOption == true)
                    {
                        OptionsToReturn.Add(option);
                    }
                }
                else
                {
                    OptionsToReturn.Add(option);
                }
            }

            return OptionsToReturn;
        }

        private void CheckIfGameFileHasChanged()
        {
            WriteLine("GameFilechanged");
            var fileInfo = new FileInfo(GameFile);
            if (fileInfo.LastWriteTime != GameFileTime)
            {
                Console.WriteLine("GameFile has changed!");
                using (StreamReader gameStream = new StreamReader(GameFile))
                {
                    // The play state is held aside while a fresh GameDetails is loaded and is then
                    // put back, so variables and the current page number survive an edit to the
                    // game file. Initialize also re-reads the character file.
                    var gs = GameDetails.GameState;
                    GameDetails = new GameDetails();
                    Initialize();
                    GameDetails.GameState = gs;
                }
                GameFileTime = fileInfo.LastWriteTime;
            }
        }
        #endregion
    }
}
