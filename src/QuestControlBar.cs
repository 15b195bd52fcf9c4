/*
 * Draws the quest progress bar: three star slots filled up to the completed-quest count, a chest
 * with its shadow at the right end, and a timer under the chest showing QuestManager's overall
 * time left. The owner must call Load(Vector2), which sets the size before the base load.
 * SetStarsCount fades stars in or out and restores a used chest when the count drops below three.
 * OpenChest plays the reward sequence and passes its callback to a splash that flies toward the
 * coins display.
 */
using UnityEngine;
using Alpha;

public class QuestControlBar : KGUI
{
	/// <summary>
	/// Visible mirrors the star's last set state, so repeated calls can be skipped.
	/// </summary>
	private class Star
	{
		public bool Visible;
		public KSprite Slot;
		public KSprite Body;
		public KSprite Shadow;
	}

	private KSprite _chest;
	private KSprite _chestShadow;
	private KText _timer;
	private Star[] _stars = new Star[3];
	/// <summary>
	/// -1 never equals a real count, so the first SetStarsCount always applies.
	/// </summary>
	private int _starsCount = -1;

	public override void Load()
	{
		// Only Load(Vector2) is supported, because the size must be set first.
		throw new System.NotSupportedException();
	}

	public void Load(Vector2 size)
	{
		_size = size;

		base.Load();

		_chest = new GameObject("chest").AddComponent< KSprite >();
		_chest.transform.parent = transform;
		_chest.transform.localPosition = new Vector3(_size.x * 0.5f - 60, 0, -0.2f);
		_chest.Load("Atlases/Gameplay/Gameplay", "QuestChest");

		_chestShadow = new GameObject("chestShadow").AddComponent< KSprite >();
		_chestShadow.transform.parent = transform;
		_chestShadow.transform.localPosition = Help.Translate(_chest.transform.localPosition, 22, -18f, 0.1f);
		_chestShadow.Load("Atlases/Gameplay/Gameplay", "QuestChestShadow");

		int count = _stars.Length;
		Vector3 pos = new Vector3(-_size.x * 0.5f + 60, 0, -0.1f);
		// Stars are spread evenly from 60 in from the left edge to 180 short of the right; for
		// width 450, x starts at -165 and dx = (225 - 180 + 165) / 2 = 105, giving -165, -60 and
		// 45, while the chest sits at 165.
		float dx = (_size.x * 0.5f - 180 - pos.x) / (count - 1);
		
		for(int i = 0; i < count; i++)
		{
			Star star = new Star();

			// Stars start visible, matching the freshly loaded sprites.
			star.Visible = true;

			star.Slot = new GameObject("slot").AddComponent< KSprite >();
			star.Slot.transform.parent = transform;
			star.Slot.transform.localPosition = pos;
			star.Slot.Load("Atlases/Gameplay/Gameplay", "QuestStarSlot");

			star.Shadow = new GameObject("shadow").AddComponent< KSprite >();
			star.Shadow.transform.parent = transform;
			star.Shadow.transform.localPosition = Help.Translate(pos, 14, -16, -0.1f);
			star.Shadow.Load("Atlases/Gameplay/Gameplay", "QuestStarShadow");
			
			star.Body = new GameObject("body").AddComponent< KSprite >();
			star.Body.transform.parent = transform;
			star.Body.transform.localPosition = Help.Translate(pos, 0, 0, -0.2f);
			star.Body.Load("Atlases/Gameplay/Gameplay", "QuestStar");

			pos.x += dx;
			
			_stars[i] = star;
		}

		_timer = new GameObject("timer").AddComponent< KText >();
		_timer.transform.parent= transform;
		_timer.transform.localPosition = Help.Translate(_chest.transform.localPosition, 0, -75, -4);
		_timer.FontPath = "Fonts/Rodchenko";
		_timer.FontSize = 20;
		_timer.Color = Color.white;

		UpdateValues();
	}



	public void UpdateValues()
	{
		_timer.Text = QuestManager.Instance.OverallTimeLeftString();
	}

	public void SetStarsCount(int count, bool animate = true)
	{
		if(_starsCount == count)
			return;
		_starsCount = count;

		// A count below three means the chest is not yet earned, so any opened, scaled or faded
		// chest is restored.
		if(_starsCount < _stars.Length)
			ResetChest();
		
		// For example, count 2 shows stars 0 and 1 and hides star 2.
		for(int i = 0; i < _stars.Length; i++)
			SetStarVisible(i, i < _starsCount, animate);
	}

	public void SetChestVisible(bool visible)
	{
		// The chest is hidden by making it transparent rather than deactivating it, while the
		// timer is deactivated.
		_chest.Color = visible ? Color.white : Palette.WhiteTransparent;
		_chestShadow.Color = visible ? Color.white : Palette.WhiteTransparent;
		_timer.gameObject.SetActive(visible);
	}

	public void ResetChest()
	{
		_chest.StopAllActions();
		_chest.Scale = new Vector3(1, 1, 1);
		_chest.Rotation = Vector3.zero;
		SetChestVisible(true);
	}
	
	public void OpenChest(int reward, System.Action callback = null)
	{
		var splash = new GameObject("splash").AddComponent< QuestControlSplash >();
		// The splash is placed at screen center, 5 units in front of the bar.
		splash.transform.position = Help.Translate(Help.ScreenCenter, 0, 0, transform.position.z - 5);
		splash.Load(reward);

		SoundManager.Instance.PlaySfx("Audio/SFX/mission_accomplished", false);

		// The chest pops to 1.5 and bounces back, shakes between +3 and -3, then +5 and -5, shows
		// the splash, and finally grows to 6 while fading out.
		Vector3 od1 = new Vector3(0, 0, 3);
		Vector3 od2 = new Vector3(0, 0, 5);
		_chest.RunAction(
			new ActionSequence(
				new ActionEaseExponentialOut(
					new ActionScaleTo(1.5f, 0.2f)),
				new ActionEaseBounceOut(
					new ActionScaleTo(1, 0.3f)),
				new ActionDelay(0.2f),
				new ActionRotateTo(od1, 0.01f),
				new ActionDelay(0.1f),
				new ActionRotateTo(-od1, 0.01f),
				new ActionDelay(0.05f),
				new ActionRotateTo(od1, 0.01f),
				new ActionDelay(0.05f),
				new ActionRotateTo(-od1, 0.01f),
				new ActionDelay(0.05f),
				new ActionRotateTo(od1, 0.01f),
				new ActionDelay(0.05f),
				new ActionRotateTo(-od1, 0.01f),
				new ActionDelay(0.05f),
				new ActionRotateTo(od2, 0.01f),
				new ActionDelay(0.05f),
				new ActionRotateTo(-od2, 0.01f),
				new ActionDelay(0.05f),
				new ActionRotateTo(od2, 0.01f),
				new ActionDelay(0.05f),
				new ActionRotateTo(-od2, 0.01f),
				new ActionDelay(0.05f),
				new ActionCallFunc((t) =>
					{
						ShowSplash(splash, callback);
					}),
				new ActionUnion(				
					new ActionScaleTo(6, 0.5f),
					new ActionOpacityTo(0, 0.5f),
					new ActionRotateTo(od2 * 2, 0.5f))));

		_chest.RunAction(
			new ActionSequence(
				new ActionDelay(0.6f),
				new ActionScaleTo(1.2f, 0.7f)));

		_chestShadow.RunAction(
			new ActionSequence(
				new ActionDelay(0.6f),
				new ActionOpacityTo(0, 1.0f)));
		
		_timer.gameObject.SetActive(false);		
	}
	
	private void ShowSplash(QuestControlSplash splash, System.Action callback)
	{
		// The splash flies to the coins display when gameplay exists; otherwise to half the screen
		// width at full screen height.
		Vector3 target = Help.ScreenSize;
		if(Gameplay.Instance != null)
			target = Gameplay.Instance.CoinsPosition;
		else
			target.x *= 0.5f;
		
		splash.Show(_chest.transform.position, target, callback);
	}

	private void SetStarVisible(int idx, bool visible, bool animate = true)
	{
		var star = _stars[idx];
		// An unchanged state is skipped, so running animations are not restarted.
		if(visible == star.Visible)
			return;
		star.Visible = visible;

		star.Body.StopAllActions();
		star.Shadow.StopAllActions();
		if(animate)
		{
			// Showing eases the body to full opacity at scale 1; hiding fades it out while it
			// grows to 2.
			star.Body.RunAction(
				new ActionEaseElasticOut(
					new ActionUnion(
						new ActionOpacityTo(visible ? 1 : 0, 0.5f),
						new ActionScaleTo(visible ? 1 : 2, 0.5f)),
					(float)System.Math.PI / 4f));

			star.Shadow.RunAction(
				new ActionEaseElasticOut(
					new ActionOpacityTo(visible ? 1 : 0, 0.5f),
					(float)System.Math.PI / 4f));
		}
		else
		{
			// Without animation only opacity changes, and scale is left as it is.
			star.Body.Color = star.Body.Color.SetOpacity(visible ? 1 : 0);
			star.Shadow.Color = star.Shadow.Color.SetOpacity(visible ? 1 : 0);
		}
	}
}
