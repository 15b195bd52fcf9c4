/*
 * Builds a full-screen reward splash: a dim backdrop, one coin sprite per reward point, the reward
 * amount and a localized completion caption. Load must run before Show, because Show animates the
 * coins that Load creates. Show flies each coin from a start point out to its random spot and then
 * passes it to Animations.FlyToBar toward the target point. Meanwhile the splash fades in, holds,
 * fades out, destroys its own GameObject and only then invokes the callback. The Color override
 * passes the splash's opacity down to the backdrop and both texts, so a single opacity action
 * fades them all together.
 */
using UnityEngine;
using Alpha;

public class QuestControlSplash : KGUI {
  RectMesh _back;
  KSprite[] _coins;
  KText _rewardValue;
  KText _rewardText;
  int _reward;
  
  #region Constructors
  
	public QuestControlSplash() {
	}
      
	public override void Load() {
    // With no argument the splash gets zero coins and displays "0".
    Load(0);
	}
  
  public void Load(int reward) {
    base.Load();
    
    _reward = reward;
    
    _back = new GameObject("back").AddComponent<RectMesh>();
    // The backdrop starts at alpha 0; the Color setter later gives it 80% of the splash's opacity.
    _back.Build(Help.TargetScreenSize, new Color32(50, 26, 80, 0));
    _back.transform.parent = transform;
    _back.transform.localPosition = Vector3.zero;
    
    // Coins stay 30 units inside each screen edge; a screen width of 1024 gives x in roughly ±482.
    int rndScreenWidth = (int)(Help.ScreenSize.x * 0.5f - 30);
    int rndScreenHeight = (int)(Help.ScreenSize.y * 0.5f - 30);
    _coins = new KSprite[_reward];
    for (int i = 0; i < _reward; i++) {
      KSprite coin = new GameObject("coin").AddComponent<KSprite>();
      coin.transform.parent = transform;
      coin.Load("Atlases/Gameplay/Gameplay", "CoinsIcon");
      coin.Color = Palette.WhiteTransparent;
      Vector3 rndPos;
      // Rejection sampling: a point is redrawn while it falls inside the central 400×200 box,
      // which keeps coins off the reward texts.
      do {       
        // A z of -1.1 places coins in front of the splash; Show uses the same offset for its from
        // and to points.
        rndPos = new Vector3(Help.Random.Next(-rndScreenWidth, rndScreenWidth), Help.Random.Next(-rndScreenHeight, rndScreenHeight), -1.1f);
      } while (rndPos.x > -200 && rndPos.x < 200 && rndPos.y > -100 && rndPos.y < 100);
      coin.transform.localPosition = rndPos;
      _coins[i] = coin;
    }
    
    _rewardValue = new GameObject("value").AddComponent<KText>();
    _rewardValue.transform.parent = transform;
    _rewardValue.transform.localPosition = new Vector3(0, 30, -0.1f);
    _rewardValue.FontPath = "Fonts/Rodchenko";
    _rewardValue.FontSize = 80;
    // Starts fully transparent and becomes visible only through the Color setter.
    _rewardValue.Color = Palette.LightGold.SetOpacity(0);
    _rewardValue.Text = _reward.ToString();
    
    _rewardText = new GameObject("value").AddComponent<KText>();
    _rewardText.transform.parent = transform;
    _rewardText.transform.localPosition = new Vector3(0, -40, -0.1f);
    _rewardText.FontPath = "Fonts/Rodchenko";
    _rewardText.FontSize = 30;
    _rewardText.Color = Palette.WhiteTransparent;
    _rewardText.Text = LangLibrary.GetText("QuestControl.QuestCompleted").ToUpper();   
  }
  
  #endregion

  public void Show(Vector3 from, Vector3 to, System.Action callback)
  {
    // The start and end points take the splash depth minus 1.1, so flying coins stay on the same
    // depth as in Load.
    Vector3 pos = transform.position;
    from.z = pos.z - 1.1f;
    to.z = from.z;
    
    for (int i = 0; i < _coins.Length; i++) {
      KSprite coin = _coins[i];
      // The coin's destination is the random spot assigned in Load, read before the coin is moved
      // to the start point.
      Vector3 target = coin.transform.position;
      // Staggers the hand-off to FlyToBar: coin 0 waits 0.5 s and coin 10 waits 0.6 s.
      float delay = 0.5f + i * 0.01f;
      coin.transform.position = from;
      coin.ActionsLocalMode = false;
      coin.RunAction(
        new ActionSequence(
          new ActionEaseExponentialOut(
            new ActionUnion(
              new ActionOpacityTo(1, 0.2f),
              new ActionPositionTo(target, 0.5f)
              )
            ),
          new ActionCallFunc(fu => Animations.FlyToBar(coin, to, delay))
          )
        );
    }
    
    // Resets to transparent so the fade-in starts at 0; through the override this also hides the
    // backdrop and texts.
    Color = Palette.WhiteTransparent;
    
    // Timeline: 0.5 s fade-in, a hold of 0.7 s plus 0.01 s per coin (0.9 s for 20 coins), a 0.5 s
    // fade-out, destruction, then the callback.
    RunAction(
      new ActionSequence(
        new ActionEaseExponentialOut(
          new ActionOpacityTo(1, 0.5f)
          ),
        new ActionDelay(0.7f + _reward * 0.01f),
        new ActionEaseExponentialIn(
          new ActionOpacityTo(0, 0.5f)
          ),
        new ActionDestroy(gameObject),
        new ActionCallFunc(t => 
          {
            // The callback is optional.
            if(callback != null) {
              callback();
            }
          })
        )
      );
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
      // The backdrop is capped at 80% of the splash alpha: 1 gives 0.8 and 0.5 gives 0.4.
      _back.Color = _back.Color.SetOpacity(value.a * 0.8f);
      _rewardText.Color = _rewardText.Color.SetOpacity(value.a);
      _rewardValue.Color = _rewardValue.Color.SetOpacity(value.a);
    }
  }  
}
