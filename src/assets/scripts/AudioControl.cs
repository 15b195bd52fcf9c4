/*
 * Builds a settings widget with two toggle buttons, one muting sound effects and one muting music,
 * placed mirrored about the widget's origin. Create makes the GameObject and stores the spacing,
 * and Load must run next to build both buttons. Each press flips the matching mute flag on
 * SoundManager, and a button starts Checked when its sound is already muted. SortingOrder and
 * Layer pass their values down to both buttons, while UpdateText and HideText need Load to have
 * run first.
 */
using UnityEngine;

public class AudioControl : KGUI
{
	
	private SettingsButton _sfxButton;
	private SettingsButton _musicButton;
	
	public float Space = -1;
	
	/// <summary>
	/// A negative space leaves Space below zero so that Load picks a default from the screen width.
	/// </summary>
	public static AudioControl Create(float space = -1)
	{
		AudioControl retVal = new GameObject("AudioControl").AddComponent<AudioControl>();
		
		retVal.Space = space;
		
		return retVal;
	}
	
	public override void Load ()
	{
		base.Load ();
		
		// For example, a Help.ScreenCenter.x of 400 gives a Space of 240, which puts the buttons
		// at x -120 and 120.
		if(Space < 0)
		{
			Space = Help.ScreenCenter.x * 0.6f;
		}
		
		//SFX
		_sfxButton = new GameObject("SFX").AddComponent<SettingsButton>();
		_sfxButton.transform.parent = transform;
		_sfxButton.transform.localPosition = new Vector3(-Space * 0.5f, 0, 0);
		_sfxButton.CollectionPath = "Atlases/MainMenu/MainMenu";
		_sfxButton.NormalSpritePath = "Sfx";
		_sfxButton.NormalColor = Color.white;
		_sfxButton.PressedColor = Color.white;
		_sfxButton.FontPath = "Fonts/MyriadPro";
		_sfxButton.FontSize = 30;
		_sfxButton.Text = LangLibrary.GetText("Settings.SFX");
		_sfxButton.Load();
		// Moves the caption 65 units down so it sits beneath the button.
		_sfxButton.Label.transform.Translate(0, -65, 0);
		
		_sfxButton.OnPressed += delegate(object sender, System.EventArgs e) {
			SoundManager.Instance.MuteSfx = !SoundManager.Instance.MuteSfx;
		};
		
		// The starting state mirrors the current mute flag, so Checked means muted.
		if( SoundManager.Instance.MuteSfx )
		{
			_sfxButton.State = SettingsButton.SettingsButtonStates.Checked;
		}
		
		//Music
		_musicButton = new GameObject("Music").AddComponent<SettingsButton>();
		_musicButton.transform.parent = transform;
		_musicButton.transform.localPosition = new Vector3(Space * 0.5f, 0, 0);
		_musicButton.CollectionPath = "Atlases/MainMenu/MainMenu";
		_musicButton.NormalSpritePath = "Music";
		_musicButton.NormalColor = Color.white;
		_musicButton.PressedColor = Color.white;
		_musicButton.FontPath = "Fonts/MyriadPro";
		_musicButton.FontSize = 30;
		_musicButton.Text = LangLibrary.GetText("Settings.BGM");
		_musicButton.Load();
		_musicButton.Label.transform.Translate(0, -65, 0);
		
		_musicButton.OnPressed += delegate(object sender, System.EventArgs e) {
			SoundManager.Instance.MuteMusic = !SoundManager.Instance.MuteMusic;
		};
		
		if( SoundManager.Instance.MuteMusic )
		{
			_musicButton.State = SettingsButton.SettingsButtonStates.Checked;
		}
		
		// The widget's size is taken from the SFX button alone.
		_size = _sfxButton.Size;
	}
	
	public void UpdateText() {
		_sfxButton.Text = LangLibrary.GetText("Settings.SFX");
		_musicButton.Text = LangLibrary.GetText("Settings.BGM");
	}
	
	public override int SortingOrder {
		get {
			return base.SortingOrder;
		}
		set {
			base.SortingOrder = value;
			
			// The null checks let these setters run before Load has created the buttons.
			if( _sfxButton != null )
			{
				_sfxButton.SortingOrder = value;
			}
			
			if(_musicButton != null)
			{
				_musicButton.SortingOrder = value;
			}
		}
	}
	
	public override int Layer {
		get {
			return base.Layer;
		}
		set {
			base.Layer = value;
			
			if( _sfxButton != null )
			{
				_sfxButton.Layer = value;
			}
			
			if(_musicButton != null)
			{
				_musicButton.Layer = value;
			}
		}
	}
	
	/// <summary>
	/// This dereferences both buttons, so call it only after Load.
	/// </summary>
	public void HideText() {
		_sfxButton.TextVisible = false;
        _musicButton.TextVisible = false;
	}
}
