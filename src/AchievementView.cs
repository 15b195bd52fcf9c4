/*
 * Builds one row of the achievements list from an Achievement. Load creates an icon sprite and
 * three text labels as children and tints them by whether the achievement is gained. It then
 * records the row's height and calls base.Load. Setting Color afterwards passes only its alpha to
 * the four children, so their own tints stay.
 */
using Alpha;
using UnityEngine;

/// <summary>
/// Строка списка достижений (MMAchievementsPage): иконка, название, описание и прогресс.
/// Полученное достижение - в цвете и отмечено, остальные - серые, с прогрессом "сколько / нужно".
/// </summary>
public class AchievementView : KGUI
{
    const float ICON_SIZE = 110f;
    const float MARGIN = 20f;

    KSprite _icon;
    KText _title;
    KText _description;
    KText _progress;

    public void Load(Achievement achievement, Vector2 size)
    {
        bool gained = achievement.IsGained;
        // Caps the shown progress at the goal, so data 15 against a count of 10 reads "10 / 10".
        int progress = Mathf.Min(AchievementProgress.GetData(achievement), achievement.Count);
        // The row is centred on its origin. For a width of 600, left is -300, the text starts at
        // -170 and may run 470 wide.
        float left = size.x * -0.5f;
        float textLeft = left + ICON_SIZE + MARGIN;
        float textWidth = size.x - ICON_SIZE - MARGIN;

        _icon = new GameObject("Icon").AddComponent<KSprite>();
        _icon.transform.parent = transform;
        // Centres the icon half its size in from the left edge; z of -0.1 draws the children in
        // front of the row.
        _icon.transform.localPosition = new Vector3(left + ICON_SIZE * 0.5f, 0f, -0.1f);
        _icon.Color = gained ? Color.white : Palette.Gray;
        _icon.Load(Atlases.Achievements, achievement.Name);

        _title = new GameObject("Title").AddComponent<KText>();
        _title.transform.parent = transform;
        // The title is bottom-aligned just above the centre line and the description top-aligned
        // just below it, so the two texts grow apart from y = 0.
        _title.transform.localPosition = new Vector3(textLeft, 5f, -0.1f);
        _title.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _title.VerticalAlignment = TextLabel.VerticalAlignment.Bottom;
        _title.FontPath = "Fonts/Rodchenko";
        _title.FontSize = 36;
        _title.Color = gained ? Palette.Leader : Color.white;
        _title.Text = LangLibrary.GetText(achievement.Caption);
        _title.Load();

        _description = new GameObject("Description").AddComponent<KText>();
        _description.transform.parent = transform;
        _description.transform.localPosition = new Vector3(textLeft, -5f, -0.1f);
        _description.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _description.VerticalAlignment = TextLabel.VerticalAlignment.Top;
        _description.FontPath = "Fonts/MyriadPro";
        _description.FontSize = 26;
        _description.Color = Color.white;
        _description.MaxWidth = textWidth;
        // The localised description is a format string whose placeholder receives the required
        // count, formatted as money.
        _description.Text = string.Format(LangLibrary.GetText(achievement.Desctiption), Help.FormatMoney(achievement.Count));
        _description.Load();

        _progress = new GameObject("Progress").AddComponent<KText>();
        _progress.transform.parent = transform;
        _progress.transform.localPosition = new Vector3(size.x * 0.5f, 5f, -0.1f);
        _progress.HorizontalAlignment = TextLabel.HorizontalAlignment.Right;
        _progress.VerticalAlignment = TextLabel.VerticalAlignment.Bottom;
        _progress.FontPath = "Fonts/Rodchenko";
        _progress.FontSize = 30;
        _progress.Color = gained ? Palette.MoneyGreen : Palette.LightGray;
        _progress.Text = gained ? "\u2713" : string.Format("{0} / {1}", Help.FormatMoney(progress), Help.FormatMoney(achievement.Count));
        _progress.Load();

        // The row is as tall as the icon or the two texts plus a margin, whichever is larger: 40
        // and 60 give 120.
        float height = Mathf.Max(ICON_SIZE, _title.Size.y + _description.Size.y + MARGIN);
        _size = new Vector2(size.x, height);

        base.Load();
    }

    public override Color Color
    {
        get { return base.Color; }

        set
        {
            base.Color = value;
            // Before Load the children do not exist, so only the base colour is stored.
            if (!_isLoaded)
                return;
            SetAlpha(_icon, value.a);
            SetAlpha(_title, value.a);
            SetAlpha(_description, value.a);
            SetAlpha(_progress, value.a);
        }
    }

    /// <summary>
    /// Replaces only alpha, keeping each child's grey, leader or green tint during fades.
    /// </summary>
    static void SetAlpha(KGUI item, float alpha)
    {
        Color c = item.Color;
        item.Color = new Color(c.r, c.g, c.b, alpha);
    }
}
