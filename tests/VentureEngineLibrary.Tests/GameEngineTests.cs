/*
 * Loads a sample game and character through the engine as a player would, then drives it with page
 * visits, link clicks, saving, loading and restarting, and checks the page text, options,
 * variables and events that result. Every test builds its own engine through Start, so tests share
 * only the sample files in the output folder, which they read but never write. Some tests edit the
 * game text before loading it, to check validation and load errors. The last groups check
 * plain-text wrapping, HTML output and debug listings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VentureLibrary.Classes;
using Xunit;

namespace VentureEngineLibrary.Tests
{
    public class GameEngineTests
    {
        // The sample game and character, copied to a folder of their own (changed where a test asks), loaded as the players load them
        private static GameEngine Start(bool debug = false, ITextFormatter formatter = null, Func<string, string> change = null)
        {
            // A fresh temporary folder per call keeps one test's save file or edited game from
            // reaching another.
            var folder = Directory.CreateTempSubdirectory("venture").FullName;
            var game = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cave.txt"));
            // The edit is applied to the copy only, so the sample in the output folder stays as
            // shipped for the other tests.
            File.WriteAllText(Path.Combine(folder, "cave.txt"), change == null ? game : change(game));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "character.txt"), Path.Combine(folder, "character.txt"));
            // At 200 columns the sentences these tests search for fit on one line and are not
            // split by wrapping.
            var engine = new GameEngine(formatter ?? new PlainTextFormatter { NumberOfColumns = 200 }, debug)
            {
                GameFile = Path.Combine(folder, "cave.txt"),
                SaveFile = Path.Combine(folder, "cave.sav"),
                CharacterFile = Path.Combine(folder, "character.txt")
            };
            // The three paths are set before Initialize, since it reads the game and character
            // from them.
            engine.Initialize();
            return engine;
        }

        private static string Value(GameEngine engine, string name) => engine.GameDetails.GameState.Variables[name].Value;

        [Fact]
        public void Initialize_ReadsTheGameAndPutsTheCharacterAfterTheGameLine()
        {
            var engine = Start();
            Assert.Equal("The Cave", engine.GameDetails.Name);
            Assert.Equal("Venture", engine.GameDetails.Author);
            // The sequence is compared in order, so the character's NAME must come before the
            // game's own variables.
            Assert.Equal(new[] { "NAME", "STRENGTH", "GOLD", "LUCK", "LOAD", "TORCH", "MOTTO" }, engine.GameDetails.GameState.Variables.Keys);
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, engine.GameDetails.OriginalPages.Keys);
        }

        [Fact]
        public void GotoPageNumber_KeepsWhatItsConditionsAllowAndRunsExpressionsAndEvents()
        {
            var engine = Start();
            var events = new List<string>();
            engine.NextPageEventHandler += (s, e) => events.Add("next");
            engine.WonEventHandler += (s, e) => events.Add("won");
            engine.LostEventHandler += (s, e) => events.Add("lost");

            // On the first visit TORCH is not yet set, so the dark warning and the torch option
            // both show.
            engine.GotoPageNumber(0);
            Assert.Contains("Welcome, Robin. You carry 10 gold and 1.5 kilos. A sign stands by the path; a map may help.", engine.CurrentPage.PageText);
            Assert.Contains("too dark", engine.CurrentPage.PageText);
            Assert.Equal(new[] { "Take a torch from the hut", "Enter the cave" }, engine.CurrentPage.Options.Select(o => o.Caption));
            Assert.Equal(new[] { "LINK0", "LINK1" }, engine.CurrentPage.Links.Keys);
            Assert.Equal("Where do you go?", engine.CurrentPage.Prompt);

            // Page 1 sets TORCH and adds 0.5 to LOAD, taking it from 1.5 to 2.
            engine.GotoPageNumber(1);
            Assert.Equal(0, engine.CurrentPage.Bypass);
            Assert.Equal("true", Value(engine, "TORCH"));
            Assert.Equal("2", Value(engine, "LOAD"));

            // With TORCH now true, the conditions drop the warning and the torch option, and the
            // text picks up the new LOAD.
            engine.GotoPageNumber(0);
            Assert.DoesNotContain("too dark", engine.CurrentPage.PageText);
            Assert.Equal(new[] { "Enter the cave" }, engine.CurrentPage.Options.Select(o => o.Caption));
            Assert.Contains("2 kilos", engine.CurrentPage.PageText);

            engine.GotoPageNumber(3);
            engine.GotoPageNumber(4);
            // Five visits give seven events: page 3 raises next and then won, and page 4 raises
            // next and then lost.
            Assert.Equal(new[] { "next", "next", "next", "next", "won", "next", "lost" }, events);
        }

        [Fact]
        public void GotoPageNumber_OfTheCurrentPageIdShowsThatPageAgain()
        {
            var engine = Start();
            engine.GotoPageNumber(2);
            // Asking for the page already shown still builds it again rather than being skipped.
            engine.GotoPageNumber(engine.CurrentPage.Id);
            Assert.Equal(2, engine.CurrentPage.Id);
            Assert.Equal("Fight the dragon", engine.CurrentPage.Options[0].Caption);
        }

        [Fact]
        public void SaveGame_WritesTheStateAndLoadGameReadsItBack()
        {
            var engine = Start();
            // LoadGame with no save file present leaves the loaded state as it was.
            engine.LoadGame();  // no save file yet: the state stays
            Assert.Equal("10", Value(engine, "GOLD"));

            engine.GotoPageNumber(1);
            engine.SaveGame();
            Assert.Contains("\"CurrentPageNumber\":1", File.ReadAllText(engine.SaveFile));

            engine.GotoPageNumber(2);
            // Both the page change and this GOLD change come after the save, so LoadGame must undo
            // them while keeping the saved TORCH.
            engine.GameDetails.GameState.Variables["GOLD"].Value = "3";
            engine.LoadGame();
            Assert.Equal(1, engine.GameDetails.GameState.CurrentPageNumber);
            Assert.Equal("10", Value(engine, "GOLD"));
            Assert.Equal("true", Value(engine, "TORCH"));
        }

        [Fact]
        public void LinkVisited_ShowsAMessageOrLaunchesAnAddressAndAppliesItsExpressions()
        {
            var engine = Start();
            string message = null;
            Uri address = null;
            engine.ShowMessageEventHandler += (s, e) => message = e.Message;
            engine.LaunchUrlEventHandler += (s, e) => address = e.Uri;
            engine.GotoPageNumber(0);

            // LINK0 shows its text as a message and runs its expression, raising GOLD from 10 to
            // 11.
            engine.LinkVisited("LINK0");
            Assert.Equal("Beware of the dragon! A coin lies under the sign.", message);
            Assert.Null(address);
            Assert.Equal("11", Value(engine, "GOLD"));

            // LINK1 raises the launch event with its address and changes no variable.
            engine.LinkVisited("LINK1");
            Assert.Equal(new Uri("https://example.com/cave-map"), address);
            Assert.Equal("11", Value(engine, "GOLD"));

            // An id with no link on the page changes nothing and does not throw.
            engine.LinkVisited("LINK2");
            Assert.Equal("11", Value(engine, "GOLD"));
        }

        [Fact]
        public void Validate_ListsMissingDestinationsAndTargets()
        {
            Assert.Empty(Start().GameDetails.Validate());

            // Each of the four edits breaks one reference, so exactly four errors are expected.
            var errors = Start(change: game => game
                .Replace("Fight the dragon|4", "Fight the dragon|9")
                .Replace("PRE::TORCH|true", "PRE::LAMP|true")
                .Replace("POST::LOAD|", "POST::BAG|")
                .Replace("EXPRESSION::GOLD|", "EXPRESSION::COINS|")).GameDetails.Validate();
            Assert.Equal(4, errors.Count);
            Assert.Contains(errors, e => e.Contains("Invalid destination 9"));
            Assert.Contains(errors, e => e.Contains("Pre:true Invalid target LAMP"));
            Assert.Contains(errors, e => e.Contains("Post:LOAD + 0.5 Invalid target BAG"));
            // A bad target in a link expression is reported with the caption of the link.
            Assert.Contains(errors, e => e.Contains("Link:sign") && e.Contains("Invalid target COINS"));
        }

        [Fact]
        public void Restart_ShowsTheFirstPageWithEveryVariableAtItsStartingValue()
        {
            var engine = Start();
            engine.GotoPageNumber(0);
            engine.LinkVisited("LINK0");
            engine.GotoPageNumber(1);
            var shown = 0;
            // The handler is attached after the earlier visits so that only the page Restart shows
            // is counted.
            engine.NextPageEventHandler += (s, e) => shown++;

            // Restart undoes the link's gold and the torch page's load: GOLD goes from 11 back to
            // 10 and LOAD from 2 back to 1.5.
            engine.Restart();
            Assert.Equal(1, shown);
            Assert.Equal(0, engine.CurrentPage.Id);
            Assert.Equal("10", Value(engine, "GOLD"));
            Assert.Equal("1.5", Value(engine, "LOAD"));
            Assert.Contains("too dark", engine.CurrentPage.PageText);
        }

        [Fact]
        public void PlainTextFormatter_RemovesMarksAndWraps()
        {
            var engine = Start();
            engine.GotoPageNumber(1);
            Assert.Equal("You take a torch. Fortune favours the bold.          -----------", engine.CurrentPage.PageText);

            engine = Start(formatter: new PlainTextFormatter { NumberOfColumns = 30 });
            engine.GotoPageNumber(0);
            var lines = engine.CurrentPage.PageText.Split(Environment.NewLine);
            // Wrapping breaks between words: "Welcome, Robin. You carry 10" is 28 characters, and
            // adding " gold" would make 33, past the 30-column limit.
            Assert.Equal(new[] { "The mouth of the cave", "Welcome, Robin. You carry 10", "gold and 1.5 kilos. A sign" }, lines.Take(3));
            Assert.All(lines, line => Assert.True(line.Length <= 30, line));
            // Colour marks such as *YELLOW* are removed without leaving spaces.
            Assert.Equal("A dragon sleeps.", new PlainTextFormatter().GetUnformattedText("*YELLOW*A dragon*GRAY* sleeps."));
        }

        [Fact]
        public void HTMLFormatter_MakesLinksTagsAndColourSpans()
        {
            var formatter = new HTMLFormatter();
            var engine = Start(formatter: formatter);
            engine.GotoPageNumber(0);
            var html = engine.CurrentPage.PageText;
            // The HTML starts with a space before the paragraph tag, and the title is set in
            // strong text ahead of two line breaks.
            Assert.StartsWith(" <p><strong>The mouth of the cave</strong><br /><br />Welcome, Robin.", html);
            Assert.Contains("A <a href=\"LINK0\" >sign</a> stands", html);
            Assert.Contains("<span class=\"redtext\">It is too dark to go in without a torch.", html);
            // Removing the tags joins the title, the text and the warning with no space between
            // them, because the line breaks leave nothing behind.
            Assert.Equal(" The mouth of the caveWelcome, Robin. You carry 10 gold and 1.5 kilos. A sign stands by the path; a map may help.It is too dark to go in without a torch.",
                formatter.GetUnformattedText(html));
        }

        [Fact]
        public void GotoPageNumber_ReadsAChangedGameFileAndKeepsTheState()
        {
            var engine = Start();
            engine.GotoPageNumber(0);
            engine.LinkVisited("LINK0");

            File.WriteAllText(engine.GameFile, File.ReadAllText(engine.GameFile).Replace("The mouth of the cave", "The cave's dark mouth"));
            // Setting the write time a minute ahead makes the file count as changed since it was
            // loaded, even if the write landed within the same clock tick.
            File.SetLastWriteTime(engine.GameFile, DateTime.Now.AddMinutes(1));
            engine.GotoPageNumber(0);
            Assert.StartsWith("The cave's dark mouth", engine.CurrentPage.PageText);
            // The reloaded text still shows the 11 gold, so reading the changed file keeps the
            // variables set before it.
            Assert.Contains("You carry 11 gold", engine.CurrentPage.PageText);
        }

        [Fact]
        public void DebugMode_ListsEveryVariableUnderThePage()
        {
            var engine = Start(debug: true);
            engine.GotoPageNumber(2);
            // The text is split at "LUCK=" because LUCK is random; each variable is listed as
            // name=value with a trailing space, in declaration order.
            Assert.EndsWith("NAME=Robin " + Environment.NewLine + "STRENGTH=5 " + Environment.NewLine + "GOLD=10 " + Environment.NewLine, engine.CurrentPage.PageText.Split("LUCK=")[0]);
            Assert.Contains("TORCH=false " + Environment.NewLine + "MOTTO=Fortune favours the bold ", engine.CurrentPage.PageText);
        }

        [Fact]
        public void Variables_TakeExpressionsAndRefuseValuesOfTheWrongType()
        {
            var engine = Start();
            // With STRENGTH at 5, a random part from 0 to 9 gives a LUCK from 5 to 14.
            var luck = int.Parse(Value(engine, "LUCK"));  // RANDOM10 + STRENGTH
            Assert.InRange(luck, 5, 14);
            Assert.Equal("1.5", Value(engine, "LOAD"));

            var variables = engine.GameDetails.GameState.Variables;
            // Each typed variable refuses a value of another kind, while the text variable MOTTO
            // accepts anything, even a number.
            Assert.Throws<Exception>(() => variables["GOLD"].Value = "1.5");
            Assert.Throws<Exception>(() => variables["LOAD"].Value = "heavy");
            Assert.Throws<Exception>(() => variables["TORCH"].Value = "1");
            variables["MOTTO"].Value = "1.5";
            Assert.Equal("1.5", Value(engine, "MOTTO"));

            // An unknown type name fails while the game loads, not when the variable is first
            // used.
            var unknown = Assert.Throws<Exception>(() => Start(change: game => game.Replace("TORCH|FLAG|", "TORCH|LAMP|")));
            Assert.Equal("Unknown variable type - LAMP", unknown.Message);
        }

        [Fact]
        public void Initialize_RefusesAPageLineWithoutSeparator()
        {
            // Dropping the "::" after TEXT leaves a page line with no separator, which the loader
            // rejects and reports along with the line itself.
            var error = Assert.Throws<Exception>(() => Start(change: game => game.Replace("  TEXT::You take", "  TEXT You take")));
            Assert.StartsWith("Problem with line - TEXT You take", error.Message);
        }
    }
}
