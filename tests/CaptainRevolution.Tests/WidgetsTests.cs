/*
 * Tests that drive K widgets through the engine: each test resets the engine, builds widgets on
 * new game objects, steps the engine, then checks what they report. Touches come from the touch
 * simulator, and sizes and positions are read straight from the widgets after changes.
 */
using Alpha;
using TouchScript;
using UnityEngine;
using Xunit;

namespace CaptainRevolution.Tests
{
    // The K widgets through the engine stand-in: a tap on a button's object, the size of a text.
    [Collection("Engine")]
    public class WidgetsTests
    {
        /// <summary>
        /// Both buttons in the press test come from here, so they differ only in name, label and
        /// the state the test sets afterwards.
        /// </summary>
        private static KSpriteButton SpriteButton(string name, string text)
        {
            var button = new GameObject(name).AddComponent<KSpriteButton>();
            button.CollectionPath = "Atlases/Gameplay/Gameplay";
            button.NormalSpritePath = "QuestButton";
            button.FontPath = "Fonts/MyriadPro";
            button.Text = text;
            button.Load();
            return button;
        }

        [Fact]
        public void SpriteButtonRaisesOnPressedOnceUnlessDisabled()
        {
            // The reset at the start of each test keeps earlier tests' objects out; the shared
            // collection keeps xUnit from running these tests in parallel.
            Engine.Reset();
            var normal = SpriteButton("Normal", "Play");
            var disabled = SpriteButton("Disabled", "Later");
            disabled.State = KButton.States.Disabled;
            int normalPresses = 0, disabledPresses = 0;
            normal.OnPressed += (sender, args) => normalPresses++;
            disabled.OnPressed += (sender, args) => disabledPresses++;
            Engine.Step();

            // The tap returns true for the disabled button too, so the disabled case is proved by
            // its count staying 0, not by the tap failing.
            Assert.True(TouchSimulator.Tap(normal.gameObject));
            Assert.True(TouchSimulator.Tap(disabled.gameObject));
            Engine.Step();

            Assert.Equal(1, normalPresses);
            Assert.Equal(0, disabledPresses);
            // Same compares references, so each state is one shared instance.
            Assert.Same(KButton.States.Normal, normal.State);
            Assert.Same(KButton.States.Disabled, disabled.State);
            // the label a person reads on the button
            Assert.Equal("Play", normal.gameObject.GetComponentInChildren<TextLabelEx>().Text);
        }

        [Fact]
        public void TextWithMaxWidthGrowsWithItsText()
        {
            Engine.Reset();
            var text = new GameObject("Text").AddComponent<KText>();
            text.FontPath = "Fonts/MyriadPro";
            text.FontSize = 30;
            text.MaxWidth = 300;
            text.Text = "Short";
            text.Load();
            Engine.Step();
            var one = text.Size;

            text.Text = "A much longer text that does not fit one line and wraps by words over several";
            // No step follows the text change, so Size must update as soon as Text is set.
            var several = text.Size;

            Assert.True(one.x > 0 && one.y > 0);
            // At least three times the one-line height means three or more wrapped lines, while
            // the width stays within MaxWidth 300.
            Assert.True(several.y >= one.y * 3);
            Assert.True(several.x > one.x && several.x <= 300);
            Assert.Equal(text.Text, text.GetComponent<TextLabelEx>().Text);

            text.Text = "Short";
            // Putting the short text back must give exactly the first size.
            Assert.Equal(one, text.Size);
        }

        [Fact]
        public void TalkCloudWithTheDefaultAnchorHoldsItsContentInside()
        {
            Engine.Reset();
            var cloud = ReputationTutorial.Create(new GameObject("Hud"), new Vector3(100, 600, 0));
            Engine.Step();

            // the cloud hangs down and right from its place; the text panel sits within its borders
            Bounds area = cloud.Sprite.GetBounds();
            Vector3 panel = cloud.Content.transform.localPosition;
            Vector3 half = cloud.Content.Size * 0.5f;
            // Per axis, the panel's centre plus or minus half its size must lie strictly inside
            // the sprite's bounds; on failure the message shows both.
            Assert.True(panel.x - half.x > area.min.x && panel.x + half.x < area.max.x, panel + " in " + area);
            Assert.True(panel.y - half.y > area.min.y && panel.y + half.y < area.max.y, panel + " in " + area);
        }
    }
}
