/*
 * Builds and shows a celebration dialog: a tinted, sliced background holding a vertical stack of
 * art, title, body text and a share button, with a close button in its corner. Show creates the
 * GameObject, runs Load, and then attaches the optional close callback. Pressing share hides the
 * close button and sets the share button to waiting. It then captures the world view around the
 * art and text, and once the texture arrives it passes the title and texture to ShareUtil and
 * restores both buttons. AnimateIn scales the background in and then spawns confetti above the
 * art; OnDestroy only moves that confetti to layer 0.
 */
using UnityEngine;
using System;
using Alpha;
using uxLib.Social;

public class WorldDominationDialog : BaseAnimationDialog {
	public const int TOP_BOTTON_MARGIN = 20;
	public const int LEFT_RIGHT_MARGIN = 16;

	protected StackPanel _panel;
	
	private KSlicedSprite _back;
	private KSpriteButton _close;
	
	private KSprite _art;
	private KText _title;
	private KText _text;
	private SocialButton _shareButton;

	private Rect _scrRect;
	private GameObject _confetti;
	
	public override Vector2 Size {
		get { return _back.Size; }
	}

	public static WorldDominationDialog Show(DialogHandler onClose = null) {
		var dialog = new GameObject("ShareWorldDomination").AddComponent<WorldDominationDialog>();
		
		dialog.Load();
		
		if(onClose != null) {
			dialog.OnCloseHandler += onClose;
		}
		
		return dialog;
	}
	
	public override void Load() {
		gameObject.layer = Dialog.LAYER;
		
		// Everything is sized from 90% of the screen width; the title wraps at 90% of that, and
		// the body text at 85%.
		float width = Help.ScreenSize.x * 0.9f;
		
		_back = new GameObject("Back").AddComponent<KSlicedSprite>();
		_back.transform.parent = transform;
		_back.gameObject.layer = Dialog.LAYER;
		_back.Color = Palette.Rate;
		_back.Load("Atlases/Dialogs/Dialogs", "RedBack");
		_back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
		
		_panel = new GameObject("Panel").AddComponent<StackPanel>();
		_panel.transform.parent = _back.transform;
		_panel.transform.localPosition = new Vector3(0, 0, -0.1f);
		_panel.Layer = Dialog.LAYER;
		_panel.Margin = TOP_BOTTON_MARGIN;
		_panel.Offset = 40;
		_panel.ZOffset = -0.02f;
		_panel.Load();

		_art = new GameObject("Art").AddComponent<KSprite>();
		_art.Load("Atlases/Dialogs/Dialogs", "WorldDomination");
		_panel.AddChild(_art);
		
		_title = new GameObject("Title").AddComponent<KText>();
		_title.FontPath = "Fonts/Rodchenko";
		_title.FontSize = 55;
		_title.Color = Color.white;
		_title.Text = LangLibrary.GetText("Domination.Title").ToUpper();
		_title.MaxWidth = width * 0.9f;
		_title.Load();
		_panel.AddChild(_title);
		
		
		_text = new GameObject("Text").AddComponent<KText>();
		_text.FontPath = "Fonts/MyriadPro";
		_text.FontSize = 30;
		_text.Color = Color.white;
		_text.Text = LangLibrary.GetText("Domination.Text");
		_text.MaxWidth = width * 0.85f;
		_text.Load();
		_panel.AddChild(_text);
		
		_shareButton = new GameObject("Share").AddComponent<SocialButton>();
		_shareButton.FontPath = "Fonts/MyriadPro";
		_shareButton.FontSize = 30;
		_shareButton.Text = LangLibrary.GetText("Result.Share");
		_shareButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		_shareButton.NormalSpritePath = "Rect";
		_shareButton.NormalColor = Palette.Facebook;
		_shareButton.Load();
		_shareButton.Size = DialogButton.SIZE;
		_shareButton.OnPressed += (sender, e) => {
			// The close button is hidden while the capture is pending, so the dialog cannot be
			// closed before the callback touches _close and _shareButton again.
			_close.gameObject.SetActive(false);
			_shareButton.Waiting = true;
			
			// The rectangle's top edge works out to the art's top minus 10, since y + height =
			// art.y + art.h/2 - 10; its bottom sits 30 below the text's lower edge.
			_scrRect = new Rect(
				Help.ScreenSize.x * 0.05f + 10, 
				_text.transform.position.y - _text.Size.y * 0.5f - 30, 
				Help.ScreenSize.x * 0.9f - 20, 
				_art.transform.position.y - _text.transform.position.y + (_art.Size.y - _text.Size.y) * 0.5f + 20);
			SceneController.Instance.TakeScreenshot(ViewType.World, _scrRect, tex => {
				ShareUtil.Instance.Share(_title.Text, tex);
				_shareButton.Waiting = false;
				_close.gameObject.SetActive(true);
			});
		};
		_panel.AddChild(_shareButton);
		
		_panel.transform.Translate(0,-10,0);
		_panel.Sort();
		
		// These hand-tuned offsets come after Sort, which positions the children, so they shift
		// the sorted layout instead of being replaced by it.
		_title.transform.Translate(0,20,0);
		_text.transform.Translate(0,20,0);
		
		// The background is the stacked content height minus 60 (+40 +50 -150).
		_back.Size = new Vector2(width, _panel.Size.y + 40 + 50 - 150);
		// The art also moves 1 unit toward negative z, ahead of the other children.
		_art.transform.Translate(0, -35, -1);
		_panel.transform.Translate(0, 60, 0);
		_shareButton.transform.Translate(0, 5, 0);
		
		//close button
		_close = new GameObject("CloseButton").AddComponent<KSpriteButton>();
		_close.transform.parent = _back.transform;
		_close.gameObject.layer = Dialog.LAYER;
		_close.CollectionPath = "Atlases/Gameplay/Gameplay";
		
		_close.NormalSpritePath = "CloseButton";
		_close.Load();
		_close.OnPressed += (sender, e) => {
			OnCloseHandler(DefaultCloseAnswer);
		};
		
		// This puts the close button at the background's top-right, inset 10 horizontally and 5
		// vertically by its own size.
		_close.transform.localPosition = new Vector3(width * 0.5f - 10 - _close.Size.x, _back.Size.y * 0.5f - 5 - _close.Size.y, -0.1f);
		
		// Runs last, because Size reads _back.Size, which is only final here.
		base.Load();
	}

	public override void AnimateIn() {
		_back.RunAction(
			new ActionSequence(
				new ActionEaseExponentialOut(
					new ActionScaleTo(1, 0.7f, Axes.All)
				),
				new ActionCallFunc((fu) => {
					// The confetti is only created once the scale-in has finished.
					_confetti = (GameObject) GameObject.Instantiate(Resources.Load<GameObject>("Particles/Confetti"));
					_confetti.transform.position = _art.transform.position + new Vector3(0, _art.Size.y * 0.5f - 100, 3);
					_confetti.SetLayer(8);
				}),
				new ActionDelay(0.5f),
				new ActionCallFunc((fu) => {
					// Half a second after spawning 3 units behind the art, the confetti jumps 25
					// units toward negative z.
					_confetti.transform.Translate(0, 0, -25);
				})
			)
		);

		base.AnimateIn();
	}

	protected override void OnDestroy() {
		if(_confetti != null) {
			_confetti.SetLayer(0);
		}

		base.OnDestroy();
	}
}
