/*
 * Builds the invade popup from a base dialog titled with the region's lowercased name. It restyles
 * the yes button, adds an army figure built from the region's total power onto the dialog
 * background, and adds a tinted close button.
 */
using System;
using UnityEngine;

public class InvadeRegionDialog : PopupDialog
{
    public static PopupDialog Show(Region region, DialogHandler callback = null)
    {
        PopupDialog dialog = Show(region.Name.ToLower(), LangLibrary.GetText("Invade.Text"), "Invade", callback,
            background: Palette.Invade);
        dialog.YesButton.Load(LangLibrary.GetText("Invade.Army"), color: Palette.MoneyGreen);
        dialog.YesButton.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/send_army");
        dialog.Sort();

        ArmyHero hero = new ArmyHero(false, region.TotalPower);
        hero.Active = false;
        ArmyHeroView view = new GameObject("Rival").AddComponent<ArmyHeroView>();
        // Parenting to Back makes the local position below relative to the dialog background.
        view.transform.parent = dialog.Back.transform;
        view.transform.localPosition = new Vector3(0, 260, -1.5f);
        view.Layer = Dialog.LAYER;
        view.SortingOrder = 1;
        view.Load(hero, region);
        view.HpText.transform.Translate(0, 0, -4);

        dialog.LoadCloseButton();
        dialog.CloseButton.NormalColor = Palette.Invade;
        dialog.CloseButton.Color = Palette.Invade;
        // The button sits 50 and 55 units inside the background's top-right corner; for example, a
        // 600 by 800 background gives (250, 345).
        dialog.CloseButton.transform.localPosition = new Vector3(dialog.Back.Size.x * 0.5f - 50, dialog.Back.Size.y * 0.5f - 55, -1.5f);

        return dialog;
    }
}
