/*
 * A sprite that shows a building's small icon with its level number beside it. It must be set up
 * through Load(Building, ...), because the parameterless Load throws. UpdateValue later swaps both
 * the icon and the number to match the building's current state.
 */
using System;
using UnityEngine;
using Alpha;

public class BuildingCounter : KSprite, IBuildingCounter {
  protected KText _text;
  
	public BuildingCounter() {
	}
  
  private string GetSpriteName(Building building) {
    // The name is KeyName plus "Small", with "Inactive" appended when the level is 0 or below.
    return string.Format("{0}Small{1}",building.KeyName, building.Level <= 0 ? "Inactive" : string.Empty);
  }
  
  public override void Load() {
    throw new NotSupportedException("Loading BuildingCounter without parameters doesn't supported!");
	}
  
  public void Load(Building building, int regionId = -1) {
    base.Load("Atlases/Gameplay/Gameplay", GetSpriteName(building));

    _text = new GameObject("Text").AddComponent<KText>();
    _text.transform.parent = transform;
    _text.transform.localPosition = new Vector3(30, -3, -4);
    _text.FontPath = "Fonts/Rodchenko";
    _text.FontSize = 42;
    _text.Text = building.Level.ToString();
    // The text is created here, so the Color setter below requires this Load to have run first.
    _text.Load();
	}
  
  public void UpdateValue(Building building) {
    SpriteName = GetSpriteName(building);
    _text.Text = building.Level.ToString();
  }
  
  public override Color Color {
    get {
      return base.Color;
    }
    set {
      base.Color = value;
      // Forwards the color to the level text so both fade and tint together.
      _text.Color = value;
    }
  }
}
