/*
 * Builds the auto-build button: a sliced blue rectangle with a localized label and a fan of five
 * card icons above it, and flips it in and out. Load places the cards. AnimateIn flips the button
 * in and then each card. AnimateOut flips the button away, collapses the cards and deactivates the
 * object, so the cards start collapsed on every AnimateIn.
 */
using System;
using Alpha;
using UnityEngine;

/// <summary>
/// Control button for auto build
/// </summary>
public class HandButton : KSlicedButton
{
    #region Constants
    private const int CardsCount = 5;
    /// <summary>
    /// The cards sit on a circle of radius ArrowRadius whose centre lies ArrowHeight below the
    /// button centre.
    /// </summary>
    private const float ArrowRadius = 200f;
    private const float ArrowHeight = 150f;
    private const float CardStep = -0.01f;
    #endregion

    #region Fields
    private KSprite[] _cards;
    #endregion

    #region Public methods

    /// <summary>
    /// Load HandButton
    /// </summary>
    public override void Load()
    {
        CollectionPath = "Atlases/Gameplay/Gameplay";
        NormalSpritePath = "Rect";
        NormalColor = Palette.ButtonsBlue;
        FontPath = "Fonts/MyriadPro";
        FontSize = 24;
        TextColor = Palette.AlmostBlack;
        Text = LangLibrary.GetText("Battle.AutoBuild");
        _cards = new KSprite[CardsCount];

        const float sumAngle = 7f;
        // Five cards starting at 76° and stepping 7° span 76° to 104°. The middle card, at 90°,
        // lands at (0, 200 - 150) = (0, 50) with rotation 0, and the outer ones tilt by ±14°.
        var angle = 76f;

        for (var i = 0; i < CardsCount; i++)
        {
            _cards[i] = new GameObject("icon" + i).AddComponent<KSprite>();
            _cards[i].transform.parent = transform;
            _cards[i].Load("Atlases/Gameplay/Gameplay", "CardIcon");
            // An x scale of 0 keeps each card invisible until AnimateIn flips it open.
            _cards[i].transform.localScale = new Vector3(0, 1, 1);

            var rad = angle * Mathf.Deg2Rad;
            // Each card sits 0.01 nearer in z than the previous one, from -0.01 to -0.05, so later
            // cards overlap earlier ones.
            var pos = new Vector3(Mathf.Cos(rad)*ArrowRadius, Mathf.Sin(rad)*ArrowRadius - ArrowHeight, (i + 1)*CardStep);
            var rotation = angle - 90;
            _cards[i].transform.localRotation = Quaternion.Euler(0, 0, rotation);
            _cards[i].transform.localPosition = pos;

            angle += sumAngle;
        }

        base.Load();

        // A z of -0.06 keeps the label in front of all five cards.
        Label.transform.localPosition = new Vector3(0, 0, (CardsCount + 1) * CardStep);
    }

    /// <summary>
    /// Animate button appear
    /// </summary>
    public void AnimateIn()
    {
        gameObject.SetActive(true);
        State = States.Normal;

        Action action = delegate
                            {
                                for (var i = 0; i < CardsCount; i++)
                                {
                                    // Cards open one after another, 0.05 s apart, and only once
                                    // the button itself has flipped in.
                                    Animations.VerticalFlipIn(_cards[i], 0.05f*i);
                                }
                            };
        Animations.HorizontalFlipIn(this, 0, action);
    }

    /// <summary>
    /// Animate buttont disappear
    /// </summary>
    public void AnimateOut()
    {
        Animations.HorizontalFlipOut(this, 0.25f, delegate
                                                                            {
                                                                                for (var i = 0; i < CardsCount; i++)
                                                                                {
                                                                                    _cards[i].transform.localScale = new Vector3(0, 1, 1);
                                                                                }
                                                                                gameObject.SetActive(false);
                                                                            });
    }

    #endregion
}
