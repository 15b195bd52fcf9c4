/*
 * Describes one trouble affecting a faction. Only its type and start turn are stored; its id,
 * display name and key are rebuilt from the type.
 */
using System.IO;

public class FactionTrouble : ISerializable
{
    public enum Types : byte
    {
        Plot,
        War,
	    Attempt,
        /// <summary>
        /// Rebellion shares Plot's value, so both reach the Plot case in Create and serialize as
        /// the same byte.
        /// </summary>
        Rebellion = Plot
    }

    public int Id;
    public string Name;
    public string KeyName;
    public Types Type;
	public int StartedTurn;

    public FactionTrouble(Types type)
    {
        Type = type;
        Create();
		StartedTurn = GameSession.Current.Turns;
    }

    public FactionTrouble(BinaryReader reader)
    {
        Deserialize(reader);
    }

    private void Create()
    {
        switch (Type)
        {
            case Types.Plot:
                Id = 2000;
                Name = LangLibrary.GetText("Action.Plot");
                KeyName = "Delation";
                break;
            case Types.War:
                Id = 2001;
                Name = LangLibrary.GetText("Actions.War");
                KeyName = "War";
                break;
            case Types.Attempt:
                Id = 2002;
                Name = LangLibrary.GetText("Actions.Attempt");
                KeyName = "Attempt";
                break;
        }
    }

    #region Saving

    public void Serialize(BinaryWriter writer)
    {
        writer.Write((byte)Type);
		writer.Write(StartedTurn);
    }

    public void Deserialize(BinaryReader reader)
    {
        Type = (Types)reader.ReadByte();
        // Create must run after Type is read, since it sets Id, Name and KeyName from it; an
        // unknown byte leaves them unset.
        Create();
		StartedTurn = reader.ReadInt32();
    }

    #endregion
}
