/*
 * Builds and animates a small card showing a friend's picture and a turn count, with a crown for
 * the leader. Load uses either a given texture or, when none is given, a generated Avatar, then
 * lays out a background and the number beneath and tints the card for the leader. AnimateIn flips
 * the card in and, for the leader only, then drops a crown above whichever picture Load created.
 */
using UnityEngine;
using System;

public class FriendControl : KSprite
{
	public int Turns = 0;

	private SpriteRenderer _icon;
	private Avatar _avatar;
	private KText _turns;
    private bool _leader = false;

	private KSprite _crown;

    /// <summary>
    /// Only the parameterized Load is usable.
    /// </summary>
    public override void Load()
	{
		throw new NotSupportedException("Loading FriendControl without parameters doesn't supported!");
	}

	public void Load(Texture2D avatar, int turns, bool player = false, bool leader = false)
	{
		// Turn counts of zero or below are shown as 1.
		if (turns <= 0)
			turns = 1;

		Turns = turns;
        _leader = leader;

		// Moves the card 0.2 toward the camera before anything else is built.
		transform.Translate(0f, 0f, -0.2f);

		Load("Atlases/Gameplay/Gameplay", "Friend");

        if (avatar != null)
        {
            _icon = new GameObject("Avatar").AddComponent<SpriteRenderer>();
            _icon.transform.parent = transform;
            _icon.transform.localPosition = new Vector3(0f, 29f, 0.1f);
            // The sprite covers the whole texture with a centered pivot.
            _icon.sprite = UnityEngine.Sprite.Create(avatar, new Rect(0f, 0f, avatar.width, avatar.height), new Vector2(.5f, .5f));
        }
        else
        {
            _avatar = new GameObject("Avatar").AddComponent<Avatar>();
            // The player's avatar is loaded with -1 for every argument, and anyone else gets a
            // random one.
            if(player)
				_avatar.Load(-1, -1, -1, -1);
			else
                _avatar.LoadRandom();
            _avatar.transform.parent = transform;
            _avatar.transform.localPosition = new Vector3(0f, 29f, -1f);
            _avatar.transform.localScale = new Vector3(0.45f, 0.45f, 0.45f);
        }

        RectMesh back = new GameObject("Back").AddComponent<RectMesh>();
        back.Build(new Vector2(100f, 100f), new Color32(236, 221, 221, 255));
        back.transform.parent = transform;
        // The 100-unit square sits at z 1.1, behind the picture.
        back.transform.localPosition = new Vector3(-2f, 29f, 1.1f);

		_turns = new GameObject("Turns").AddComponent<KText>();
		_turns.transform.parent = transform;
		_turns.transform.localPosition = new Vector3(0f, -40f, -0.1f);
		_turns.FontPath = "Fonts/Rodchenko";
		_turns.FontSize = 36;
		_turns.Color = Color.black;
		_turns.Text = turns.ToString();
		_turns.Load();

        if (leader)
        {
            Color = Palette.Leader;
            _turns.Color = Palette.Red;
        }
	}

	public void AnimateIn(float delay)
	{
		// The crown is added only after the flip finishes, and only for leaders.
		Animations.VerticalFlipIn(this, delay, () =>
		{
			if (!_leader)
				return;

			_crown = new GameObject("Crown").AddComponent<KSprite>();
			_crown.transform.parent = transform;
			_crown.Load("Atlases/Gameplay/Gameplay", "FriendCrown");
			// Stays hidden during the 1 s delay.
			_crown.GetComponent<Renderer>().enabled = false;
			_crown.ActionsLocalMode = true;

            _crown.RunAction(new Alpha.ActionSequence(new Alpha.ActionDelay(1f),
			                                          new Alpha.ActionCallFunc(fu =>
			{
				// Uses the generated avatar when one exists, otherwise the texture sprite. The
				// crown appears 0.1 behind it and rises 70 units over 0.3 s. It then moves 5
				// toward the camera and bounces down 25, settling 45 above the picture.
				_crown.GetComponent<Renderer>().enabled = true;
				Transform av = _avatar == null ? _icon.transform : _avatar.transform;
				_crown.transform.position = av.position + new Vector3(0f, 0f, 0.1f);
			}),
                                                          new Alpha.ActionEaseExponentialOut(new Alpha.ActionPositionBy(new Vector3(0f, 70f, 0), 0.3f)),
			                                              new Alpha.ActionCallFunc(fu => _crown.transform.Translate(0,0, -5f)),
                                                          new Alpha.ActionEaseBounceOut(new Alpha.ActionPositionBy(new Vector3(0f, -25f, 0), 0.3f))));
		});
	}
}
