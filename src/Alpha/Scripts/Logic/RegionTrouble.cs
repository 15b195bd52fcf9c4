/*
 * Describes a cataclysm or plague on a region. Only Type and StartedTurn are saved. On load,
 * Create rebuilds Id, localized Name and KeyName from the type.
 */
using System;
using System.IO;

public class RegionTrouble : ISerializable
{
    public enum Types : byte { Cataclysm = 0, Plague = 1 }

    public int Id;
    public string Name;
    public string KeyName;
	public Types Type;
	public int StartedTurn;

    public RegionTrouble(Types type)
    {
        Type = type;
        Create();
        StartedTurn = GameSession.Current.Turns;
    }

    public RegionTrouble(BinaryReader reader)
    {
        Deserialize(reader);
    }

    /// <summary>
    /// A type other than the two listed leaves Id at 0 and Name and KeyName null.
    /// </summary>
    private void Create()
    {
        switch (Type)
        {
            case Types.Cataclysm:
                Id = 1000;
                Name = LangLibrary.GetText("Actions.Cataclysm");
                KeyName = "Cataclysm";
                break;
            case Types.Plague:
                Id = 1001;
                Name = LangLibrary.GetText("Actions.Plague");
                KeyName = "Plague";
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Id, Name and KeyName are not written, since Create derives them from Type.
    /// </summary>
    public void Serialize(BinaryWriter writer)
    {
        writer.Write((byte)Type);
        writer.Write(StartedTurn);
    }

    public void Deserialize(BinaryReader reader)
    {
        Type = (Types)reader.ReadByte();
        // Must come after reading Type, because Create switches on it.
        Create();
        StartedTurn = reader.ReadInt32();
    }
}
