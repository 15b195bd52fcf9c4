/*
 * Shows a black-market dialog page with a localized cancelled-transaction message and an OK button
 * that switches the dialog back to the goods page. Show and Hide fade the page by driving its
 * Color alpha. The Color setter passes that alpha on to the text and button, turning the
 * GameObject off at zero and back on above it. Load must run before Size or Color is set, since
 * both setters use the button and text that Load creates.
 */
using Alpha;
using System;
using UnityEngine;

internal class BlackMarketAlertPage : KGUI, IBlackMarketPage
{
    private KText _text;

    public KSlicedButton Button;

    public override void Load()
    {
        base.Load();

        this._text = new GameObject("Test").AddComponent<KText>();
        this._text.gameObject.layer = Dialog.LAYER;
        this._text.FontPath = "Fonts/MyriadPro";
        this._text.FontSize = 30;
        this._text.Color = Color.white;
        // The wrap width is taken from Size when Load runs, so later Size changes do not rewrap
        // the text.
        this._text.MaxWidth = this.Size.x * 0.9f;
        this._text.Text = LangLibrary.GetText("IAP.TransactionCanceled");
        this._text.Load();
        this._text.transform.parent = base.transform;
        this._text.transform.localPosition = new Vector3(0f, 50f, -0.1f);
        this.Button = new GameObject("BackButton").AddComponent<KSlicedButton>();
        // The disabled and normal colours are the same, so the button does not change look while
        // Hide disables it.
        this.Button.DisabledColor = Color.green;
        this.Button.NormalColor = Color.green;
        this.Button.TextColor = Color.black;
        this.Button.FontPath = "Fonts/Rodchenko";
        this.Button.Text = "OK";
        this.Button.CollectionPath = "Atlases/Gameplay/Gameplay";
        this.Button.NormalSpritePath = "Rect";
        this.Button.Load();
        this.Button.Size = new Vector2(300f, 80f);
        this.Button.transform.parent = base.transform;
        this.Button.transform.localScale = new Vector3(1f, 1f, 1f);
        this.Button.Layer = Dialog.LAYER;
        this.Button.OnPressed += delegate (object sender, EventArgs args)
        {
            BlackMarketDialog.Instance.SwitchTo(BlackMarketPages.Goods, null);
        };
    }

    public override Vector2 Size
    {
        get
        {
            return base.Size;
        }
        set
        {
            base.Size = value;
            // Pins the button 30 units above the bottom edge. With height 600 and button height
            // 80, y = (-600 + 80) / 2 + 30 = -230.
            this.Button.transform.localPosition = new Vector3(0f, (-this.Size.y + this.Button.Size.y) * 0.5f + 30f, -0.1f);
        }
    }

    /// <summary>
    /// Fades in with an elastic ease over 0.5 seconds. Only after the fade does it re-enable the
    /// button and BlackMarketDialog touches and run the callback. Without animation all of this
    /// happens at once.
    /// </summary>
    public void Show(bool animate = true, Action callback = null)
    {
        if (!animate)
        {
            this.Color = Help.SetOpacity(this.Color, 1f);
            this.Button.State = KButton.States.Normal;
            BlackMarketDialog.TouchEnabled = true;
            if (callback != null)
            {
                callback();
            }
            return;
        }
        RunAction(new ActionSequence(new ActionFiniteTime[] {
            new ActionEaseElasticOut(new ActionOpacityTo(1f, 0.5f), Mathf.PI / 4f), 
            new ActionCallFunc(delegate(IActionTarget target) {
                this.Button.State = KButton.States.Normal;
                BlackMarketDialog.TouchEnabled = true;
                if (callback != null) {
                    callback();
                }
            })
        }));
    }

    public void Hide(bool animate = true, Action callback = null)
    {
        // The button is disabled before any fade, so OK cannot be pressed while the page
        // disappears.
        this.Button.State = KButton.States.Disabled;
        if (!animate)
        {
            this.Color = Help.SetOpacity(this.Color, 0f);
            if (callback != null)
            {
                callback();
            }
            return;
        }
        RunAction(new ActionSequence(new ActionFiniteTime[] {
            new ActionEaseElasticIn(new ActionOpacityTo(0f, 0.5f), -Mathf.PI / 4f), 
            new ActionCallFunc(delegate(IActionTarget target) {
                if (callback != null) {
                    callback();
                }
            })
        }));
    }

    public override Color Color
    {
        get
        {
            return base.Color;
        }
        set
        {
            base.Color = value;
            this._text.Color = Help.SetOpacity(this._text.Color, value.a);
            this.Button.Color = Help.SetOpacity(this.Button.Color, value.a);
            // Exactly zero alpha deactivates the page, which is how a finished Hide removes it.
            // Any later non-zero alpha reactivates it.
            if (value.a == 0f)
            {
                base.gameObject.SetActive(false);
            }
            else if (!base.gameObject.activeSelf)
            {
                base.gameObject.SetActive(true);
            }
        }
    }
}
