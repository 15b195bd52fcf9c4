/*
 * Shows a dialog with the details of one owned map region: its name, its pin, a consul or security
 * badge, its last income, its building status and a six-row faction reputation table. Load lays
 * out every widget under a background sprite, working from a fixed 500x800 content size, and
 * records which owned region is active. SwitchRegion then cycles through the owned regions,
 * reusing the widgets and rebuilding only the table. AnimateIn and AnimateOut fly the dialog's pin
 * and background between the map pin and the screen center, and hide the map's own pin while the
 * dialog is open. Load must run first, because both animations read _pin, _back and
 * _pinEndPosition.
 */
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;
using UnityEngine;
using Alpha;

public class MapRegionInfo : Dialog {

	#region Variables

	/// <summary>
	/// Layout size that all child positions derive from; the background is made 34 units wider and
	/// 40 taller, so 534x840.
	/// </summary>
	private Vector2 _contentSize;
	private MapController _map;
	/// <summary>
	/// Owned regions in Regions.Instance.All order; _activeId indexes this list, not region Ids.
	/// </summary>
	private List<Region> _ownedRegions;
	private int _activeId;
	/// <summary>
	/// Set only by the Visit button, and read by AnimateOut to pick how the map pin reappears.
	/// </summary>
	private bool _closeAndVisit;

	#region GUI

	private KSimpleButton _btnClose, _btnVisit;
	private BuildingsStatus _buildingsStatus;
	private ReportTable _reportTable;
	private KSpriteButton _pin;
	/// <summary>
	/// World position of the dialog pin after layout; AnimateIn flies the pin back to it.
	/// </summary>
	private Vector3 _pinEndPosition;
	private KSlicedSprite _consulBack;
	private KSprite _consul;
	private KText _consulCount;
	private KText _lastIncome;
	private KSlicedSprite _back;
	private KText _title;
	private KSpriteButton _rArrow, _lArrow;

	#endregion

	#region Protected

	/// <summary>
	/// MapRegion and Region are always replaced together, in Load and in SwitchRegion, so they
	/// describe the same region.
	/// </summary>
	public MapRegion MapRegion;
	public Region Region;

	#endregion

	#endregion

	/// <summary>
	/// activeRegion indexes both map.Regions and Regions.Instance.All, and SwitchRegion later
	/// indexes map.Regions by Region.Id, so the two arrays must line up.
	/// </summary>
	public void Load(MapController map, int activeRegion)
	{
		_contentSize = new Vector2(500.0f, 800.0f);
		_map = map;

		MapRegion = map.Regions[activeRegion];
		Region = Regions.Instance.All[activeRegion];

		_back = new GameObject("Back").AddComponent<KSlicedSprite>();
		_back.transform.parent = transform;
		_back.transform.localPosition = Vector3.zero;
		_back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
		_back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
		_back.Size = new Vector2(_contentSize.x + 32 + 2, _contentSize.y + 40);
		_back.ActionsLocalMode = false;

		Vector2 halfSize = _contentSize / 2.0f;
		Transform parent = _back.transform;
		ActionsLocalMode = true;
		var height = 80.0f;

		#region Buttons

		_btnClose = new GameObject("Close").AddComponent<KSimpleButton>();
		_btnClose.transform.parent = parent;
		_btnClose.ActionsLocalMode = true;
		_btnClose.NormalColor = Palette.ButtonsGray;
		// Close takes the left half and Visit the right; each is 250 wide and 80 tall, centered at
		// x = -125 or 125 and y = 40 - 400 + 1 = -359, along the content's bottom edge.
		_btnClose.Position = new Vector3(-halfSize.x * 0.5f, height * 0.5f - halfSize.y + 1, -1);
		_btnClose.FontPath = "Fonts/MyriadPro";
		_btnClose.FontSize = 24;
		_btnClose.Text = LangLibrary.GetText("RegionInfo.Close");
		_btnClose.Load();
		_btnClose.Size = new Vector3(halfSize.x, height);
		_btnClose.OnPressed += (sender, args) => InvokeClosing(DialogResult.Negative);

		_btnVisit = new GameObject("Visit").AddComponent<KSimpleButton>();
		_btnVisit.transform.parent = parent;
		_btnVisit.ActionsLocalMode = true;
		_btnVisit.Position = new Vector3(halfSize.x * 0.5f, height * 0.5f - halfSize.y + 1, -1);
		_btnVisit.FontPath = "Fonts/MyriadPro";
		_btnVisit.FontSize = 24;
		_btnVisit.Text = LangLibrary.GetText("RegionInfo.Visit");
		// The flag is set before closing so that AnimateOut, started by the close, sees it.
		_btnVisit.OnPressed += (sender, args) =>
		{
			_closeAndVisit = true;
			InvokeClosing(DialogResult.Positive);
		};
		_btnVisit.Load();
		_btnVisit.Size = new Vector3(halfSize.x, height);

		#endregion

		var offsetX = 40.0f;
		// from is a y cursor that moves down as rows are added, starting at 400 - 105 = 295; x is
		// a left-to-right cursor starting at 40 - 250 = -210.
		var from = halfSize.y - 105;
		var x = offsetX - halfSize.x;

		_title = new GameObject("Title").AddComponent<KText>();
		_title.transform.parent = parent;
		_title.Layer = Dialog.LAYER;
		_title.transform.localPosition = new Vector3(halfSize.x - offsetX, halfSize.y - 40, -4);
		_title.FontPath = "Fonts/Rodchenko";
		_title.HorizontalAlignment = TextLabel.HorizontalAlignment.Right;
		_title.FontSize = 32;
		_title.Text = Region.Name;
		_title.Color = Palette.AlmostBlack;
		_title.Load();

		_pin = new GameObject("Pin").AddComponent<KSpriteButton>();
		_pin.CollectionPath = MapRegion.PinObject.CollectionPath;
		_pin.NormalSpritePath = MapRegion.PinObject.NormalSpritePath;
		_pin.Load();
		_pin.ActionsLocalMode = false;
		// The pin hangs off the dialog itself rather than _back, so it can animate separately from
		// the background.
		_pin.transform.parent = transform;
		_pin.transform.localPosition = new Vector3(x + _pin.Size.x * 0.5f, from + 50, -1);
		_pin.OnPressed += (sender, args) => InvokeClosing(DialogResult.Cancel);

		x += _pin.Size.x;

		_consulBack = new GameObject("Round").AddComponent<KSlicedSprite>();
		_consulBack.ActionsLocalMode = true;
		_consulBack.Load("Atlases/Gameplay/Gameplay", "DialogHint");
		_consulBack.Size = new Vector2(52.0f, 52.0f);
		_consulBack.transform.parent = parent;
		_consulBack.transform.localPosition = new Vector3(x + _consulBack.Size.x * 0.5f, from, -0.5f);

		_consul = new GameObject("Consul").AddComponent<KSprite>();
		_consul.ActionsLocalMode = true;
		_consul.transform.parent = _consulBack.transform;
		// Anchors the half-scaled icon near the badge's bottom-left corner.
		_consul.transform.localPosition = new Vector3(-_consulBack.Size.x * 0.5f + 1, -_consulBack.Size.y * 0.5f + 1, -0.5f);
		_consul.Load("Atlases/Gameplay/Gameplay", "Mayor");
		_consul.Sprite.scale = new Vector3(0.5f, 0.5f, 0.5f);

		x += _consul.Size.x + 15;

		_consulCount = new GameObject("ConsulCount").AddComponent<KText>();
		_consulCount.transform.parent = parent;
		_consulCount.transform.localPosition = new Vector3(x, from - 2, -4);
		_consulCount.ActionsLocalMode = true;
		_consulCount.FontPath = "Fonts/Rodchenko";
		_consulCount.FontSize = 30;
		_consulCount.Color = Color.black;
		_consulCount.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
		_consulCount.Text = Region.MayorLeft.ToString();
		_consulCount.Load();

		// This can hide the badge and count again, depending on the region.
		UpdateConsulInfo();

		_lastIncome = new GameObject("LastIncome").AddComponent<KText>();
		_lastIncome.transform.parent = parent;
		_lastIncome.transform.localPosition = new Vector3(halfSize.x - offsetX, from - 2, -4);
		_lastIncome.ActionsLocalMode = true;
		_lastIncome.FontPath = "Fonts/Rodchenko";
		_lastIncome.FontSize = 40;
		_lastIncome.HorizontalAlignment = TextLabel.HorizontalAlignment.Right;

		UpdateIncomeValue();

		from -= 35;

		var line = new GameObject("Line").AddComponent<KSlicedSprite>();
		line.transform.parent = parent;
		line.transform.localPosition = new Vector3(0, from, -1);
		line.Color = Palette.LightGray;
		line.Load("Atlases/Gameplay/Gameplay", "Rect");
		line.Size = new Vector3(_contentSize.x, 3);

		#region BuildingsStatus

		_buildingsStatus = new GameObject("BuildingsStatus").AddComponent<BuildingsStatus>();
		_buildingsStatus.ActionsLocalMode = true;
		_buildingsStatus.Load(Region, false);

		var maxWidth = _contentSize.x - offsetX * 2;

		// Scales the status down only when it is wider than 420 (500 - 2*40); a 840-wide status
		// gets 0.5, and a narrower one is never enlarged.
		float scale = maxWidth / _buildingsStatus.Size.x;
		scale = Mathf.Min(scale, 1.0f);

		_buildingsStatus.transform.parent = parent;
		// Shifting down by half the scaled height puts the status's top at the cursor.
		_buildingsStatus.transform.localPosition = new Vector3(0, from - _buildingsStatus.Size.y * scale * 0.5f, -0.1f);
		_buildingsStatus.Scale = new Vector3(scale, scale, scale);

		from -= _buildingsStatus.Size.y * scale;

		#endregion

		// Six faction values taken in FACTIONS_ORDER order; UpdateTable repeats this for a
		// switched region.
		var values = new int[6];

		for (int i = 0; i < 6; i++)
		{
			values[i] = Region.Factions[GameConst.FACTIONS_ORDER[i]].ReputationChanges;
		}

		// The table is built at full screen width and then scaled to the content width. Each row
		// gets the space left between the cursor and the top of the buttons, split six ways and
		// divided by scale: with a 1000-wide screen (scale 0.5) and from = 100, Height = (400 +
		// 100 - 80) / 6 / 0.5 = 140.
		scale = _contentSize.x / Help.ScreenSize.x;
		FactionReport.Height = (halfSize.y + from - _btnVisit.Size.y) / 6 / scale;
		// These sizes are set before Create builds the table.
		FactionReport.Width = Help.ScreenSize.x;
		_reportTable = new GameObject("Table").AddComponent<ReportTable>();
		_reportTable.transform.parent = parent;
		_reportTable.transform.localPosition = new Vector3(0.0f, from - FactionReport.Height * scale * 0.5f, -0.1f);
		_reportTable.transform.localScale = new Vector3(scale, scale, scale);
		_reportTable.Create(Region, false, values);
		_reportTable.ActiveUpdates = -1;

		// If the shown region is not owned, _activeId stays 0.
		_ownedRegions = new List<Region>();
		for (int i = 0; i < Regions.Instance.All.Length; i++)
		{
			if (Regions.Instance.All[i].State == Region.States.Owned)
			{
				_ownedRegions.Add(Regions.Instance.All[i]);
				if (Regions.Instance.All[i] == Region)
				{
					_activeId = _ownedRegions.Count - 1;
				}
			}
		}

		// Arrows exist only with two or more owned regions; the animations test _rArrow for null
		// because of this.
		if (Regions.Instance.GetOwnedRegionsCount() > 1)
		{
			_rArrow = new GameObject("RightArrow").AddComponent<KSpriteButton>();
			_rArrow.transform.parent = transform;
			// Placed in world space, 30 units inside the screen's left and right edges.
			_rArrow.transform.position = new Vector3(Help.TargetScreenSize.x * 0.5f - 30.0f, 0.0f, -0.1f);
			_rArrow.CollectionPath = "Atlases/Gameplay/Gameplay";
			_rArrow.NormalSpritePath = "ArrowRight";
			_rArrow.Load();
			_rArrow.OnPressed += (sender, e) => SwitchRegion(true);
			_rArrow.Color = Palette.WhiteTransparent;

			_lArrow = new GameObject("RightArrow").AddComponent<KSpriteButton>();
			_lArrow.transform.parent = transform;
			_lArrow.transform.position = new Vector3(Help.TargetScreenSize.x * -0.5f + 30.0f, 0.0f, -0.1f);
			_lArrow.CollectionPath = "Atlases/Gameplay/Gameplay";
			_lArrow.NormalSpritePath = "ArrowLeft";
			_lArrow.Load();
			_lArrow.OnPressed += (sender, e) => SwitchRegion(false);
			_lArrow.Color = Palette.WhiteTransparent;
		}

		// Runs after every child exists, so all of them get the dialog layer.
		RuntimeTools.SetLayer(gameObject, Dialog.LAYER, true);
		transform.localPosition = Help.ScreenCenter;
		// Read after the dialog is moved to screen center, so it is the pin's resting place.
		_pinEndPosition = _pin.transform.position;
	}

	private void SwitchRegion(bool forward)
	{
		// Shows the previous region's map pin again; the new region's pin is hidden below while
		// the dialog stands in for it.
		MapRegion.PinObject.gameObject.SetActive(true);

		// Wraps at both ends: with 3 owned regions, forward from 2 goes to 0 and backward from 0
		// goes to 2; otherwise it steps by one.
		_activeId = _activeId >= _ownedRegions.Count - 1 && forward ? 0 : _activeId <= 0 && !forward ? _ownedRegions.Count - 1 : _activeId + (forward ? 1 : -1);
		Region = _ownedRegions[_activeId];
		MapRegion = _map.Regions[Region.Id];
		MapRegion.PinObject.gameObject.SetActive(false);
		// Moves the map to the newly shown region behind the dialog.
		_map.SnapToRegion(MapRegion, -1.0f, true);
		_title.Text = Region.Name;

		UpdateIncomeValue();

		_pin.NormalSpritePath = MapRegion.PinObject.NormalSpritePath;
		_pin.State = KButton.States.Normal;

		UpdateConsulInfo();
		_buildingsStatus.UpdateValues(Region);
		// The table is rebuilt, not updated in place.
		UpdateTable();
	}

	/// <summary>
	/// Negative income is shown in red, positive in green with an explicit "+", and zero as a plain
	/// "0".
	/// </summary>
	private void UpdateIncomeValue()
	{
		if (Region.LastIncome < 0)
		{
			_lastIncome.Color = Palette.Red;
			_lastIncome.Text = Help.FormatMoney(Region.LastIncome);
		}
		else if (Region.LastIncome > 0)
		{
			_lastIncome.Color = Palette.MoneyGreen;
			_lastIncome.Text = "+" + Help.FormatMoney(Region.LastIncome);
		}
		else
		{
			_lastIncome.Color = Palette.AlmostBlack;
			_lastIncome.Text = "0";
		}
	}

	private void UpdateConsulInfo()
	{
		// The badge shows when mayors remain, or for the home region once security is bought; &&
		// binds tighter than ||.
		if (Region.MayorLeft > 0 || Region.Id == Regions.Instance.Home.Id && GameSession.Current.SecurityBought)
		{
			_consulBack.gameObject.SetActive(true);

			// For the home region the security icon wins even if MayorLeft is above zero, and the
			// count stays hidden.
			if (Regions.Instance.Home.Id == Region.Id)
			{
				_consulBack.Color = Palette.SecurityButton;
				_consul.SpriteName = "Security";
				_consulCount.gameObject.SetActive(false);
			}
			else
			{
				_consulBack.Color = Palette.ButtonsBlue;
				_consul.SpriteName = "Mayor";
				_consulCount.gameObject.SetActive(true);
				_consulCount.Text = Region.MayorLeft.ToString();
			}
		}
		else
		{
			_consulBack.gameObject.SetActive(false);
			_consulCount.gameObject.SetActive(false);
		}
	}

	private void UpdateTable()
	{
		var values = new int[6];

		for (int i = 0; i < 6; i++)
		{
			values[i] = Region.Factions[GameConst.FACTIONS_ORDER[i]].ReputationChanges;
		}

		// The old table's position and scale are kept, because the new table takes its place.
		var position = _reportTable.transform.localPosition;
		var scale = _reportTable.transform.localScale;
		// Unity defers Object.Destroy to the end of the frame, so the old table stays briefly
		// alongside the new one.
		Object.Destroy(_reportTable.gameObject);
		_reportTable = new GameObject("Table").AddComponent<ReportTable>();
		_reportTable.transform.parent = _back.transform;
		_reportTable.transform.localPosition = position;
		_reportTable.transform.localScale = scale;
		_reportTable.Create(Region, false, values);
		_reportTable.ActiveUpdates = -1;

		// The new table did not exist when Load set layers, so it needs them set here.
		RuntimeTools.SetLayer(_reportTable.gameObject, Dialog.LAYER, true);
	}

	#region Dialog

	/// <summary>
	/// The fast variants just run the normal animations.
	/// </summary>
	public override void FastAnimateIn()
	{
		AnimateIn();
	}

	public override void FastAnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
	{
		AnimateOut(afterClose);
	}

	public override void AnimateIn()
	{
		var position = MapRegion.PinObject.transform.position;
		// The map parent's y scale stands for the map zoom, so the dialog pin starts at the same
		// size as the map pin it replaces.
		var scaleY = MapRegion.transform.parent.localScale.y;
		MapRegion.PinObject.gameObject.SetActive(false);

		// Keeps the pin's own depth while it takes the map pin's x and y.
		position.z = _pin.transform.position.z;
		_pin.transform.position = position;
		_pin.transform.localScale = new Vector3(scaleY, scaleY, scaleY);
		_pin.RunAction(new ActionEaseExponentialInOut(new ActionUnion(new ActionScaleTo(1.0f, 0.5f),
				new ActionPositionTo(_pinEndPosition, 0.5f)
			)));


		position.z = _back.transform.position.z;
		_back.transform.position = position;
		_back.transform.localScale = Vector3.zero;
		// base.AnimateIn runs only after the 0.5 s fly-in has finished.
		_back.RunAction(new ActionSequence(new ActionEaseExponentialInOut(new ActionUnion(new ActionScaleTo(1.0f, 0.5f),
					new ActionPositionTo(Help.ScreenCenter, 0.5f)
				)), new ActionCallFunc(target =>
				{
					base.AnimateIn();
				}
			)));

		if (_rArrow != null)
		{
			Animations.ApplyColor(_rArrow, Color.white);
			Animations.ApplyColor(_lArrow, Color.white);
		}
	}

	public override void AnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
	{
		var position = MapRegion.PinObject.transform.position;

		position.z = _pin.transform.position.z;
		// On Visit the pin shrinks to nothing; otherwise it returns to map scale so that it
		// matches the map pin shown again afterwards.
		_pin.RunAction(new ActionEaseExponentialInOut(new ActionUnion(new ActionScaleTo(_closeAndVisit ? 0.0f : MapRegion.transform.parent.localScale.y, 0.5f),
				new ActionPositionTo(position, 0.5f)
			)));

		position.z = _back.transform.position.z;
		_back.RunAction(new ActionSequence(new ActionEaseExponentialInOut(new ActionUnion(new ActionScaleTo(Vector3.zero, 0.5f),
					new ActionPositionTo(position, 0.5f)
				)), new ActionCallFunc(target =>
				{
					// Runs after the background has shrunk onto the map pin, so the real map pin
					// reappears only once the dialog is gone.
					base.AnimateOut(afterClose);
					MapRegion.PinObject.gameObject.SetActive(true);

					if (_closeAndVisit)
					{
						// On Visit the map pin starts from zero width before SetPin is called
						// again with its current pin.
						MapRegion.PinObject.gameObject.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
						MapRegion.PinObject.SetPin(MapRegion.PinObject.Pin, true, 0.5f, true);
					}
				}
			)));

		if (_rArrow != null)
		{
			Animations.ApplyColor(_rArrow, Palette.WhiteTransparent);
			Animations.ApplyColor(_lArrow, Palette.WhiteTransparent);
		}
	}

	#endregion
}
