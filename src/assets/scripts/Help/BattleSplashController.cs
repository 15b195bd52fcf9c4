/*
 * Animates a battle splash made of two light rays and two swords, each side mirroring the other.
 * Awake pushes all four off screen, AnimateIn slides them back in, and AnimateOut rotates them
 * away. Callbacks are chained onto the right sword's actions, which start after the longest delay.
 */
using UnityEngine;
using Alpha;

public class BattleSplashController : MonoBehaviour 
{
	public MeshRenderer LeftRay;
	public MeshRenderer RightRay;
	public MeshRenderer LeftSword;
	public MeshRenderer RightSword;

	public ActionMeshRendererTarget _leftSwordTarget;
	public ActionMeshRendererTarget _rightSwordTarget;
	public ActionMeshRendererTarget _leftRayTarget;
	public ActionMeshRendererTarget _rightRayTarget;

	float _halfScreenWidth;
	float _swordsOffset;

	void Awake()
	{
		_leftSwordTarget = new ActionMeshRendererTarget(LeftSword,true); 
		_rightSwordTarget = new ActionMeshRendererTarget(RightSword,true); 
		_leftRayTarget = new ActionMeshRendererTarget(LeftRay,true); 
		_rightRayTarget = new ActionMeshRendererTarget(RightRay,true); 

		_halfScreenWidth = Help.TargetScreenSize.x * 0.5f;
		// The swords start diagonally below and outside the screen, offset by half the target
		// width plus 150. For a width of 1080 that is 690 units each way, and AnimateIn moves them
		// back by exactly that offset.
		_swordsOffset = _halfScreenWidth + 150;

		LeftSword.transform.Translate(-_swordsOffset, -_swordsOffset, 0);
		RightSword.transform.Translate(_swordsOffset, -_swordsOffset, 0);
		LeftRay.transform.Translate(-850 - _halfScreenWidth, -240, 0);
		RightRay.transform.Translate(850 + _halfScreenWidth, -240, 0);

		LeftRay.transform.localScale = new Vector3(Help.TargetScreenScale.x,1,1);
		// The right ray reuses the same art, mirrored by a negative x scale.
		RightRay.transform.localScale = new Vector3(-Help.TargetScreenScale.x,1,1);
	}

	public void AnimateIn(System.Action callBack)
	{
		_leftRayTarget.RunAction(new ActionEaseExponentialOut(new ActionPositionBy(new Vector3(850, 240, 0), 0.5f)));
		_rightRayTarget.RunAction(new ActionEaseExponentialOut(new ActionPositionBy(new Vector3(-850, 240, 0), 0.5f)));

		_leftSwordTarget.RunAction(new ActionSequence(new ActionDelay(0.3f), new ActionEaseElasticOut(new ActionPositionBy(new Vector3(_swordsOffset, _swordsOffset, 0), 0.5f), 0.8f)));
		// The callback runs after the right sword's 0.3 s delay and 0.5 s slide, about 0.8 s after
		// the call.
		_rightSwordTarget.RunAction(new ActionSequence(new ActionDelay(0.3f), new ActionEaseElasticOut(new ActionPositionBy(new Vector3(-_swordsOffset, _swordsOffset, 0), 0.5f), 0.8f), new ActionCallFunc(delegate(IActionTarget arg) { if(callBack != null) callBack();})));

		SoundManager.Instance.PlaySfx("Audio/SFX/ui_stripes_in");
	}

	public void AnimateOut(float delay, System.Action callBack)
	{
		_leftRayTarget.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseExponentialIn(new ActionRotateBy(new Vector3(0, 0, 90), 0.5f))));
		_rightRayTarget.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseExponentialIn(new ActionRotateBy(new Vector3(0, 0, -90), 0.5f))));

		_leftSwordTarget.RunAction(new ActionSequence(new ActionDelay(delay+0.3f), new ActionEaseExponentialIn(new ActionUnion(new ActionRotateBy(new Vector3(0, 0, 90), 0.7f), new ActionPositionBy(new Vector3(-_swordsOffset, 0, 0), 0.5f)))));
		// The out sound plays as the swords start moving. After they exit, the right sword's
		// parent moves 5 units along z before the callback runs.
		_rightSwordTarget.RunAction(new ActionSequence(new ActionDelay(delay+0.3f), new ActionCallFunc(delegate(IActionTarget arg) { SoundManager.Instance.PlaySfx("Audio/SFX/ui_stripes_out");}), new ActionEaseExponentialIn(new ActionUnion(new ActionRotateBy(new Vector3(0, 0, -90), 0.7f), new ActionPositionBy(new Vector3(_swordsOffset, 0, 0), 0.5f))), new ActionCallFunc(delegate(IActionTarget arg) { _rightSwordTarget.transform.parent.Translate(0,0,5); if(callBack != null) callBack();})));
	}
}
