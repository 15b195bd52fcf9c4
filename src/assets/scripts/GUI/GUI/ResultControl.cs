/*
 * Builds the end-of-game result screen. It records the session's bests on the player and pushes a
 * higher score to the social service. It then stacks a title, an avatar, three statistics, a
 * rating text, a row of four friend scores and three buttons in a vertical StackPanel. Turns and
 * regions share one row, placed by hand after the panel sorts. The buttons share a screenshot,
 * start a new game or return to the main menu; the last two may first show a video ad.
 */
using UnityEngine;
using Alpha;
using uxLib;
using uxLib.Ads;
using uxLib.Social;
using IFacebook;

public class ResultControl : KGUI, IBackCatcher
{
	StackPanel _panel;
	KText _title;
	KSprite _avatarBack;
	Avatar _avatar;
	ResultParameter _turns;
	ResultParameter _regions;
	ResultParameter _money;
	KText _mark;
	StackPanel _friends;
	SocialButton _shareButton;
	KSlicedButton _againButton;
	ContextButton _menuButton;
	
	Rect _scrRect;

	public ResultControl()
	{

	}
	
	public override void Load()
	{
		GameSession.Current.State = GameSession.States.Result;
		BackButtonHelper.Instance.Add(this);
		
		// Bests only grow: each stored value is replaced only when this session beats it. The
		// stored longest rule is then compared with the social user's score.
		if(Player.RealPlayer.BestInvasion < GameSession.Current.BestInvasion)
			Player.RealPlayer.BestInvasion = GameSession.Current.BestInvasion;			
		if(Player.RealPlayer.LongestRule < GameSession.Current.Turns)
			Player.RealPlayer.LongestRule = GameSession.Current.Turns;
		if(UnityFacebook.Instance.User != null && Player.RealPlayer.LongestRule > UnityFacebook.Instance.User.Score)
		{
			UnityFacebook.Instance.User.Score = Player.RealPlayer.LongestRule;
			UnityFacebook.Instance.SetScores();
		}
		UnityFacebook.Instance.PrepareLeaders();

		transform.Translate (Help.ScreenCenter.x,Help.ScreenCenter.y,-0.2f);
		
		_panel = gameObject.AddComponent<StackPanel>();
		_panel.Offset = 20;
		_panel.Load();
		
		_title = new GameObject("Title").AddComponent<KText>();
		_title.FontPath = "Fonts/MyriadPro";
		_title.FontSize = 30;
		_title.Color = Palette.AlmostBlack;
		_title.Text = LangLibrary.GetText("Result.Title");
		_title.Margin = new Vector2(0,40);
		_title.Load();
		_panel.AddChild(_title);
		
		_avatarBack = new GameObject("IconsBack").AddComponent<KSprite>();
		_avatarBack.Load("Atlases/Dialogs/Dialogs","AvatarBack");
		_avatarBack.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
		_panel.AddChild(_avatarBack);
		
		_avatar = new GameObject("Avatar").AddComponent<Avatar>();
		_avatar.transform.parent = _avatarBack.transform;
		_avatar.transform.localPosition = new Vector3(0,0,-0.1f);
		_avatar.Load();
		_avatar.transform.localScale = new Vector3(1f,1f,1f);
		
		_turns = new GameObject("Turns").AddComponent<ResultParameter>();
		_turns.Load("TurnsIconSmall",GameSession.Current.Turns.ToString(),Palette.DarkRed);
		_panel.AddChild(_turns);
		
		_regions = new GameObject("Regions").AddComponent<ResultParameter>();
		_regions.Load("RegionsIcon",string.Format("{0} / {1}",GameSession.Current.BestInvasion.ToString(),Regions.Instance.All.Length),Palette.DarkTeal);
		// Regions is parented under the same transform as turns without AddChild. It is therefore
		// not one of the panel's children and is positioned by hand after sorting.
		_regions.transform.parent = _turns.transform.parent;
		
		_money = new GameObject("Money").AddComponent<ResultParameter>();
		_money.Load("MoneyIcon",GameSession.Current.MoneySpend.ToString("N0",Help.MoneyFormat),Palette.AlmostBlack);
		_panel.AddChild(_money);
		
		_mark = new GameObject("Mark").AddComponent<KText>();
		_mark.Text = LangLibrary.GetText(GameSession.Current.Mark);
		_mark.Color = Palette.SoftGray;
		_mark.FontPath = "Fonts/MyriadPro";
		_mark.FontSize = 30;
		_mark.MaxWidth = (int)(Help.ScreenSize.x*0.8f);
		_mark.Load();
		_mark.Margin = new Vector2(0,40);
		_panel.AddChild(_mark);
		

		#region friends
		
		_friends = new GameObject("Friends").AddComponent<StackPanel>();
		_friends.Orientation = Orientation.Horizontal;
		_friends.Offset = 5;
		_friends.Margin = 10;
		_friends.Load();

		// Four slots are filled. Slots 0-2 come from the leaderboard. Slot 3 shows the current
		// user's own score, or this session's turns when there is no user, unless the user was
		// already found among the earlier leaders.
		var _havePlayer = false;
		var _leaders = UnityFacebook.Instance.Leaders;
		for(var i=0;i<4;i++)
		{
			var friend = new GameObject(i.ToString()).AddComponent<FriendControl>();
			if(i == 3 && !_havePlayer)
			{
				if(UnityFacebook.Instance.User != null)
				{
					if(UnityFacebook.Instance.User.Picture != null)
						friend.Load(UnityFacebook.Instance.User.Picture,UnityFacebook.Instance.User.Score,false,false);
					else
						friend.Load(null,UnityFacebook.Instance.User.Score,true,false);
				}
				else
				{
					friend.Load(null,GameSession.Current.Turns,true,i==0);
				}
			}
			else if(_leaders == null || _leaders.Count <= i)
			{
				// With no leader data for a slot, a score is invented. Slot 0 gets Turns*1.33+3,
				// and each later slot gets 90% of the previous slot's score, truncated: 30 turns
				// gives 42, then 37, then 33. This reads the previous slot by index, before Sort
				// runs.
				friend.Load(null,i==0 ? (int)(GameSession.Current.Turns*1.33f)+3 : (int)((_friends[i-1] as FriendControl).Turns*0.9f),false,i==0);
			}
			else
			{
				if(_leaders[i] == UnityFacebook.Instance.User)
					_havePlayer = true;
				friend.Load(_leaders[i].Picture,_leaders[i].Score,true,i==0);
			}
			_friends.AddChild(friend);
		}
		_friends.Sort();
		
		_panel.AddChild(_friends);
		
		#endregion
		
		_shareButton = new GameObject("Share").AddComponent<SocialButton>();
		_shareButton.FontPath = "Fonts/MyriadPro";
		_shareButton.FontSize = 30;
		_shareButton.Text = LangLibrary.GetText("Result.Share");
		_shareButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		_shareButton.NormalSpritePath = "Rect";
		_shareButton.NormalColor = Palette.Facebook;
		_shareButton.Load();
		_shareButton.Size = DialogButton.SIZE;
		_shareButton.OnPressed += (sender, args) =>
		{
			// Waiting keeps the button disabled until the screenshot callback clears it.
			_shareButton.Waiting = true;
			// With a rating text, the rectangle spans from the rating's bottom edge to the title's
			// top edge, inset 2 units at each side. Without it, the rectangle starts 20 units
			// below the money row and ends 10 units below the title's top.
			if(string.IsNullOrEmpty(LangLibrary.GetText(GameSession.Current.Mark)))
			{
				_scrRect = new Rect(2,_money.transform.position.y-_money.Size.y*0.5f-20,Help.ScreenSize.x-4,_title.transform.position.y-_money.transform.position.y +(_title.Size.y+_money.Size.y)*0.5f+10);
			}
			else
			{
				_scrRect = new Rect(2,_mark.transform.position.y-_mark.Size.y*0.5f,Help.ScreenSize.x-4,_title.transform.position.y-_mark.transform.position.y +(_title.Size.y+_mark.Size.y)*0.5f);
			}
			SceneController.Instance.TakeScreenshot(ViewType.World,_scrRect,tex => {
				int score = GameSession.Current.Turns;
				string str = string.Format(LangLibrary.GetNumeral(score,"Share.Result"),score);
				str = str + "\n" + uxAssembly.Instance.GetApplicationGlobalHTTPUrl();
				ShareUtil.Instance.Share(str,tex);
				_shareButton.Waiting = false;
			});

		};		
		_panel.AddChild(_shareButton);
		
		_againButton = new GameObject("AgainButton").AddComponent<KSlicedButton>();
		_againButton.NormalColor = Palette.Red;
		_againButton.TextColor = Color.black;
		_againButton.Text = LangLibrary.GetText("Result.Again");
		_againButton.FontPath = "Fonts/MyriadPro";
		_againButton.FontSize = 30;
		_againButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		_againButton.NormalSpritePath = "Rect";
		_againButton.NormalColor = Palette.MoneyGreen;
		_againButton.Load();
		_againButton.Size = DialogButton.SIZE;
		_againButton.OnPressed += (object sender, System.EventArgs e) =>
		{
			// After the end-session offer, a free build without the no-ads purchase plays a video
			// ad first. The restart happens in the ad's callback, whatever its result.
			Help.ShowEndSessionOffer(() => {
				if (uxAssembly.Instance.IsFree && !Player.RealPlayer.IsNoAdsPurchased)
				{
					AdHelper.ShowVideoAds(rs => {
						OnAgainButtonPressed();
					});
				}
				else
				{
					OnAgainButtonPressed();
				}
			});
		};		
		_panel.AddChild(_againButton);
		
		_menuButton = new GameObject("HomeButton").AddComponent<ContextButton>();
		_menuButton.Load("HomeIcon","Result.Menu");
		_menuButton.OnPressed += (object sender, System.EventArgs e) =>
		{
			Help.ShowEndSessionOffer(() => {
				if (uxAssembly.Instance.IsFree && !Player.RealPlayer.IsNoAdsPurchased)
				{
					AdHelper.ShowVideoAds(rs => {
						OnMenuButtonPressed();
					});
				}
				else
				{
					OnMenuButtonPressed();
				}
			});
		};		
		_panel.AddChild(_menuButton);
		
		// Sorting must come before the row layout below, because turns' position is only final
		// once the panel has arranged it.
		_panel.Sort();
		
		// Regions moves right from turns' sorted spot by half turns' width plus 20, and turns
		// moves left by half regions' width plus 20. This centres the pair on the old spot with a
		// 40-unit gap between them.
		_regions.transform.localPosition = _turns.transform.localPosition;
		_regions.transform.Translate(_turns.Size.x*0.5f+20,0,0);
		
		_turns.transform.Translate(_regions.Size.x*-0.5f-20,0,0);
		
		base.Load();
		
		AnimateIn();
		
		AppDelegate.SaveStates();

		Player.RealPlayer.Leaderboards.UpdateLeaderboard(
			uxAssembly.Instance.LeaderboardID_Turns,
			GameSession.Current.Turns);
		Player.RealPlayer.Synchronize();
	}
	

	
	void OnAgainButtonPressed()
	{
		// Locking first makes OnBackButtonPressed return null, so the back key cannot start a
		// second transition while the scene switches.
		IsLocked = true;
		Gameplay.Instance.transform.Translate(0,0,-10);
		QuestControl.Instance.ShowButton(true);
        Help.ResetGame(true);
		SceneTranslatorManager.Instance.SwitchScene("Gameplay",new VerticalSceneTranslator(0f));
	}
	
	void OnMenuButtonPressed()
	{
		IsLocked = true;
		SoundManager.Instance.PlayMusic("Audio/BGM/menu_theme");
		QuestControl.Instance.ShowButton(true);
		Help.ResetGame(lose : false);
		SceneTranslatorManager.Instance.SwitchScene("MainMenu",new VerticalSceneTranslator(0f));
	}
	
	void AnimateIn()
	{
		// Panel children flip in one after another in 0.1 s steps. Regions is not a panel child
		// and gets a fixed 0.3 s; the friend controls continue the same running delay after the
		// last panel child.
		float d = 0;
		for(int i=0;i<_panel.ChildsCount;i++)
		{
			float s = _panel[i].Scale.x;
			Animations.HorizontalFlipIn(_panel[i],d+=0.1f,null,s);
		}
		Animations.HorizontalFlipIn(_regions,0.3f,null,1f);
		for(int i=0;i<_friends.ChildsCount;i++)
		{
			(_friends[i] as FriendControl).AnimateIn(d+=0.1f);
		}
	}
	
	#region IBackCatcher implementation
	
	protected override void OnDestroy ()
	{
		BackButtonHelper.Instance.Free(this);
		
		base.OnDestroy ();
	}
	
	/// <summary>
	/// While unlocked, back calls OnAgainButtonPressed directly, without the end-session offer or
	/// ad step that the button uses.
	/// </summary>
	public System.Action OnBackButtonPressed
	{
		get
		{
			if(IsLocked)
				return null;
			return OnAgainButtonPressed;
		}
	}
	
	#endregion
}
