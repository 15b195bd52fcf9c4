/*
 * Builds a stack of four localized reputation hints inside a TalkCloud and starts its grow
 * animation. The second and third lines each get a large colored marker beside them in their own
 * horizontal StackPanel. The outer panel is then sorted and passed to TalkCloud.Create as its
 * content.
 */
using UnityEngine;

/// <summary>
/// Only the static Create is added; it returns a plain TalkCloud, and no ReputationTutorial
/// component is created.
/// </summary>
public class ReputationTutorial : TalkCloud
{
    /// <summary>
    /// The cloud has no tap collider, so the caller must dismiss it with Destroy.
    /// </summary>
    public static TalkCloud Create(GameObject parent, Vector3 localPosition)
    {
        // Loaded before any children are added.
        StackPanel panel = new GameObject("Panel").AddComponent<StackPanel>();
        panel.SortingOrder = 3;
        panel.Load();

        // Loads hint keys RepHint1 to RepHint4 in order.
        for (int i = 1; i < 5; i++)
        {
            KText label = new GameObject("Text").AddComponent<KText>();
            label.FontPath = "Fonts/MyriadPro";
            label.Text = LangLibrary.GetText("Tutorial.RepHint" + i);
            // The third hint's text is formatted with the amount 20000.
            if (i == 3)
            {
                label.Text = string.Format(Help.MoneyFormat, label.Text, 20000);
            }
            label.Color = Color.white;
            label.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
            label.VerticalAlignment = TextLabel.VerticalAlignment.Center;
            label.FontSize = 30;
            // Text wraps at 65% of the target screen width.
            label.MaxWidth = (int)(Help.TargetScreenSize.x * 0.65f);
            label.Load();

            if (i == 2)
            {
                StackPanel hint = new GameObject("WarningHint").AddComponent<StackPanel>();
                hint.Offset = 15;
                hint.SortingOrder = 3;
                hint.AddChild(label);

                KText xs = new GameObject("xs").AddComponent<KText>();
                xs.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
                xs.VerticalAlignment = TextLabel.VerticalAlignment.Center;
                xs.FontSize = 40;
                xs.FontPath = "Fonts/Rodchenko";
                xs.Color = Palette.Red;
                xs.Text = string.Empty;
                // Appends "X" three times to build "XXX".
                for (int j = 0; j < 3; j++)
                {
                    xs.Text += "X";
                }
                xs.Load();
                hint.AddChild(xs);

                hint.Sort();

                panel.AddChild(hint);
            }
            else if (i == 3)
            {
                StackPanel hint = new GameObject("WarningHint").AddComponent<StackPanel>();
                hint.Offset = 15;
                hint.SortingOrder = 3;
                hint.AddChild(label);

                KText money = new GameObject("xs").AddComponent<KText>();
                money.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
                money.VerticalAlignment = TextLabel.VerticalAlignment.Center;
                money.FontSize = 40;
                money.FontPath = "Fonts/Rodchenko";
                money.Color = Palette.LightGreen;
                // Formats the same 20000 amount as the third hint's text.
                money.Text = string.Format(Help.MoneyFormat, "X = {0:N0}$", 20000);
                money.Load();
                hint.AddChild(money);

                hint.Sort();
                panel.AddChild(hint);
            }
            else
            {
                panel.AddChild(label);
            }
        }

        // Sorting lays out the children, and TalkCloud.Create then reads the panel's size from
        // that layout.
        panel.Sort();

        // Uses the gameplay atlas, with the default thin top border and upper-left anchor, so the
        // content position is not adjusted for the anchor.
        TalkCloud cloud = TalkCloud.Create(parent, panel, localPosition, "Atlases/Gameplay/Gameplay", "Cloud", Palette.Darkness, true, false);
        cloud.AnimateIn();
        return cloud;
    }
}
