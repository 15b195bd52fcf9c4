/*
 * Models the campaign map as a fixed graph of 13 regions plus a singleton container. Each Region
 * holds its factions, buildings, events, missile and safe-zone counters. The neighbour list, power
 * and level range come from a hard-coded table keyed by Id, which is rebuilt after every load
 * rather than saved. Lost and Invade change a region's State and then ask Regions.Instance to
 * recompute which unowned regions border owned ones. Serialize and Deserialize must write and read
 * fields in exactly the same order, and Regions serializes each of its regions in array order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Region writes Factions as exactly 6 entries, and TotalReputation reads the same 6, so Factions
/// must hold at least six.
/// </summary>
public class Region : ISerializable
{
	public enum States { Unavailable, Available, Owned }

	public int Id;
	public Faction[] Factions;
	public int MayorLeft = 0;
	public States State = States.Unavailable;
	public Missile Missile = null;
	public int WarSafeZone = 0;
	public int SafeZoneUntil = 0;

	private RegionTrouble _activeTrouble = null;
	public List<RegionEvent> Events;

	/// <summary>
	/// Static map data filled only by SetUpNeighbours. It is never serialized, and an Id outside
	/// 0..12 leaves these fields unset.
	/// </summary>
	public int[] Neighbours;
	public int[] DictatorAvatar;
	public int TotalPower;
	public int MinLevel;
	public int MaxLevel;
	public int LastIncome;
	public int AdditionalOutcome;
	public int ThreatMessagesCount;
	public int NeutralMessagesCount;
	public int LastAudienceFaction = -1;

	public OilDerrick OilDerrick;
	public Jail Jail;
	public Bank Bank;
	public AgitpropTower AgitpropTower;
	private Building[] _buildings;

	/// <summary>
	/// Holding time is tracked here; its setter also advances the "Willpower" achievement.
	/// </summary>
	private int _holdedTime = 0;
	
	public Region()
	{
	}
	
	/// <summary>
	/// Starts with fresh factions, empty events and level-0 buildings, then pulls its map data from
	/// the Id table.
	/// </summary>
	public Region(int id)
	{
		Id = id; 
		State = States.Unavailable;
		Factions = FactionsFactory.CreateForRegion();
        Events = new List<RegionEvent>();
		
		OilDerrick = new OilDerrick();
		Jail = new Jail();
		Bank = new Bank();
		AgitpropTower = new AgitpropTower();

		SetUpNeighbours();
	}
	
	public Region(BinaryReader reader)
	{
		// Events must exist before Deserialize, because Deserialize appends to the list instead of
		// creating it.
		Events = new List<RegionEvent>();
		Deserialize(reader);
		// Called after Deserialize, because the map table depends on the Id that was just read.
		SetUpNeighbours();
	}

	public string Name { get { return LangLibrary.GetText("Region.Name" + Id); } }
	public string NameForBattle { get { return LangLibrary.GetText("Region.ForName" + Id); } }

	public RegionTrouble ActiveTrouble
	{
		get { return _activeTrouble; }
		// Clearing the trouble starts a protection window: with 10 turns played, SafeZoneUntil
		// becomes 13. Setting a non-null trouble leaves the counter alone. Both paths depend on
		// GameSession.Current.
		set
		{
			_activeTrouble = value;
			if (_activeTrouble == null)
				SafeZoneUntil = GameSession.Current.Turns + 3;
		}
	}
	
	public Building[] Buildings
	{
		get
		{
			// The array is built lazily from the current building fields. Anything that replaces
			// those fields must null this cache, as Lost does.
			if (_buildings == null)
				_buildings = new Building[] { OilDerrick, Jail, Bank, AgitpropTower };
			return _buildings;
		}
	}
	
	public Building[] Builded
	{ 
		get
		{
			// Filters on each access, so the result reflects current building levels.
			return Buildings.Where(b => b.Level > 0).ToArray();
		}
	}
	
	public int HoldedTime
	{
		get { return _holdedTime; }
		// Every assignment adds 1 to "Willpower" progress, even when the value is unchanged.
		set 
		{ 
			_holdedTime = value;
			AchievementProgress.IncreaseBy(Alpha.Player.RealPlayer.Achievements.FindAchievement("Willpower"), 1);
		}
	}
	
	public int TotalReputation
	{
		get 
		{ 
			int rep = 0;
			for (int i = 0; i < 6; i++)
				rep += Factions[i].Reputation;
			
			return rep;
		}
	}
		
	/// <summary>
	/// A switch keyed by Id. Region 0 leaves the message counts at their defaults, and every other
	/// region sets them explicitly.
	/// </summary>
	public void SetUpNeighbours()
	{
		switch (Id) 
		{
		case 0:
			Neighbours = new int[] { 1, 6 };
			DictatorAvatar = new int[] { 0, 2, 25, 0 };
			TotalPower = 35;
			MinLevel = 1;
			MaxLevel = 1;
			break;
		case 1:
			Neighbours = new int[] { 0, 2, 8 };
			DictatorAvatar = new int[] { 3, 18, 15, 16 };
			TotalPower = 40;
			MinLevel = 1;
			MaxLevel = 1;
			NeutralMessagesCount = 12;
			ThreatMessagesCount = 14;
			break;
		case 2:
			Neighbours = new int[] { 1, 3, 5, 8, 10 };
			DictatorAvatar = new int[] { 0, 0, 0, 0 };
			TotalPower = 50;
			MinLevel = 1;
			MaxLevel = 2;
			NeutralMessagesCount = 12;
			ThreatMessagesCount = 14;
			break;
		case 3:
			Neighbours = new int[] { 2, 4, 5, 7 };
			DictatorAvatar = new int[] { 0, 17, 14, 15 };
			TotalPower = 80;
			MinLevel = 2;
			MaxLevel = 4;
			NeutralMessagesCount = 12;
			ThreatMessagesCount = 14;
			break;
		case 4:
			Neighbours = new int[] { 3, 5 };
			DictatorAvatar = new int[] { 0, 9, 22, 10 };
			TotalPower = 100;
			MinLevel = 2;
			MaxLevel = 5;
			NeutralMessagesCount = 13;
			ThreatMessagesCount = 14;
			break;
		case 5:
			Neighbours = new int[] { 2, 3, 4, 6 };
			DictatorAvatar = new int[] { 1, 5, 23, 8 };
			TotalPower = 65;
			MinLevel = 2;
			MaxLevel = 3;
			NeutralMessagesCount = 12;
			ThreatMessagesCount = 14;
			break;
		case 6:
			Neighbours = new int[] { 0, 5 };
			DictatorAvatar = new int[] { 0, 15, 12, 14 };
			TotalPower = 50;
			MinLevel = 1;
			MaxLevel = 3;
			NeutralMessagesCount = 12;
			ThreatMessagesCount = 14;
			break;
		case 7:
			Neighbours = new int[] { 3, 12 };
			DictatorAvatar = new int[] { 0, 16, 13, 5 };
			TotalPower = 70;
			MinLevel = 2;
			MaxLevel = 4;
			NeutralMessagesCount = 12;
			ThreatMessagesCount = 14;
			break;
		case 8:
			Neighbours = new int[] { 1, 2, 9, 10 };
			DictatorAvatar = new int[] { 0, 1, 1, 1 };
			TotalPower = 45;
			MinLevel = 1;
			MaxLevel = 3;
			NeutralMessagesCount = 12;
			ThreatMessagesCount = 14;
			break;
		case 9:
			Neighbours = new int[] { 8 };
			DictatorAvatar = new int[] { 3, 33, 7, 6 };
			TotalPower = 55;
			MinLevel = 2;
			MaxLevel = 3;
			NeutralMessagesCount = 12;
			ThreatMessagesCount = 14;
			break;
		case 10:
			Neighbours = new int[] { 2, 8, 12 };
			DictatorAvatar = new int[] { 0, 10, 9, 12 };
			TotalPower = 100;
			MinLevel = 2;
			MaxLevel = 5;
			NeutralMessagesCount = 12;
			ThreatMessagesCount = 14;
			break;
		case 11:
			Neighbours = new int[] { 12 };
			DictatorAvatar = new int[] { 0, 3, 3, 5 };
			TotalPower = 80;
			MinLevel = 1;
			MaxLevel = 4;
			NeutralMessagesCount = 12;
			ThreatMessagesCount = 14;
			break;
		case 12:
			Neighbours = new int[] { 7, 10, 11 };
			DictatorAvatar = new int[] { 0, 14, 25, 24 };
			TotalPower = 90;
			MinLevel = 2;
			MaxLevel = 4;
			NeutralMessagesCount = 12;
			ThreatMessagesCount = 14;
			break;
		}
	}

    /// <summary>
    /// Ignores a duplicate with the same type and faction, so each type/faction pair appears at
    /// most once.
    /// </summary>
    public void AddEvent(RegionEvent.Types type, int faction = -1)
    {
		for (int i = 0; i < Events.Count; i++)
		{
			if (Events[i].Type == type && Events[i].Faction == faction)
				return;
		}
		
        Events.Add(new RegionEvent(type, faction));
    }
    
    /// <summary>
    /// With faction &lt; 0, only the first event of the type is removed and the loop stops.
    /// Otherwise every event of that type with the matching faction is removed. The index advances
    /// only when nothing is removed, so no entry is skipped after RemoveAt.
    /// </summary>
    public void RemoveEvent(RegionEvent.Types type, int faction = -1)
    {
        if (Events.Count == 0)
            return;
		
		int evt = 0;
		while (evt < Events.Count)
		{
			if (Events[evt].Type == type)
			{
				if (faction < 0)
				{
					Events.RemoveAt(evt);
					break;
				}
				
				if (Events[evt].Faction == faction)
				{
					Events.RemoveAt(evt);
				}
				else
					evt++;
			}
			else
				evt++;
		}
    }

	/// <summary>
	/// Returns the region to a neutral start: new factions, no events, fresh level-0 buildings and
	/// a WarSafeZone of 5.
	/// </summary>
	public void Lost()
	{
		State = States.Unavailable;
		Factions = FactionsFactory.CreateForRegion();
		Events.Clear();
		
		// Missiles in other regions that target this one are cleared.
		foreach (Region r in Regions.Instance.All)
			if (r.Missile != null && r.Missile.Target == Id)
				r.Missile = null;

		if (GameSession.Current != null)
		{
			for (int i = 0; i < GameSession.Current.HitMissiles.Count; i++)
				if (GameSession.Current.HitMissiles[i].Target == Id)
				{
					// The index is decremented after RemoveAt so the element shifted into slot i
					// is still examined.
					GameSession.Current.HitMissiles.RemoveAt(i);
					i--;
				}
		}

		LastAudienceFaction = -1;

		WarSafeZone = 5;

		OilDerrick = new OilDerrick();
        Jail = new Jail();
        Bank = new Bank();
        AgitpropTower = new AgitpropTower();
		// The building cache is dropped so Buildings rebuilds from the new instances.
		_buildings = null;

		// State was set to Unavailable above. The recalculation may turn it back to Available if
		// an owned neighbour remains.
		Regions.Instance.RecalculateAvailability();
	}

	/// <summary>
	/// Marks the region owned, drops its own missile and purges queued hits that originated here.
	/// Availability is recalculated before ownership is counted.
	/// </summary>
	public void Invade()
	{
		State = States.Owned;
		Missile = null;

		if (GameSession.Current != null)
		{
			for (int i = 0; i < GameSession.Current.HitMissiles.Count; i++)
				if (GameSession.Current.HitMissiles[i].Origin == Id)
				{
					GameSession.Current.HitMissiles.RemoveAt(i);
					i--;
				}
		}

		Regions.Instance.RecalculateAvailability();

		Alpha.Player.RealPlayer.RegionsInvaded++;

		// BestInvasion keeps the highest owned-region count reached in the session.
		if (GameSession.Current.BestInvasion < Regions.Instance.GetOwnedRegionsCount())
			GameSession.Current.BestInvasion = Regions.Instance.GetOwnedRegionsCount();

		AchievementProgress.IncreaseBy(Alpha.Player.RealPlayer.Achievements.FindAchievement("Militaristic"), 1);
		AchievementProgress.IncreaseBy(Alpha.Player.RealPlayer.Achievements.FindAchievement("Commander"), 1);
	}

    public void ResetReputationChanges()
    {
		for (int i = 0; i < Factions.Length; i++)
			Factions[i].ReputationChanges = 0;
    }
	
	public void Serialize(BinaryWriter writer)
	{
		writer.Write(Id);
		
		for (int i = 0; i < 6; i++)
			Factions[i].Serialize(writer);
		
		writer.Write(MayorLeft);
		writer.Write((int)State);
		// A presence flag is written ahead of the missile, so the reader knows whether a missile
		// record follows.
		writer.Write(Missile != null);
		
		if (Missile != null)
			Missile.Serialize(writer);

		writer.Write(LastIncome);
		writer.Write(AdditionalOutcome);
		writer.Write(SafeZoneUntil);
		writer.Write(LastAudienceFaction);
		if (_activeTrouble != null)
		{
			writer.Write(true);
			_activeTrouble.Serialize(writer);
		}
		else
		{
		    writer.Write(false);
		}
		
		// HoldedTime is written through the field, so saving does not raise the achievement
		// progress that the property setter adds.
		writer.Write(_holdedTime);
		
		// The event count is written before the events so the reader knows how many to read.
		writer.Write(Events.Count);
		for (int i = 0; i < Events.Count; i++)
			Events[i].Serialize(writer);

		OilDerrick.Serialize(writer);
		Jail.Serialize(writer);
		Bank.Serialize(writer);
		AgitpropTower.Serialize(writer);

		writer.Write(WarSafeZone);
	}
	
	/// <summary>
	/// Mirrors Serialize field for field. Factions are rebuilt as a new 6-element array, and the
	/// building objects are replaced by fresh ones read from the stream.
	/// </summary>
	public void Deserialize(BinaryReader reader)
	{
		Id = reader.ReadInt32();
		
		Factions = new Faction[6];
		for (int i = 0; i < 6; i++)
			Factions[i] = new Faction(reader);
		
		MayorLeft = reader.ReadInt32();
		State = (States)reader.ReadInt32();
		if (reader.ReadBoolean())
			Missile = new Missile(reader);

		LastIncome = reader.ReadInt32();
		AdditionalOutcome = reader.ReadInt32();
		SafeZoneUntil = reader.ReadInt32();
		LastAudienceFaction = reader.ReadInt32();

		if (reader.ReadBoolean())
		{
			_activeTrouble = new RegionTrouble(reader);
		}

		// Read into the field directly, so loading does not add "Willpower" progress.
		_holdedTime = reader.ReadInt32();
		
		int eventsCount = reader.ReadInt32();
		if (eventsCount > 0)
            for (int i = 0; i < eventsCount; i++)
                Events.Add(new RegionEvent(reader));
		
		OilDerrick = new OilDerrick(reader);
        Jail = new Jail(reader);
        Bank = new Bank(reader);
        AgitpropTower = new AgitpropTower(reader);

		// Saves older than version 1.1 end before WarSafeZone, so those loads keep its default of
		// 0. The check reads GameSession.Current.Version, so the session must already be set when
		// loading.
		if (Help.ToVersion(GameSession.Current.Version) < new Version(1, 1))
			return;

		WarSafeZone = reader.ReadInt32();
	}
}

/// <summary>
/// Owns the array of all regions and the index of the home region. Region.Lost and Region.Invade
/// reach it through the static Instance.
/// </summary>
public class Regions : ISerializable
{
	private static Regions _instance = null;
	/// <summary>
	/// The first access without an assigned instance creates a new world. Loading code can assign a
	/// deserialized instance instead.
	/// </summary>
	public static Regions Instance
	{
		get 
		{
			if (_instance == null)
				_instance = new Regions();

			return _instance;
		}
		set
		{
			_instance = value;
		}
	}

	/// <summary>
	/// Re-reads every faction's localized name. It does nothing when no instance exists, and it
	/// does not create one.
	/// </summary>
	public static void UpdateFactionNames()
	{
		if (_instance == null || _instance.All == null)
			return;

		for (int i = 0; i < _instance.All.Length; i++)
			for (int j = 0; j < _instance.All[i].Factions.Length; j++)
				_instance.All[i].Factions[j].Name = LangLibrary.GetText("Fractions." + _instance.All[i].Factions[j].KeyName);
	}

	private int _home = 0;
	/// <summary>
	/// Indexes All directly, so _home must lie within the array bounds.
	/// </summary>
	public Region Home { get { return All[_home]; } }
	public Region[] All;
	
	/// <summary>
	/// Creates regions 0..12, marks the home region (index 0 at construction) Owned, and derives
	/// the initial Available set from its neighbours.
	/// </summary>
	public Regions()
	{
		All = new Region[13];
		for (int i = 0; i < 13; i++)
		{
			All[i] = new Region(i);
			if (i == _home)
				All[i].State = Region.States.Owned;
		}
		
		RecalculateAvailability();
	}
	
	public Regions(BinaryReader reader)
	{
		Deserialize(reader);
	}
	
	/// <summary>
	/// Only changes the index. The region states are not updated.
	/// </summary>
	public void SetHome(int idx)
	{
		_home = idx;
	}
	
	/// <summary>
	/// Returns the number of hops between regions, or Int32.MaxValue when to is unreachable from
	/// from. For example, 0→3 gives 3, via 0-1-2-3 or 0-6-5-3.
	/// </summary>
	public int GetDistanceBetween(int from, int to)
	{
		int[] distances = new int[13];
		bool[] progress = new bool[13];
		
		for (int i = 0; i < 13; i++)
			distances[i] = Int32.MaxValue;		
		distances[from] = 0;
		
		SetDistancesFrom(from, ref distances, ref progress);
		
		return distances[to];
	}
	
	/// <summary>
	/// A depth-first search that re-explores a node whenever a shorter path to it is found.
	/// progress marks the nodes on the current path, which prevents cycles, and is cleared on
	/// return so other paths can revisit the node.
	/// </summary>
	private void SetDistancesFrom(int from, ref int[] distances, ref bool[] progress)
	{
		progress[from] = true;
		
		for (int i = 0; i < All[from].Neighbours.Length; i++)
		{
			int idx = All[from].Neighbours[i];
			if (!progress[idx] && distances[idx] > distances[from] + 1)
			{
				distances[idx] = distances[from] + 1;
				SetDistancesFrom(idx, ref distances, ref progress);
			}
		}
		
		progress[from] = false;
	}

	public void RecalculateAvailability()
	{
		// Every Available region is first reset to Unavailable, so a region loses availability
		// once no owned neighbour remains. Owned regions are never touched.
		Region[] availableRegions = All.Where(r => r.State == Region.States.Available).ToArray();  
		for (int i = 0; i < availableRegions.Length; i++)
			availableRegions[i].State = Region.States.Unavailable;

		for (int i = 0; i < All.Length; i++)
		{
			if (All[i].State == Region.States.Owned)
			{
				for (int j = 0; j < All[i].Neighbours.Length; j++)
				{
					// Only Unavailable neighbours are promoted, so Owned neighbours keep their
					// state.
					if (All[All[i].Neighbours[j]].State == Region.States.Unavailable)
						All[All[i].Neighbours[j]].State = Region.States.Available;
				}
			}
		}
	}

	public int GetOwnedRegionsCount()
	{
		Region[] regionsList = All;
		int count = 0;
		foreach (Region reg in regionsList)
			if (reg.State == Region.States.Owned)
				count++;
		
		return count;
	}
	
	/// <summary>
	/// True only when every region is owned. An empty array also yields true.
	/// </summary>
	public bool CheckWorldInvaded()
	{
		Region[] regions = All;
		
		for (int i = regions.Length - 1; i >= 0; i--)
		{
			if (regions[i].State != Region.States.Owned)
				return false;
		}

		return true;
	}
	
	public void Serialize(BinaryWriter writer)
	{
		// The home index and the region count come first. Deserialize reads them back in the same
		// order.
		writer.Write(_home);
		
		writer.Write(All.Length);
		for (int i = 0; i < All.Length; i++)
			All[i].Serialize(writer);
	}
	
	public void Deserialize(BinaryReader reader)
	{
		_home = reader.ReadInt32();
		
		int length = reader.ReadInt32();
		// The array length comes from the stream rather than the fixed 13, and each region
		// rebuilds its map data by Id as it loads.
		All = new Region[length];
		for (int i = 0; i < length; i++)
		{
			All[i] = new Region(reader);
		}
	}
}
