/*
 * Builds the achievements page once, in Awake: a header, a page icon, a back button that returns
 * to the general page, and a vertical round carousel. The carousel gets one AchievementView for
 * each entry in the real player's achievement dictionary, in the dictionary's enumeration order.
 * Each view is loaded at 80% of the screen width.
 */
using Alpha;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Страница с достижениями
/// </summary>
public class MMAchievementsPage : MMPage
{
    KButton _backButton;

    void Awake()
    {
        CreateHeader(LangLibrary.GetText("Achievements.Title"));

        KSprite icon = new GameObject("PageIcon").AddComponent<KSprite>();
        icon.transform.parent = this.transform;
        // The icon sits at the shared top GUI height from MMPage, and CreateHeader places the
        // title lower, at _guiHeaderLevel.
        icon.transform.localPosition = new Vector3(Help.ScreenCenter.x, _guiTopLevel);
        icon.Load("Atlases/MainMenu/MainMenu", "Achievements");

        _backButton = CreateBackButton();
        _backButton.OnPressed += delegate(object sender, System.EventArgs e)
        {
            _mm.SwithToPage(MainMenuPages.General);
        };

        // The scroll area runs from 50 units under the header down to y = 180. For a 1280-high
        // screen, _guiHeaderLevel is 1060, so topY is 1010.
        float topY = _guiHeaderLevel - 50f;
        float bottomY = 180f;

        CarrouselListBox scroll = new GameObject("Scroll").AddComponent<CarrouselListBox>();
        // A height of 0 is passed here. The view's real height is read back later through Size.y.
        Vector2 itemSize = new Vector2(Help.ScreenSize.x * 0.8f, 0f);
        AchievementView itemObj = null;
        Dictionary<string, Achievement> list = global::Alpha.Player.RealPlayer.Achievements.All;
        List<KGUI> itemCollection = new List<KGUI>(list.Count);
        foreach (KeyValuePair<string, Achievement> kvp in list)
        {
            itemObj = new GameObject(kvp.Value.Name).AddComponent<AchievementView>();
            itemObj.Load(kvp.Value, itemSize);
            itemCollection.Add(itemObj);
        }

        scroll.transform.parent = this.transform;
        // The carousel is centred vertically between bottomY and topY. With topY 1010 and bottomY
        // 180, the centre is 180 + 830 * 0.5 = 595.
        scroll.transform.localPosition = new Vector3(Help.ScreenCenter.x, bottomY + (topY - bottomY) * 0.5f, 0f);
        scroll.Orientation = CarrouselMenu.ScrollOrientation.Vertical;
        scroll.Style = CarrouselMenu.ScrollStyle.Round;
        // The spacing comes from the last view created, so the list must hold at least one
        // achievement. A 100-high view gives a step of 130.
        scroll.DistanceStep = itemObj.Size.y + 30f;
        scroll.ScaleStep = 0.3f;
        itemSize = Help.ScreenSize * 0.8f;
        // itemSize is reused for the touch collider: 80% of the screen wide and 5.5 steps tall. A
        // step of 130 gives a collider 715 high.
        itemSize.y = scroll.DistanceStep * 5.5f;
        scroll.ColliderSize = itemSize;
        scroll.AddChilds(itemCollection.ToArray());
        scroll.Load();
    }
}
