/*
 * Holds the campaign map as an array of regions plus the index of the home region, and tracks
 * progress across it through each region's state. After each battle round,
 * RecalculateRegionsStates makes the unowned neighbours of owned regions Available, and
 * GetOwnedRegionsCount and CheckWorldInvaded read those states back. GetDistanceBetween follows
 * the Neighbours id lists recursively to count edges. Serialize and Deserialize write and read the
 * home index, the region count and then each region, in that order.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class World : ISerializable
{
  #region Main data

  public Region[] Regions;

  private int _home;
  public Region Home { get { return Regions[_home]; } }

  public string Map; // Prefab name

  public MapController Controller
  {
    get
    {
      // Each read loads the prefab named by Map from Resources and instantiates a new copy, so a
      // caller should keep the returned controller rather than read this property again.
      return UnityEngine.Object.Instantiate( Resources.Load<GameObject>( Map ) ).GetComponent<MapController>();
    }
  }

  #endregion

  #region Methods

  public World( int home )
  {
    _home = home;
  }

  public World()
  {
  }

  /// <summary>
  /// Intializes localized names of all factions.
  /// </summary>
  public void UpdateFactionNames()
  {
    for ( int i = 0; i < Regions.Length; ++i )
      for ( int j = 0; j < Regions[i].Factions.Length; ++j )
        Regions[i].Factions[j].Name = LangLibrary.GetText( "Fractions." + Regions[i].Factions[j].KeyName );
  }

  /// <summary>
  /// Gets number of edges are in the shortest path between from and to region ids.
  /// </summary>
  /// <returns>Distance.</returns>
  public int GetDistanceBetween( int from, int to )
  {
    // Both arrays have 13 entries, so every region id passed in or listed in Neighbours must be
    // below 13; a region that cannot be reached keeps int.MaxValue.
    int[] distances = new int[13];
    bool[] progress = new bool[13];

    for ( int i = 0; i < 13; ++i )
      distances[i] = int.MaxValue;

    distances[from] = 0;

    SetDistancesFrom( from, ref distances, ref progress );

    return distances[to];
  }

  /// <summary>
  /// Depth-first walk that lowers a neighbour's distance to this region's distance plus one and
  /// then recurses from it. progress marks only the regions on the current call path and is cleared
  /// on return, so a region can be revisited when a shorter route appears: with links 0-1, 1-2 and
  /// 0-2, region 2 first gets 2 through region 1, then back at region 0 it drops to 1.
  /// </summary>
  private void SetDistancesFrom( int from, ref int[] distances, ref bool[] progress )
  {
    progress[from] = true;
    for ( int i = 0; i < Regions[from].Neighbours.Length; ++i ) {

      int region = Regions[from].Neighbours[i];

      if ( progress[region] )
        continue;

      if ( distances[region] > distances[from] + 1 ) {
        distances[region] = distances[from] + 1;
        SetDistancesFrom( region, ref distances, ref progress );
      }
    }
    progress[from] = false;
  }

  /// <summary>
  /// Call this method AFTER each battle round.
  /// </summary>
  public void RecalculateRegionsStates()
  {
    // Set all blinking green to gray
    Region[] avail = Regions.Where( r => r.State == Region.States.Available ).ToArray();
    // Clearing the old Available marks first means only neighbours of currently owned regions end
    // up Available; Owned regions and any other states are left unchanged.
    for ( int i = 0; i < avail.Length; ++i )
      avail[i].State = Region.States.Unavailable;
    // Set new avail
    for ( int i = 0; i < Regions.Length; ++i )
      if ( Regions[i].State == Region.States.Owned )
        for ( int j = 0; j < Regions[i].Neighbours.Length; ++j )
          if ( Regions[Regions[i].Neighbours[j]].State == Region.States.Unavailable )
            Regions[Regions[i].Neighbours[j]].State = Region.States.Available;
  }

  public int GetOwnedRegionsCount()
  {
    Region[] rs = Regions;
    int count = 0;

    for ( int i = 0; i < rs.Length; ++i ) {
      if ( rs[i].State == Region.States.Owned )
        count++;
    }

    return count;
  }

  public bool CheckWorldInvaded()
  {
    Region[] rs = Regions;

    // Returns true only when every region is owned; an empty array also gives true.
    for ( int i = rs.Length - 1; i >= 0; --i )
      if ( rs[i].State != Region.States.Owned )
        return false;

    return true;
  }

  public void EnableTaunts()
  {
    for ( int i = 0; i < Regions.Length; ++i ) {
      if ( Regions[i].Id == 0 )
        continue;

      if ( Regions[i].Id == 4 ) {
        Regions[i].NeutralMessagesCount = 13;
        Regions[i].ThreatMessagesCount = 14;
      }
      else {
        Regions[i].NeutralMessagesCount = 12;
        Regions[i].ThreatMessagesCount = 14;
      }
    }
  }

  #endregion

  #region Serialization

  public void Serialize( BinaryWriter writer )
  {
    writer.Write( _home );

    writer.Write( Regions.Length );
    for ( int i = 0; i < Regions.Length; i++ )
      Regions[i].Serialize( writer );
  }

  public void Deserialize( BinaryReader reader )
  {
    _home = reader.ReadInt32();

    int regionsLen = reader.ReadInt32();
    // A null array means a fresh load that builds new regions; otherwise the existing regions are
    // overwritten in place, so the array must already hold at least regionsLen entries.
    if ( Regions == null ) { //Session
      Regions = new Region[regionsLen];
      for ( int i = 0; i < regionsLen; i++ )
        Regions[i] = new Region( reader );
    }
    else { //Scenario
      for ( int i = 0; i < regionsLen; i++ )
        Regions[i].Deserialize( reader );
    }
  }

  #endregion
}
