/*
 * Lays out a hand as a fan of cards on the rim of a large invisible wheel whose hub sits RADIUS
 * below the hand, and lets the user scroll the fan sideways with a pan gesture that carries on
 * with decaying momentum. AddCard and RemoveCard keep Cards ordered by screen x and call Sort,
 * which computes each card's angle and animates the card to its place on the wheel. Scroll rotates
 * the wheel itself. SetMode switches between battle and management looks; the management look adds
 * an auto-build button that is shown only while the hand is empty.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Alpha;
using static Alpha.Player;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;

public class ArmyHandView : KGUI {

	const float RADIUS = 1800;

	public const float CARDS_SCALE = .85f;

	public List<CardView> Cards;

	public Action OnAutoBuild;


	/// <summary>
	/// Half-extents of the drop area around the hand: half the target screen width across and 150
	/// units up and down; the collider is twice this.
	/// </summary>
	Vector2 _catchZone;

	GameObject _wheel;

	KSprite _topBack, _bottomBack;


	HandButton _auto;

	Coroutine _momentum;

	/// <summary>
	/// Angle in degrees of the first card on the wheel, and the total spread; Sort recomputes both
	/// from the card count.
	/// </summary>
	float _startAngle = 90;
	float _maxAngle = 0;

	bool _manageMode = false;


	public ArmyHandView() : base() {}

	public override void Load() {
		throw new NotSupportedException("ArmyHandView: Loading without parameters doesn't supported!");
	}

	public void Load(CardsCollection cards) {
		_catchZone = new Vector2(Help.TargetScreenSize.x * .5f, 150);

		_wheel = new GameObject("CardsWheel");
		_wheel.transform.parent = transform;
		_wheel.transform.localPosition = new Vector3(0, -RADIUS, 0);

		gameObject.AddComponent<MeshRenderer>();
		BoxCollider2D col = gameObject.AddComponent<BoxCollider2D>();
		col.size = _catchZone * 2;

		var pan = gameObject.AddComponent<SimplePanGesture>();
		pan.StateChanged += (sender, e) => {
			switch(pan.State) {
				case Gesture.GestureState.Began:
					if(_momentum != null) {
						StopCoroutine(_momentum);
					}
					break;
				case Gesture.GestureState.Changed:
					Scroll(pan.LocalDeltaPosition.x);
					break;
				case Gesture.GestureState.Ended:
					if(_momentum != null) {
						StopCoroutine(_momentum);
					}
					// Launch speed is the last frame's horizontal delta divided by the frame time,
					// in units per second.
					_momentum = StartCoroutine(Momentum(pan.LocalDeltaPosition.x / Time.deltaTime));
					break;
			}
		};


		Cards = new List<CardView>();

		for(int i = 0; i < cards.Count; i++) {
			CardView cv = cards[i].CreateView(false, true, 0, false, true);
			// Cards in a hand that isn't the player's are hidden.
			if(!cards.Army.IsPlayer) cv.Hide();
			AddCard(cv);
		}

		base.Load();
	}

	public void SetMode(bool battle = true) {
		_manageMode = !battle;
		if(_topBack == null) {
			_topBack = new GameObject("TopBack").AddComponent<KSprite>();
			_topBack.transform.parent = transform;
			_topBack.transform.localPosition = new Vector3(0, 77, .1f);
			_topBack.Load("Atlases/Gameplay/Gameplay", "HandTop");
		}

		if(battle) {
			Color col = Palette.Red;
			col.a = 0;
			_topBack.Color = col;

			if(_bottomBack != null) {
				Destroy(_bottomBack.gameObject);
				_bottomBack = null;
			}
			if(_auto != null) {
				Destroy(_auto.gameObject);
				_auto = null;
			}
		} else {
			_topBack.Color = Palette.WhiteTransparent;

			if(_bottomBack == null) {
				_bottomBack = new GameObject("BottomBack").AddComponent<KSprite>();
				_bottomBack.transform.parent = transform;
				_bottomBack.transform.localPosition = new Vector3(0, -120, .1f);
				_bottomBack.Color = _topBack.Color;
				_bottomBack.Load("Atlases/Gameplay/Gameplay", "HandBottom");
			}

			// No auto-build button is made while the war tutorial is on.
			if(_auto == null && !RealPlayer.WarTutorialEnabled) {
				_auto = new GameObject("Auto").AddComponent<HandButton>();
				_auto.transform.parent = transform;
				_auto.transform.localPosition = new Vector3(0, -5, -.1f);
				_auto.Load();
				_auto.Size = new Vector2(_auto.Label.Size.x + 80, 76);
				_auto.OnPressed += (object sender, EventArgs e) => {
					_auto.AnimateOut();
					if(OnAutoBuild != null) OnAutoBuild();
				};
			}
		}
	}

	/// <summary>
	/// Accepts a card only if its world position lies within _catchZone of the hand's center; on
	/// success it also eases the card to full scale in management mode or to CARDS_SCALE in battle.
	/// </summary>
	public bool CanAddCard(CardView card) {
		if(Math.Abs(transform.position.x - card.transform.position.x) > _catchZone.x ||
			Math.Abs(transform.position.y - card.transform.position.y) > _catchZone.y) return false;
		card.RunAction(new ActionEaseExponentialOut(new ActionScaleTo(_manageMode ? 1 : CARDS_SCALE, .2f)));
		return true;
	}

	public void RemoveCard(CardView card) {
		Cards.Remove(card);
		Sort();

		// An empty hand in management mode brings the auto-build button back; AddCard hides it
		// again.
		if(_manageMode && Cards.Count == 0 && _auto != null) _auto.AnimateIn();
	}

	public void SetCardsTapHandler(CardInputHandler onTap) {
		for(int i = 0; i < Cards.Count; i++) {
			Cards[i].OnTap = onTap;
		}
	}

	public void SetCardsDragHandler(CardInputHandler onDrag) {
		for(int i = 0; i < Cards.Count; i++) {
			Cards[i].OnDrag = onDrag;
		}
	}

	public void SetCardsDropHandler(CardInputHandler onDrop) {
		for(int i = 0; i < Cards.Count; i++) {
			Cards[i].OnDrop = onDrop;
		}
	}

	/// <summary>
	/// Places the card before the first card that lies to its right on screen, or at forceInsert
	/// when that is given. Returns the insertion index, or -1 when the card went to the end,
	/// including when it is the only card.
	/// </summary>
	public int AddCard(CardView card, int forceInsert = -1) {
		if(_manageMode && Cards.Count == 0 && _auto != null) {
			_auto.StopAllActions();
			_auto.AnimateOut();
		}

		// Parented to the wheel so that Scroll's wheel rotation carries it along.
		card.transform.parent = _wheel.transform;

		if(Cards.Count == 0) {
			Cards.Add(card);
			Sort();

			return -1;
		}

		if(forceInsert >= 0){
			Cards.Insert(forceInsert, card);
			Sort();

			return forceInsert;
		}

		if(card.transform.position.x < Cards[0].transform.position.x) {
			Cards.Insert(0, card);
			Sort();

			return 0;
		}

		for(int i = 0; i < Cards.Count; i++) {
			if(card.transform.position.x < Cards[i].transform.position.x) {
				Cards.Insert(i, card);
				Sort();

				return i;
			}
		}

		Cards.Add(card);
		Sort();

		return -1;
	}

	public void Sort() {

		if(Cards.Count < 2) {
			_startAngle = 90;
			_maxAngle = 0;
		} else {
			// The spread grows with hand size: 5 cards give start 95 and spread 10, so the gap is
			// -2.5 and the angles are 95, 92.5, 90, 87.5 and 85, symmetric around 90, straight
			// above the hub at the hand's center. With one card the gap divides zero by zero, but
			// it is only added after that single card is placed.
			_startAngle = 90 + Cards.Count;
			_maxAngle = Cards.Count * 2;
		}

		// Below 8 cards the wheel snaps back to the hand's rotation, dropping any scroll; larger
		// hands keep their scrolled offset.
		if(Cards.Count < 8) _wheel.transform.localRotation = Quaternion.Euler(0, 0, transform.localRotation.eulerAngles.z);

		float baseWheelAngle = _wheel.transform.localRotation.eulerAngles.z;
		float gap = -_maxAngle / (Cards.Count - 1);
		float angle = _startAngle;
		for(int i = 0; i < Cards.Count; i++) {
			float rad = (angle + baseWheelAngle) * Mathf.Deg2Rad;
			Vector3 pos = new Vector3(Mathf.Cos(rad) * RADIUS, Mathf.Sin(rad) * RADIUS, (i + 1) * -.2f);
			// Card tilt is the wheel angle plus the card's offset from 90, so each card leans
			// along the rim.
			rad = baseWheelAngle + angle - 90;
			Vector3 loc = Cards[i].transform.localPosition;
			// Each card gets a lower z at once, (i+1) * -0.2, so overlap follows list order while
			// position and rotation animate over 0.2 s.
			loc.z = pos.z;
			Cards[i].transform.localPosition = loc;
			Cards[i].RunAction(new ActionEaseExponentialOut(new ActionUnion(
				new ActionRotateTo(new Vector3(0, 0, rad), .2f),
				new ActionPositionTo(_wheel.transform.position + pos, .2f)
			)));
			angle += gap;
		}
	}

	bool Scroll(float delta) {
		if(Cards.Count == 0) return false;

		// Dragging right stops once the first card is more than 100 units right of the screen's
		// left edge; dragging left stops once the last card is more than 100 units left of the
		// right edge. Returns false when blocked.
		if(delta > 0 && Cards[0].transform.position.x > Help.TargetScreenZero.x + 100) return false;

		if(delta < 0 && Cards[Cards.Count - 1].transform.position.x < Help.TargetScreenMax.x - 100) return false;

		// 0.03 degrees per unit of drag, so a 100-unit drag turns the wheel 3 degrees.
		_wheel.transform.Rotate(0, 0, delta * -.03f);
		return true;
	}

	/// <summary>
	/// Each frame moves by impulse * deltaTime and shrinks impulse by four times that step, about
	/// 7% per frame at 60 fps, until it is within 0.1 of zero. Hitting a scroll limit reverses the
	/// impulse and cuts it to 6%, giving a small bounce back.
	/// </summary>
	System.Collections.IEnumerator Momentum(float impulse) {
		while(impulse > 0.1f || impulse < -0.1f) {
			float delta = impulse * Time.deltaTime;
			impulse -= delta * 4;

			if(!Scroll(delta)) impulse *= -.06f;

			yield return new WaitForEndOfFrame();
		}

		// Cleared so the pan handler sees that no momentum is running.
		_momentum = null;
	}
	public void AnimateIn(float delay = 0, Action callback = null) {
		if(_topBack != null) _topBack.RunAction(new ActionOpacityTo(1, .4f));
		if(_bottomBack != null) _bottomBack.RunAction(new ActionOpacityTo(1, .4f));
		if(_auto != null) _auto.AnimateIn();

		for(int i = 0; i < Cards.Count; i++) {
			// Cards flip in 0.05 s apart; only the last card, which starts latest, gets the
			// callback.
			Animations.VerticalFlipIn(Cards[i], delay + i * .05f, i == Cards.Count - 1 ? callback : null, CARDS_SCALE);
		}
	}


	public float AnimateOut(float delay = 0, Action callback = null) {
		if(_topBack != null) _topBack.RunAction(new ActionOpacityTo(0, .4f));
		if(_bottomBack != null) _bottomBack.RunAction(new ActionOpacityTo(0, .4f));
		if(_auto != null) _auto.AnimateOut();

		// Flips cards out from last to first, adding 0.05 to delay before each, so card 0 goes
		// last and carries the callback; the returned delay is the start plus 0.05 per card.
		for(int i = Cards.Count - 1; i >= 0; i--) {
			Animations.VerticalFlipOut(Cards[i], delay += .05f, null, i == 0 ? callback : null);
		}

		return delay;
	}
}
