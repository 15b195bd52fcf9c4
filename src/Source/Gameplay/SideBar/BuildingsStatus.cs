/*
 * Shows a single row of four building counters for a region: bank, agitprop tower, oil derricks
 * and jail. Load creates BigBuildingCounter children in edit mode and BuildingCounter children
 * otherwise, loads each through IBuildingCounter, and then places them symmetrically around the
 * center using the bank's width. UpdateValues refreshes the counters only outside edit mode.
 * AnimateIn and AnimateOut flip the four counters in sequence. The Transform properties expose
 * each counter's position to callers, and Size gives the row's overall extent.
 */
using System;
using UnityEngine;
using Alpha;

public class BuildingsStatus : KGUI {

  const int INNER_MARGIN = 25;
  const int VERTICAL_OFFSET = 40;
  
  bool _editMode;
  KGUI _bank;
  KGUI _agitpropTower;
  KGUI _oilDerricks;
  KGUI _jail;

  #region Constructors
  
  public BuildingsStatus() {
	}
  
  public override void Load() {
    throw new NotSupportedException("Loading BuildingsStatus without parameters doesn't supported!");
	}
  
  public void Load(Region region, bool editMode = false) {
    _editMode = editMode;
    // AddComponent(Type) returns a Component, so the result is cast to KGUI; the counter-specific
    // Load is reached through IBuildingCounter.
    _bank = new GameObject("Bank").AddComponent(editMode ? typeof(BigBuildingCounter) : typeof(BuildingCounter)) as KGUI;
    _bank.transform.parent = transform;
    (_bank as IBuildingCounter).Load(region.Bank, region.Id);
    
    _agitpropTower = new GameObject("AgitpropTower").AddComponent(editMode ? typeof(BigBuildingCounter) : typeof(BuildingCounter)) as KGUI;
    _agitpropTower.transform.parent = transform;
    (_agitpropTower as IBuildingCounter).Load(region.AgitpropTower, region.Id);
    
    _oilDerricks = new GameObject("OilDerricks").AddComponent(editMode ? typeof(BigBuildingCounter) : typeof(BuildingCounter)) as KGUI;
    _oilDerricks.transform.parent = transform;
    (_oilDerricks as IBuildingCounter).Load(region.OilDerrick, region.Id);
    
    _jail = new GameObject("Jail").AddComponent(editMode ? typeof(BigBuildingCounter) : typeof(BuildingCounter)) as KGUI;
    _jail.transform.parent = transform;
    (_jail as IBuildingCounter).Load(region.Jail, region.Id);
    
    base.Load();

    // Every slot uses the bank's width, so the layout assumes all four counters are equally wide.
    float width = _bank.Size.x;
    // Slots sit at -1.5, -0.5, 0.5 and 1.5 steps of width plus margin; a width of 100 gives bank
    // -187.5, tower -62.5, derricks 62.5 and jail 187.5. All y values are 0.
    _agitpropTower.transform.localPosition = new Vector3((width + INNER_MARGIN) * -0.5f, VERTICAL_OFFSET * 0, 0);
    _oilDerricks.transform.localPosition = new Vector3((width + INNER_MARGIN) * 0.5f, VERTICAL_OFFSET * 0, 0);
    _bank.transform.localPosition = new Vector3((width + INNER_MARGIN) * -1.5f, VERTICAL_OFFSET * 0, 0);
    _jail.transform.localPosition = new Vector3((width + INNER_MARGIN) * 1.5f, VERTICAL_OFFSET * 0, 0);
	}
  
  public void UpdateValues(Region region) {
    // In edit mode the children were created as BigBuildingCounter and are not refreshed by this
    // method.
    if (_editMode)
      return;

    (_bank as BuildingCounter).UpdateValue(region.Bank);
    (_agitpropTower as BuildingCounter).UpdateValue(region.AgitpropTower);
    (_oilDerricks as BuildingCounter).UpdateValue(region.OilDerrick);
    (_jail as BuildingCounter).UpdateValue(region.Jail);
  }

  public void AnimateIn(float delay) {
    // The delay is incremented before each call, so a delay of 0 gives flips at 0.1, 0.2, 0.3 and
    // 0.4 s, left to right.
    Animations.HorizontalFlipIn(_bank, delay += 0.1f);
    Animations.HorizontalFlipIn(_agitpropTower, delay += 0.1f);
    Animations.HorizontalFlipIn(_oilDerricks, delay += 0.1f);
    Animations.HorizontalFlipIn(_jail, delay += 0.1f);
  }
  
  public void AnimateOut(float delay) {
    Animations.HorizontalFlipOut(_bank, delay += 0.1f);
    Animations.HorizontalFlipOut(_agitpropTower, delay += 0.1f);
    Animations.HorizontalFlipOut(_oilDerricks, delay += 0.1f);
    Animations.HorizontalFlipOut(_jail, delay += 0.1f);
  }

#endregion
  
  public override Vector2 Size {
    get {
      // Four widths plus three margins, matching the layout in Load; a width of 100 gives 475,
      // spanning -237.5 to 237.5. The height adds 40.
      return new Vector2(_bank.Size.x * 4 + INNER_MARGIN * 3, _bank.Size.y + 40);
    }
  }
  
  public Transform BankTransform {
    get {
      return _bank.transform;
    }
  }
  
  public Transform AgitpropTowerTransform {
    get {
      return _agitpropTower.transform;
    }
  }
  
  public Transform OilDerricksTransform {
    get {
      return _oilDerricks.transform;
    }
  }
  
  public Transform JailTransform {
    get {
      return _jail.transform;
    }
  }
}
