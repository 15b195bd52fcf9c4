/*
 * Tests the main menu by starting the game through the PlayerTests base and reading
 * GamePlayer.Screen dumps. In a dump, each node's line shows its name, its position and its
 * components in brackets, and quoted strings are visible texts. Several tests call Run twice on
 * one data folder to see that settings and a saved game carry over to a new run. The localization
 * theory uses LanguageManager directly and switches back to English at its end, so later tests in
 * the "Engine" collection find English texts.
 */
using System;
using System.IO;
using System.Linq;
using CaptainRevolution.Player;
using SmartLocalization;
using UnityEngine;
using Xunit;

namespace CaptainRevolution.Tests
{
    // The main menu, driven through the player as a person would: typed commands, then what the screen shows.
    [Collection("Engine")]
    public class MainMenuTests : PlayerTests
    {
        /// <summary>
        /// "menu" becomes part of the temporary data folder name; xUnit builds a new instance for
        /// each test, so each test gets its own empty folder.
        /// </summary>
        public MainMenuTests() : base("menu")
        {
        }

        [Fact]
        public void StartShowsVersionLogoAndEnglishButtonsOverTheMap()
        {
            Run();
            string screen = GamePlayer.Screen("SceneRoot");

            // The root sits at the origin and carries MainMenuController, so the menu scene is the
            // one loaded, not gameplay.
            Assert.Contains("SceneRoot (0, 0, 0) [MainMenuController]", screen);
            Assert.Contains("version", screen);
            Assert.Contains("\"v1.2\"", screen);
            Assert.Contains("MainMenuLogo", screen);
            Assert.Contains("AchievementsButton", screen);
            Assert.Contains("StatisticButton", screen);
            Assert.Contains("OptionsButton", screen);
            // Campaign and Scenarios are found by name alone; their quoted labels are the English
            // texts.
            Assert.Contains("\"Campaign\"", GamePlayer.Screen("Campaign"));
            Assert.Contains("\"Scenarios\"", GamePlayer.Screen("Scenarios"));
            // The map is a child of the menu root with a MapController, so the menu is drawn over
            // a live map.
            Assert.Contains("[MapController", GamePlayer.Screen("SceneRoot/Map"));
            // Errors keeps only console lines that begin with "[Error]"; an empty string means the
            // start logged none.
            Assert.Equal("", Errors());
        }

        [Theory]
        [InlineData("AchievementsButton", "MMAchievementsPage", "Achievements")]
        [InlineData("StatisticButton", "MMStatisticPage", "Statistics")]
        [InlineData("OptionsButton", "MMOptionsPage", "Settings")]
        public void EachGeneralButtonOpensItsPageAndBackReturns(string button, string page, string title)
        {
            Run();

            Do("tap " + button, "wait 1");
            // StartsWith checks only the dump's first line, the MenuPage node itself; its
            // component names the page now shown.
            Assert.StartsWith("MenuPage (0, 0, 0) [" + page + "]", GamePlayer.Screen("SceneRoot/MenuPage"));
            Assert.Contains("\"" + title + "\"", GamePlayer.Screen("Header"));

            Do("tap BackButton", "wait 1");
            // BackButton brings the same MenuPage node back with MMGeneralPage at its general-page
            // position.
            Assert.StartsWith("MenuPage (0, 0, -5) [MMGeneralPage]", GamePlayer.Screen("SceneRoot/MenuPage"));

            // The player's "back" command, not the on-screen button, must also return from the
            // page.
            Do("tap " + button, "wait 1", "back", "wait 1");
            Assert.StartsWith("MenuPage (0, 0, -5) [MMGeneralPage]", GamePlayer.Screen("SceneRoot/MenuPage"));
            // Quit stays false, so a back on a sub-page returns to the menu rather than ending the
            // game.
            Assert.False(_player.Quit);
        }

        [Fact]
        public void CampaignWithoutSavedGameStartsANewOne()
        {
            Run();
            // On an empty data folder no session exists until Campaign is tapped.
            Assert.Null(GameSession.Current);

            Do("tap Campaign", "wait 2");

            // Only the first line, the root node, is checked, so a Gameplay component deeper in
            // the tree would not pass.
            Assert.Contains("[Gameplay]", GamePlayer.Screen("SceneRoot").Split('\n')[0]);
            Assert.NotNull(GameSession.Current);
            Assert.Equal("", Errors());
        }

        [Fact]
        public void LeavingToTheMenuRestartsOnTheMenuAndCampaignAsksFirstThenContinues()
        {
            Run();
            // Starts a campaign, opens the in-game menu and confirms the exit dialog with Button1;
            // the next Run restarts on the same folder.
            Do("tap Campaign", "wait 2", "tap MenuButton", "wait 1", "tap ExitGameDialog/Button1", "wait 2");
            Run();
            // Run clears the last run's statics, so a current session here was loaded from the
            // data folder.
            Assert.NotNull(GameSession.Current);

            // With a game in progress, Campaign asks first and the root still holds
            // MainMenuController.
            Do("tap Campaign", "wait 1");
            string dialog = GamePlayer.Screen("StartGameDialog");
            Assert.Contains("\"You have a game in progress.\"", dialog);
            Assert.Contains("\"Continue\"", dialog);
            Assert.Contains("\"New game\"", dialog);
            Assert.Contains("[MainMenuController]", GamePlayer.Screen("SceneRoot").Split('\n')[0]);

            // Button1 of the dialog continues the saved game and switches to gameplay.
            Do("tap StartGameDialog/Button1", "wait 2");
            Assert.Contains("[Gameplay]", GamePlayer.Screen("SceneRoot").Split('\n')[0]);
            Assert.Equal("", Errors());
        }

        [Fact]
        public void SoundAndMusicSwitchesMuteAndStayAfterARestart()
        {
            Run();
            Assert.False(SoundManager.Instance.MuteSfx);
            Assert.False(SoundManager.Instance.MuteMusic);

            // SFX and Music are toggles, and one tap each mutes them; the flags change at once,
            // with no wait.
            Do("tap OptionsButton", "wait 1", "tap SFX", "tap Music");
            Assert.True(SoundManager.Instance.MuteSfx);
            Assert.True(SoundManager.Instance.MuteMusic);

            // Both stay muted after a new run, so the flags are kept in the data folder, not only
            // in statics.
            Run();
            Assert.True(SoundManager.Instance.MuteSfx);
            Assert.True(SoundManager.Instance.MuteMusic);

            // Music is toggled alone to show that the two flags are separate.
            Do("tap OptionsButton", "wait 1", "tap Music");
            Assert.True(SoundManager.Instance.MuteSfx);
            Assert.False(SoundManager.Instance.MuteMusic);
        }

        [Fact]
        public void LanguageChoiceTurnsTheTextsAtOnceAndStaysAfterARestart()
        {
            Run();
            Do("tap OptionsButton", "wait 1", "tap de", "wait 1");
            // The chosen code is stored on the player record.
            Assert.Equal("de", Alpha.Player.RealPlayer.Language);
            Assert.StartsWith("CurrentLocale (540, 400", GamePlayer.Screen("CurrentLocale"));
            // The header of the open page turns German without leaving the page.
            Assert.Contains("\"Einstellungen\"", GamePlayer.Screen("Header"));
            Do("tap BackButton", "wait 1");
            Assert.Contains("\"Kampagne\"", GamePlayer.Screen("Campaign"));

            Run();
            // After a restart the menu comes up in German straight away.
            Assert.Contains("\"Kampagne\"", GamePlayer.Screen("Campaign"));
            Do("tap OptionsButton", "wait 1", "tap en", "wait 1");
            Assert.Contains("\"Settings\"", GamePlayer.Screen("Header"));
            // Missing-text warnings and unsupported-language messages are not "[Error]" lines, so
            // the raw console is searched for them.
            Assert.DoesNotContain("[Warning] Text '", _console.ToString());
            Assert.DoesNotContain("is not supported", _console.ToString());
        }

        // Each language the options page offers has a strings file with exactly the English keys (Russian adds the
        // numerals' Few forms that LangLibrary.GetNumeral reads), and the same placeholders in each text.
        [Theory]
        [InlineData("ru")]
        [InlineData("de")]
        [InlineData("ja")]
        [InlineData("zh-CHS")]
        public void EveryLanguageHoldsTheEnglishKeys(string language)
        {
            LanguageManager manager = LanguageManager.Instance;
            manager.ChangeLanguage("en");
            string[] english = Keys("en");
            // English texts are captured before the switch, since GetTextValue reads whichever
            // language is loaded.
            var texts = english.ToDictionary(key => key, key => manager.GetTextValue(key));

            manager.ChangeLanguage(language);
            Assert.Equal(language, manager.CurrentlyLoadedCulture.languageCode);
            // A Russian key ending in Few is dropped only when English has the same stem with
            // Many; for example, "Building.TurnFew" is dropped if English has "Building.TurnMany".
            string[] keys = Keys(language)
                .Where(key => !(language == "ru" && key.EndsWith("Few") && texts.ContainsKey(key.Substring(0, key.Length - 3) + "Many"))).ToArray();
            // Both lists are sorted ordinally, so file order and culture rules don't matter, while
            // a duplicated or missing key still fails.
            Assert.Equal(english.OrderBy(k => k, StringComparer.Ordinal), keys.OrderBy(k => k, StringComparer.Ordinal));
            foreach (string key in english)
            {
                string text = manager.GetTextValue(key);
                Assert.False(string.IsNullOrEmpty(text), key);
                // Placeholders are compared as sorted strings, so their order in a sentence may
                // differ but the set, with its counts, must match.
                Assert.True(Placeholders(texts[key]) == Placeholders(text), key + ": " + text);
            }
            if (language == "ru")
                Assert.NotNull(manager.GetTextValue("Building.TurnFew"));
            // Restores English so that tests run after this one in the collection see English
            // texts.
            manager.ChangeLanguage("en");
        }

        // The keys of a language's strings file, in its order.
        private static string[] Keys(string language)
        {
            // Lines without '=' and lines beginning with '#' are skipped; the key is everything
            // before the first '=', untrimmed.
            return File.ReadAllLines(Path.Combine(Engine.ResourcesPath, "Localization", "Language." + language + ".txt"))
                .Where(l => l.Contains('=') && !l.StartsWith("#")).Select(l => l.Substring(0, l.IndexOf('='))).ToArray();
        }

        /// <summary>
        /// Collects each {digits…} placeholder, its format included, then sorts and joins them with
        /// spaces; for example, "{1} of {0:N0}" gives "{0:N0} {1}", and a text without any gives
        /// "".
        /// </summary>
        private static string Placeholders(string text)
        {
            return string.Join(" ", System.Text.RegularExpressions.Regex.Matches(text, @"\{\d+[^}]*\}").Select(m => m.Value).OrderBy(v => v));
        }

        [Fact]
        public void FacebookButtonTriesToLogInAndStaysSignedOutWithoutAnError()
        {
            Run();
            Do("tap OptionsButton", "wait 1", "tap FbButton", "wait 1");

            // After the login attempt the player stays signed out, and the button still offers
            // "Log in".
            Assert.False(UnityFacebook.Instance.IsLoggedIn);
            Assert.Contains("\"Log in\"", GamePlayer.Screen("FbButton"));
            // The Fb control back on the menu must also log no error.
            Do("tap BackButton", "wait 1", "tap Fb", "wait 1");
            Assert.Equal("", Errors());
        }
    }
}
