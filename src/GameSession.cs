/*
 * Holds the state of one game session in a single static instance and stores it under the
 * "session" storage entry in a hand-written binary format. Load creates the instance and fills it
 * from the save. If that fails it tries a backup copy, then falls back to a full reset, and
 * finally switches to the main menu or gameplay scene. Save writes the session back, or deletes
 * the entry when there is no session. Serialize and Deserialize must keep exactly the same field
 * order, and the two offer timers turn stored timestamps into remaining seconds for sale
 * countdowns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameSession : ISerializable
{
    /// <summary>
    /// Stored as a single byte in the save; Map starts at 1, so the following members are 2 through
    /// 7 and renumbering them changes what existing saves load as.
    /// </summary>
    public enum States : byte
    {
        Map = 1,
        Audience,
        Question,
        Report,
        Result,
        Army,
        BrokersBoard
    }

    private const string FILE_NAME = "session";

    /// <summary>
    /// -1 marks a value never set; the Money getter replaces it with GameConst.STARTING_MONEY on
    /// first read.
    /// </summary>
    private int _money = -1;

    /// <summary>
    /// Same -1 sentinel as _money, turned into 1 by the Turns getter.
    /// </summary>
    private int _turns = -1;

    private int _moneySpend;

    /// <summary>
    /// The session that the static Save and Load work on; when it is null, Save deletes the stored
    /// entry instead of writing.
    /// </summary>
    public static GameSession Current;

    public bool OnMainMenu = true;

    public GameSession.States State = GameSession.States.Map;

    /// <summary>
    /// Overwritten by the version string read from a save; Serialize writes the literal "1.2"
    /// rather than this field.
    /// </summary>
    public string Version = "1.2";

    public int BestInvasion = 1;

    public int CoinsSpend;

    public List<Missile> HitMissiles = new List<Missile>();

    public int BattlesCount;

    public Vector2 MapPosition = Vector2.zero;

    public Vector2 MapAnchorPoint = Vector2.zero;

    /// <summary>
    /// Only x is saved; on load y is set equal to x, so a restored scale is always uniform.
    /// </summary>
    public Vector2 MapScale = Vector2.zero;

    public int MaxCapturedRegions;

    public int MapRegionInvaded = -1;

    public int MapRegionLost = -1;

    public int CompletedQuestsCount;

    public int CoinsFromQuestions;

    public int CoinsFromQuests;

    public List<int> RemovedQuestions = new List<int>();

    public int LastArmySize;

    public int MaxOilDerricsLevel;

    public int RegionInvadingCount;

    public bool CoinsBundleOfferDismissed;

    /// <summary>
    /// Deadline of the unlock-more-cards offer in UTC, persisted as ticks.
    /// </summary>
    private DateTime _unlockMoreCardsOfferTime;

    public bool UnlockMoreCardsOfferActive;

    public bool UnlockMoreCardsOfferDismissed;

    public bool LikeItOfferDismissed;

    public bool WorldInvaded;

    public int ArmyRest;

    public string Mark = "Result.Nothing";

    public bool SecurityBought;

    public Region ActiveRegion;

    /// <summary>
    /// Extra keyed values written at the very end of the save; AddValue inserts a new key or
    /// replaces an existing one.
    /// </summary>
    public Dictionary<string, SerializableValue> StateValues = new Dictionary<string, SerializableValue>();
    public int Money
    {
        get
        {
            if (this._money == -1)
            {
                this._money = GameConst.STARTING_MONEY;
            }
            return this._money;
        }
        set
        {
            // The change event is raised with the new amount before the field is assigned.
            Events.Instance.Raise(new MoneyChangedEvent(value));
            this._money = value;
        }
    }

    public int Turns
    {
        get
        {
            if (this._turns == -1)
            {
                this._turns = 1;
            }
            return this._turns;
        }
        set
        {
            Events.Instance.Raise(new TurnsChangedEvent(value));
            this._turns = value;
        }
    }

    public int MoneySpend
    {
        get
        {
            return this._moneySpend;
        }
        set
        {
            // Forwards only the difference to the player's lifetime total: going from 50 to 80
            // adds 30 there, and lowering the value subtracts.
            Alpha.Player.RealPlayer.TotalMoneySpend += value - this._moneySpend;
            this._moneySpend = value;
        }
    }

    private Regions Regions
    {
        get
        {
            return Regions.Instance;
        }
        set
        {
            Regions.Instance = value;
        }
    }

    /// <summary>
    /// Returns seconds left on the unlock-more-cards sale, or 0 before three battles. The first
    /// qualifying call starts a 3540-second countdown and marks the offer active; later calls
    /// return the time to the stored deadline, e.g. 600 seconds after the start gives 2940, clamped
    /// to 0 once it has passed.
    /// </summary>
    public float GetUnlockMoreCardsSaleTime()
    {
        float result = 0f;
        if (this.BattlesCount >= 3)
        {
            if (!this.UnlockMoreCardsOfferActive)
            {
                result = 3540f;
                this._unlockMoreCardsOfferTime = DateTime.UtcNow.AddSeconds((double)result);
                this.UnlockMoreCardsOfferActive = true;
            }
            else
            {
                result = (float)this._unlockMoreCardsOfferTime.Subtract(DateTime.UtcNow).TotalSeconds;
                if (result < 0f)
                {
                    result = 0f;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Moves the deadline to now, so the next GetUnlockMoreCardsSaleTime on an active offer returns
    /// 0.
    /// </summary>
    public void ResetUnlockMoreCardsSaleTime()
    {
        this._unlockMoreCardsOfferTime = DateTime.UtcNow;
    }

    /// <summary>
    /// Returns seconds left on the coins bundle sale, or 0 before three region invasions, measured
    /// from the player's TokensOfferTimeStamp.
    /// </summary>
    public float GetCoinsBundleSaleTime()
    {
        float result = 0f;
        if (this.RegionInvadingCount >= 3)
        {
            DateTime utcNow = DateTime.UtcNow;
            result = (float)utcNow.Subtract(Alpha.Player.RealPlayer.TokensOfferTimeStamp).TotalSeconds;
            // A stamp in the future, or one 172800 seconds or more old, restarts the countdown
            // from now at the full 3540 seconds.
            if (result <= 0f || result >= 172800f)
            {
                result = 3540f;
                Alpha.Player.RealPlayer.TokensOfferTimeStamp = utcNow;
            }
            else if (result >= 3540f)
            {
                // Between 3540 and 172800 seconds elapsed the sale has run out, so 0 is reported
                // until the restart window is reached.
                result = 0f;
            }
            else
            {
                // Otherwise the remainder is returned: 1000 seconds elapsed gives 2540.
                result = 3540f - result;
            }
        }
        return result;
    }

    public void ResetCoinsBundleSaleTime()
    {
        // Backdates the stamp by 3540 seconds, so the next GetCoinsBundleSaleTime sees an expired
        // sale and returns 0 until the 172800-second restart.
        Alpha.Player.RealPlayer.TokensOfferTimeStamp = DateTime.UtcNow.AddSeconds(-3540.0);
    }

    public void AddValue(string key, SerializableValue value)
    {
        if (this.StateValues.ContainsKey(key))
        {
            this.StateValues[key] = value;
            return;
        }
        this.StateValues.Add(key, value);
    }

    public static void Save()
    {
        if (GameSession.Current != null)
        {
            Storage.Save(GameSession.Current, "session");
            return;
        }
        Storage.Delete("session");
    }

    /// <summary>
    /// With no saved session it goes straight to the main menu and leaves Current as it was;
    /// otherwise it builds a fresh session and loads into it.
    /// </summary>
    public static void Load()
    {
        if (Storage.FileExists("session"))
        {
            GameSession.Current = new GameSession();
            GameSession.Current.LoadFromSave();
            return;
        }
        SceneTranslatorManager.Instance.SwitchScene("MainMenu", new VerticalSceneTranslator(0f));
    }

    private void LoadFromSave()
    {
        try
        {
            Storage.Load(GameSession.Current, "session", false);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            Debug.LogWarning("Session save file is corrupted! Trying to load from backup...");
            // The failed read may already have appended entries, and loading adds to these two
            // collections rather than replacing them, so they are emptied before the second
            // attempt.
            GameSession.Current.RemovedQuestions.Clear();
            GameSession.Current.StateValues.Clear();
            try
            {
                // Second attempt, with the flag set to true, following the warning about loading
                // from backup.
                Storage.Load(GameSession.Current, "session", true);
            }
            catch (Exception ex2)
            {
                Debug.LogException(ex2);
                // Both reads failed, so the game is reset and the player is sent to the main menu.
                Help.ResetGame(false);
                SceneTranslatorManager.Instance.SwitchScene("MainMenu", new VerticalSceneTranslator(0f));
                return;
            }
        }
        // The restored OnMainMenu flag decides which scene the player resumes in.
        if (GameSession.Current.OnMainMenu)
        {
            SceneTranslatorManager.Instance.SwitchScene("MainMenu", new VerticalSceneTranslator(0f));
            return;
        }
        SceneTranslatorManager.Instance.SwitchScene("Gameplay", new VerticalSceneTranslator(1f));
    }
    /// <summary>
    /// Writes fields in a fixed order that Deserialize reads back one for one; adding, removing or
    /// reordering a write here without the matching read there shifts every later field.
    /// </summary>
    public void Serialize(System.IO.BinaryWriter writer)
    {
        writer.Write("1.2");
        writer.Write(this.OnMainMenu);
        writer.Write((byte)this.State);
        writer.Write(this._money);
        writer.Write(this._turns);
        writer.Write(this._moneySpend);
        writer.Write(this.CoinsSpend);
        writer.Write(this.ArmyRest);
        writer.Write(this.SecurityBought);
        writer.Write(this.BestInvasion);
        writer.Write(this.BattlesCount);
        writer.Write(this.LastArmySize);
        writer.Write(this.MaxOilDerricsLevel);
        writer.Write(this.RemovedQuestions.Count);
        for (int i = 0; i < this.RemovedQuestions.Count; i++)
        {
            writer.Write(this.RemovedQuestions[i]);
        }
        writer.Write(this.Mark);
        Regions.Serialize(writer);
        // A presence flag comes before the region Id, so a missing ActiveRegion is stored as one
        // false byte with no Id.
        writer.Write(!(this.ActiveRegion == null));
        if (this.ActiveRegion != null)
        {
            writer.Write(this.ActiveRegion.Id);
        }
        Help.Write(writer, this.MapPosition);
        Help.Write(writer, this.MapAnchorPoint);
        writer.Write(this.MapScale.x);
        writer.Write(this.MapRegionInvaded);
        writer.Write(this.MapRegionLost);
        writer.Write(this.WorldInvaded);
        writer.Write(this.LikeItOfferDismissed);
        writer.Write(this.UnlockMoreCardsOfferActive);
        writer.Write(this.UnlockMoreCardsOfferDismissed);
        writer.Write(this._unlockMoreCardsOfferTime.Ticks);
        writer.Write(this.RegionInvadingCount);
        writer.Write(this.CoinsBundleOfferDismissed);
        writer.Write(this.MaxCapturedRegions);
        writer.Write(this.CompletedQuestsCount);
        writer.Write(this.CoinsFromQuestions);
        writer.Write(this.CoinsFromQuests);
        writer.Write(this.HitMissiles.Count);
        for (int j = 0; j < this.HitMissiles.Count; j++)
        {
            this.HitMissiles[j].Serialize(writer);
        }
        // The analytics cache writes its own block here, between the missiles and the state
        // values.
        AnalyticsHelper.Instance.SerializeGameSessionCache(writer);
        // Lets the gameplay root control store its state into StateValues just before they are
        // written; outside the gameplay scene this step is skipped.
        if (Gameplay.Instance != null && Gameplay.Instance.RootControl != null)
        {
            Gameplay.Instance.RootControl.SaveState(GameSession.Current);
        }
        // A null dictionary is written as a count of 0, which Deserialize reads as no entries.
        if (this.StateValues == null)
        {
            writer.Write(0);
            return;
        }
        writer.Write(this.StateValues.Count);
        foreach (KeyValuePair<string, SerializableValue> current in this.StateValues)
        {
            writer.Write(current.Key);
            current.Value.Serialize(writer);
        }
    }

    /// <summary>
    /// Fills this instance from a stream written by Serialize. RemovedQuestions and StateValues
    /// entries are added to the existing collections, and the regions are rebuilt as a new
    /// Regions.Instance.
    /// </summary>
    public void Deserialize(System.IO.BinaryReader reader)
    {
        this.Version = reader.ReadString();
        this.OnMainMenu = reader.ReadBoolean();
        this.State = (GameSession.States)reader.ReadByte();
        this._money = reader.ReadInt32();
        this._turns = reader.ReadInt32();
        this._moneySpend = reader.ReadInt32();
        this.CoinsSpend = reader.ReadInt32();
        this.ArmyRest = reader.ReadInt32();
        this.SecurityBought = reader.ReadBoolean();
        this.BestInvasion = reader.ReadInt32();
        this.BattlesCount = reader.ReadInt32();
        this.LastArmySize = reader.ReadInt32();
        this.MaxOilDerricsLevel = reader.ReadInt32();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            this.RemovedQuestions.Add(reader.ReadInt32());
        }
        this.Mark = reader.ReadString();
        // Regions must be rebuilt before the active region lookup just below, which indexes
        // Regions.Instance.All by the saved Id.
        Regions.Instance = new Regions(reader);
        if (reader.ReadBoolean())
        {
            this.ActiveRegion = Regions.Instance.All[reader.ReadInt32()];
        }
        this.MapPosition = Help.ReadVector2(reader);
        this.MapAnchorPoint = Help.ReadVector2(reader);
        this.MapScale.x = reader.ReadSingle();
        this.MapScale.y = this.MapScale.x;
        this.MapRegionInvaded = reader.ReadInt32();
        this.MapRegionLost = reader.ReadInt32();
        this.WorldInvaded = reader.ReadBoolean();
        this.LikeItOfferDismissed = reader.ReadBoolean();
        this.UnlockMoreCardsOfferActive = reader.ReadBoolean();
        this.UnlockMoreCardsOfferDismissed = reader.ReadBoolean();
        this._unlockMoreCardsOfferTime = new DateTime(reader.ReadInt64());
        this.RegionInvadingCount = reader.ReadInt32();
        this.CoinsBundleOfferDismissed = reader.ReadBoolean();
        this.MaxCapturedRegions = reader.ReadInt32();
        this.CompletedQuestsCount = reader.ReadInt32();
        this.CoinsFromQuestions = reader.ReadInt32();
        this.CoinsFromQuests = reader.ReadInt32();
        count = reader.ReadInt32();
        // Unlike RemovedQuestions, this list is replaced rather than appended to, and is sized by
        // the saved count.
        this.HitMissiles = new List<Missile>(count);
        for (int j = 0; j < count; j++)
        {
            this.HitMissiles.Add(new Missile(reader));
        }
        AnalyticsHelper.Instance.DeserializeGameSessionCache(reader);
        int valuesCount = reader.ReadInt32();
        if (valuesCount > 0)
        {
            for (int k = 0; k < valuesCount; k++)
            {
                this.StateValues.Add(reader.ReadString(), new SerializableValue(reader));
            }
        }
    }
}
