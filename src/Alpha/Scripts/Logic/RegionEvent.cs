/*
 * Records a typed region event with the turn it began, whether it was noticed and an optional
 * faction index, and saves these to a binary stream. Serialize and Deserialize must keep the same
 * field order: a type byte, the start turn, the noticed flag, then the faction.
 */
using System;
using System.IO;

public class RegionEvent : ISerializable
{
    public enum Types : byte
    {
        PopularPassion,
        War,
        Cataclysm,
        Plague,
        AssassinationWarning,
        PlotWarning,
        Assassination,
        Sabotage,
		WarVictory,
        OverflowWarning,
        WarStarted
    }
	
	public Types Type;
	public int StartTurn;
	public bool WasNoticed;
    public int Faction;
	
	/// <summary>
	/// Leaves every field at its default, so Faction is 0 here rather than -1.
	/// </summary>
	public RegionEvent()
	{
	}

    /// <summary>
    /// A faction of -1 means none was given. StartTurn is read from the current session, so one
    /// must exist.
    /// </summary>
    public RegionEvent(Types type, int faction = -1)
    {
        Type = type;
        StartTurn = GameSession.Current.Turns;
        this.Faction = faction;
    }
	
	public RegionEvent(BinaryReader reader)
	{
		Deserialize(reader);
	}
	
	public void Deserialize(BinaryReader reader)
	{
		Type = (Types)reader.ReadByte();
		StartTurn = reader.ReadInt32();
		WasNoticed = reader.ReadBoolean();
	    Faction = reader.ReadInt32();
	}
	
	public void Serialize(BinaryWriter writer)
	{
		writer.Write((byte)Type);
		writer.Write(StartTurn);
		writer.Write(WasNoticed);
        writer.Write(Faction);
    }
}
