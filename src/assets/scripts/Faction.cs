/*
 * Tracks one faction's standing: a reputation clamped by the current trouble, jail state,
 * warnings, popular passion, and a running total of reputation changes. Reputation writes go
 * through the property, which ignores them while Jailed is above zero. StartWar and SetJailed
 * therefore set the trouble or the reputation before anything that would block or reshape the
 * write. Serialize and Deserialize handle fields in the same order, with ReputationChanges last so
 * that saves older than version 1.1 can omit it.
 */
using System.IO;
using System.Linq;

using static Alpha.Player;

public class Faction : ISerializable
{
    public int Id;
    public string Name;
    public string KeyName;
    private int _reputation;
    public int ReputationChanges;
    public FactionTrouble ActiveTrouble;
    public bool JustJailed;
    public int Jailed;
    public int JailedCounter;
    private int _warnings;
    public int PopularPassion;

    public Faction(){}

    public Faction(int id, string keyName)
    {
        Id = id;
        KeyName = keyName;

        Name = LangLibrary.GetText("Fractions." + keyName);

        // This goes through the property before Jailed is assigned, while Jailed is still 0, so
        // the write is accepted. The 7 it adds to ReputationChanges is cleared below.
        Reputation = 7;
        Jailed = -1;
        JailedCounter = 0;
        _warnings = 0;
        PopularPassion = 0;
        ReputationChanges = 0;
    }

    public Faction(BinaryReader reader)
    {
        Deserialize(reader);

        Name = LangLibrary.GetText("Fractions." + KeyName);
    }

    public int Reputation
    {
        get { return _reputation; }
        set
        {
            if (Jailed > 0)
            {
                return;
            }
            
            int maxNormalReputation = ActiveTrouble != null && ActiveTrouble.Type == FactionTrouble.Types.War ?
                                      10 : GameConst.REPUTATION_MAX_TWICE;
            
            // Clamps to 0..10 during a war and to 0..REPUTATION_MAX_TWICE otherwise. For example,
            // at war a change from 7 to 12 stores 10 and adds 3 to ReputationChanges.
            var clampedValue = value < 0 ? 0 : value > maxNormalReputation ? maxNormalReputation : value;
            ReputationChanges += clampedValue - _reputation;
            _reputation = clampedValue;
        }
    }

    public int Warnings
    {
        get { return _warnings; }
        // Every assignment, even of the same value, adds 1 to the Risk achievement; Deserialize
        // writes the field directly to avoid that.
        set
        {
            _warnings = value;
            AchievementProgress.IncreaseBy(Alpha.Player.RealPlayer.Achievements.FindAchievement("Risk"), 1);
        }
    }

    public System.Collections.Generic.List<CardData> Cards
    {
        get
        {
            return CardsLibrary.Cards.Where(c => (c.Faction == Id && !c.IsToken))
                                     .OrderByDescending(c => c.Cost).ToList();
        }
    }

    public void StartWar()
    {
        PopularPassion = 0;
        ActiveTrouble = new FactionTrouble(FactionTrouble.Types.War);
        // ActiveTrouble is set first so this write is clamped against the war limit of 10.
        Reputation = 5;
        ReputationChanges = 0;
    }

    public void SetJailed(int jailBy)
    {
	    Reputation = 5;
        Jailed = jailBy;
        JustJailed = true;
        JailedCounter++;
        AchievementProgress.IncreaseBy(Alpha.Player.RealPlayer.Achievements.FindAchievement("Punisher"), 1);
    }

    #region Saveing

    public void Serialize(BinaryWriter writer)
    {
        writer.Write(Id);
        writer.Write(KeyName);
        writer.Write(Reputation);
        writer.Write(Jailed);
        writer.Write(JailedCounter);
        writer.Write(_warnings);
        writer.Write(PopularPassion);

        if (ActiveTrouble != null)
        {
            writer.Write(true);
            ActiveTrouble.Serialize(writer);
        }
        else
        {
            writer.Write(false);
        }

        writer.Write(ReputationChanges);
    }

    public void Deserialize(BinaryReader reader)
    {
        Id = reader.ReadInt32();
        KeyName = reader.ReadString();
        // This runs the property while ActiveTrouble is still null, so the loaded value is clamped
        // against the non-war limit.
        Reputation = reader.ReadInt32();
        Jailed = reader.ReadInt32();
        JailedCounter = reader.ReadInt32();
        _warnings = reader.ReadInt32();
        PopularPassion = reader.ReadInt32();

        if (reader.ReadBoolean())
        {
            ActiveTrouble = new FactionTrouble(reader);
        }
        
        if (Help.ToVersion(GameSession.Current.Version) < new System.Version(1, 1))
        {
            ReputationChanges = 0;
        }
        else
        {
            ReputationChanges = reader.ReadInt32();
        }
    }

    #endregion
}
