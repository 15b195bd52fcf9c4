/*
 * A map region is a map node that holds its view, pin, icons, name label and tap gesture. It also
 * builds its own text for showing the last income. Awake adds a tap gesture with a 0.3 time limit
 * and creates the income text, then hides it at once. OnColorChanged passes the region's displayed
 * opacity to the name, the pin and the income text. ShowLastIncome and HideLastIncome switch the
 * income text on and off with horizontal flip animations.
 */
using UnityEngine;

public class MapRegion : MapObject
{
	public MapRegionView RegionView;
	public MapPin PinObject;
	public MapIcons IconsObject;
	public TextLabel Name;
	public TouchScript.Gestures.TapGesture Tap;
	
	[SerializeField]
	private Vector2 _contentSize = new Vector2(500, 500);
	
	public Vector2 ZoomInCenter = new Vector2(50, 50);
	public float ZoomInSize = 50f;
	public Vector2 RocketPlace = new Vector2(100, 100);
	
	protected void Awake()
	{
		Tap = gameObject.AddComponent<TouchScript.Gestures.TapGesture>();
		Tap.TimeLimit = 0.3f;
		
		_lastIncomeText = new GameObject("LastIncome").AddComponent<KText>();
		_lastIncomeText.transform.parent = transform;
		_lastIncomeText.FontPath = "Fonts/Rodchenko";
		_lastIncomeText.FontSize = 22;
		_lastIncomeText.Load();
		// The text is marked visible first so that the next HideLastIncome call does not return
		// early and really hides it.
		_lastIncomeVisible = true;
		HideLastIncome(false);
	}
	
	protected void Start()
	{
		// Places the income text 28 units below the name label.
		_lastIncomeText.transform.localPosition = Help.Translate(Name.transform.localPosition, 0f, -28, 0);
	}
	
	//--- Editor zone ---
	public KText _lastIncomeText;
		
	// Debug
	private void OnDrawGizmosSelected()
	{
		Gizmos.matrix = transform.localToWorldMatrix;
		Vector2 centerOfMass = Vector2.zero;
		// The blue box runs from the local origin to _contentSize, so its center is half that
		// size. The black square marks the zoom-in target.
		centerOfMass.x += _contentSize.x / 2f;
		centerOfMass.y += _contentSize.y / 2f;
		
		Gizmos.color = Color.blue;
		Gizmos.DrawWireCube(centerOfMass, _contentSize);
		
		Gizmos.color = Color.black;
		Gizmos.DrawWireCube(ZoomInCenter, new Vector2(ZoomInSize, ZoomInSize));
		
		Gizmos.color = Color.white;
		Gizmos.matrix = Matrix4x4.identity;
	}

	#region Functions/Properties
	public Vector2 ContentSize
	{
		get { return _contentSize; }
		set { _contentSize = value; }
	}
	
	/// <summary>
	/// Only the displayed opacity is passed on; the name, pin and income text keep their own RGB.
	/// </summary>
	protected override void OnColorChanged()
	{
		Name.Color = Help.SetOpacity(Name.Color, _displayedColor.a);
		PinObject.Opacity = _displayedColor.a;
		_lastIncomeText.Color = Help.SetOpacity(_lastIncomeText.Color, _displayedColor.a);
	}

	private bool _lastIncomeVisible;
	
	public void ShowLastIncome(int value, int regionIndex)
	{
		// An income of zero hides the text rather than showing a zero.
		if (value == 0) {
			HideLastIncome();
			return;
		}
		
		if (value < 0) {
			_lastIncomeText.Color = new Color32(142,1,20,255);
			_lastIncomeText.Text = Help.FormatMoney(value);
		} else {
			// Positive income is green for the home region and a lighter yellow-green for other
			// regions, with a "+" in front; negative income is dark red.
			if (Regions.Instance.Home.Id == regionIndex) {
				_lastIncomeText.Color = new Color32(0,160,0,255);
			} else {
				_lastIncomeText.Color = new Color32(196,255,53,255);
			}
			_lastIncomeText.Text = "+" + Help.FormatMoney(value);
		}
		
		// When the text is already visible, only its text and color change, and the flip is not
		// played again.
		if (_lastIncomeVisible)
			return;
		
		_lastIncomeVisible = true;
		_lastIncomeText.StopAllActions();
		_lastIncomeText.gameObject.SetActive(true);
		// The delay is Help.Random.Next(30) times 0.01, so 17 gives 0.17; this spreads out texts
		// that are shown at the same moment.
		Animations.HorizontalFlipIn(_lastIncomeText, Help.Random.Next(30) * 0.01f);
	}
	
	public void HideLastIncome(bool animate = true)
	{
		if (!_lastIncomeVisible)
			return;
		
		_lastIncomeVisible = false;
		// Running actions are stopped first, so a flip-in still in progress does not fight the
		// hide.
		_lastIncomeText.StopAllActions();
		if (animate) {
			Animations.HorizontalFlipOut(_lastIncomeText, 0, () =>
			{
				_lastIncomeText.gameObject.SetActive(false);
			});
		} else {
			// Without animation, the text is collapsed to zero height and deactivated at once.
			_lastIncomeText.transform.localScale = new Vector3(1f, 0f, 1f);
			_lastIncomeText.gameObject.SetActive(false);
		}
	}

	public void UpdateView()
	{
		RegionView.UpdateMesh();
	}
	#endregion
}
