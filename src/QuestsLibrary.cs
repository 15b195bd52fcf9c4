/*
 * Holds a static table of quest definitions. Each entry pairs an id, a reward and a target value
 * with a Value delegate that reads live progress from player statistics, the current session or
 * the owned regions. FindData looks up an entry by id. The two private helpers scan only owned
 * regions and report the best single region, so progress is never summed across regions. The
 * delegates run at call time and dereference Alpha.Player.RealPlayer and Regions.Instance
 * directly, so those must exist whenever a Value is read.
 */
using System;
using UnityEngine;

/// <summary>
/// Соответствия миссий таргетам и прочее для игровых миссий.
/// </summary>
public static class QuestsLibrary
{
    /// <summary>
    /// Selects the strict or exact test that AnyFactionQuest applies to each faction's reputation
    /// against its threshold.
    /// </summary>
    private enum Comparison
    {
        More,
        Less,
        Equal
    }
    
    /// <summary>
    /// Ids are not contiguous; 33, 45 and 47 have no entry. FindData returns the first match, so an
    /// id that appears twice is reachable only through its earlier entry.
    /// </summary>
    public static QuestData[] All = new QuestData[]
    {
	    new QuestData
	    {
		    // This Value is the largest number of factions with reputation below 4 in any one
		    // owned region, and the quest target is 4 such factions. SkipPreset and OneSession are
		    // only carried here; their meaning lies in the code that reads the entries. The
		    // session-based entries (ids 9, 10 and 44) return 0 when GameSession.Current is null.
		    Id = 2,
		    Reward = 10,
		    TargetValue = 4,
		    SkipPreset = true,
		    Value = () => AnyFactionQuest(4, Comparison.Less)
	    },
	    new QuestData
	    {
		    Id = 3,
		    Reward = 10,
		    TargetValue = 3,
		    SkipPreset = true,
		    Value = () => AnyFactionQuest(10, Comparison.More)
	    },
	    new QuestData
	    {
		    Id = 4,
		    Reward = 10,
		    TargetValue = 3,
		    SkipPreset = true,
		    Value = () => AnyFactionQuest(4, Comparison.Equal)
	    },
	    new QuestData
	    {
		    Id = 5,
		    Reward = 15,
		    TargetValue = 4,
		    SkipPreset = true,
		    Value = () => AnyFactionQuest(10, Comparison.More)
	    },
	    new QuestData
	    {
		    Id = 6,
		    Reward = 10,
		    TargetValue = 1,
		    SkipPreset = true,
		    Value = () => AnyFactionQuest(19, Comparison.Equal)
	    },
	    new QuestData
	    {
		    Id = 7,
		    Reward = 10,
		    TargetValue = 5000000,
		    Value = () => Alpha.Player.RealPlayer.TotalMoneyIncome
	    },
	    new QuestData
	    {
		    Id = 8,
		    Reward = 15,
		    TargetValue = 20000000,
		    Value = () => Alpha.Player.RealPlayer.TotalMoneyIncome
	    },
	    new QuestData
	    {
		    Id = 9,
		    Reward = 10,
		    TargetValue = 25,
		    SkipPreset = true,
		    Value = () => GameSession.Current != null ? GameSession.Current.Turns : 0
	    },
	    new QuestData
	    {
		    Id = 10,
		    Reward = 15,
		    TargetValue = 50,
		    SkipPreset = true,
		    Value = () => GameSession.Current != null ? GameSession.Current.Turns : 0
	    },
	    new QuestData
	    {
		    Id = 11,
		    Reward = 10,
		    TargetValue = 30,
		    Value = () => Alpha.Player.RealPlayer.GetAudienceCount(Regions.Instance.Home.Factions[(int)FactionsFactory.Factions.Mafia])
	    },
	    new QuestData
	    {
		    Id = 12,
		    Reward = 10,
		    TargetValue = 30,
		    Value = () => Alpha.Player.RealPlayer.GetAudienceCount(Regions.Instance.Home.Factions[(int)FactionsFactory.Factions.People])
	    },
	    new QuestData
	    {
		    Id = 13,
		    Reward = 10,
		    TargetValue = 30,
		    Value = () => Alpha.Player.RealPlayer.GetAudienceCount(Regions.Instance.Home.Factions[(int)FactionsFactory.Factions.Military])
	    },
	    new QuestData
	    {
		    Id = 14,
		    Reward = 10,
		    TargetValue = 30,
		    Value = () => Alpha.Player.RealPlayer.GetAudienceCount(Regions.Instance.Home.Factions[(int)FactionsFactory.Factions.Police])
	    },
	    new QuestData
	    {
		    Id = 15,
		    Reward = 10,
		    TargetValue = 30,
		    Value = () => Alpha.Player.RealPlayer.GetAudienceCount(Regions.Instance.Home.Factions[(int)FactionsFactory.Factions.RightDefenders])
	    },
	    new QuestData
	    {
		    Id = 16,
		    Reward = 10,
		    TargetValue = 30,
		    Value = () => Alpha.Player.RealPlayer.GetAudienceCount(Regions.Instance.Home.Factions[(int)FactionsFactory.Factions.Oligarchs])
	    },
	    new QuestData
	    {
		    Id = 17,
		    Reward = 10,
		    TargetValue = 10,
		    Value = () => Alpha.Player.RealPlayer.TotalJails
	    },
	    new QuestData
	    {
		    Id = 18,
		    Reward = 10,
		    TargetValue = 15,
		    SkipPreset = true,
		    Value = () => FactionReputationQuest(FactionsFactory.Factions.People)
	    },
	    new QuestData
	    {
		    Id = 19,
		    Reward = 10,
		    TargetValue = 13,
		    SkipPreset = true,
		    Value = () => FactionReputationQuest(FactionsFactory.Factions.Mafia)
	    },
	    new QuestData
	    {
		    Id = 20,
		    Reward = 10,
		    TargetValue = 13,
		    SkipPreset = true,
		    Value = () => FactionReputationQuest(FactionsFactory.Factions.Oligarchs)
	    },
	    new QuestData
	    {
		    Id = 21,
		    Reward = 10,
		    TargetValue = 15,
		    SkipPreset = true,
		    Value = () => FactionReputationQuest(FactionsFactory.Factions.Police)
	    },
	    new QuestData
	    {
		    Id = 22,
		    Reward = 10,
		    TargetValue = 15,
		    SkipPreset = true,
		    Value = () => FactionReputationQuest(FactionsFactory.Factions.RightDefenders)
	    },
	    new QuestData
	    {
		    Id = 23,
		    Reward = 10,
		    TargetValue = 13,
		    SkipPreset = true,
		    Value = () => FactionReputationQuest(FactionsFactory.Factions.Military)
	    },
	    new QuestData
	    {
		    Id = 24,
		    Reward = 10,
		    TargetValue = 30,
		    Value = () => Alpha.Player.RealPlayer.YesAnswers
	    },
	    new QuestData
	    {
		    Id = 25,
		    Reward = 10,
		    TargetValue = 30,
		    Value = () => Alpha.Player.RealPlayer.NoAnswers
	    },
	    new QuestData
	    {
		    Id = 26,
		    Reward = 10,
		    TargetValue = 30,
		    Value = () => Alpha.Player.RealPlayer.FactionIncome
	    },
	    new QuestData
	    {
		    Id = 27,
		    Reward = 15,
		    TargetValue = 60,
		    Value = () => Alpha.Player.RealPlayer.FactionIncome
	    },
	    new QuestData
	    {
		    Id = 28,
		    Reward = 10,
		    TargetValue = 2,
		    Value = () => Alpha.Player.RealPlayer.SecurityHired
	    },
	    new QuestData
	    {
		    Id = 29,
		    Reward = 10,
		    TargetValue = 10,
		    Value = () => Alpha.Player.RealPlayer.PopularPassionsAccepted
	    },
	    new QuestData
	    {
		    Id = 30,
		    Reward = 10,
		    TargetValue = 5,
		    Value = () => Alpha.Player.RealPlayer.RevoltsCrushed
	    },
	    new QuestData
	    {
		    Id = 31,
		    Reward = 15,
		    TargetValue = 3,
		    OneSession = true,
		    Value = () => Alpha.Player.RealPlayer.Cataclysms
	    },
	    new QuestData
	    {
		    Id = 32,
		    Reward = 10,
		    TargetValue = 3,
		    Value = () => Alpha.Player.RealPlayer.Plagues
	    },
	    new QuestData
	    {
		    Id = 34,
		    Reward = 15,
		    TargetValue = 3000000,
		    Value = () => Alpha.Player.RealPlayer.MoneyFromOil
	    },
	    new QuestData
	    {
		    Id = 35,
		    Reward = 10,
		    TargetValue = 5,
		    Value = () => Alpha.Player.RealPlayer.AgitpropsOuter
	    },
	    new QuestData
	    {
		    Id = 36,
		    Reward = 10,
		    TargetValue = 5,
		    Value = () => Alpha.Player.RealPlayer.BanksOuter
	    },
	    new QuestData
	    {
		    Id = 37,
		    Reward = 10,
		    TargetValue = 5,
		    Value = () => Alpha.Player.RealPlayer.JailsOuter
	    },
	    new QuestData
	    {
		    Id = 38,
		    Reward = 10,
		    TargetValue = 5,
		    Value = () => Alpha.Player.RealPlayer.OilDerricksOuter
	    },
	    new QuestData
	    {
		    Id = 39,
		    Reward = 10,
		    TargetValue = 3,
		    Value = () => Alpha.Player.RealPlayer.MayorsHired
	    },
	    new QuestData
	    {
		    Id = 40,
		    Reward = 10,
		    TargetValue = 3,
		    Value = () => Alpha.Player.RealPlayer.RegionsLeaved
	    },
	    new QuestData
	    {
		    Id = 41,
		    Reward = 10,
		    TargetValue = 5,
		    Value = () => Alpha.Player.RealPlayer.RegionsInvaded
	    },
	    new QuestData
	    {
		    Id = 42,
		    Reward = 15,
		    TargetValue = 10,
		    Value = () => Alpha.Player.RealPlayer.CardBattlesWon
	    },
	    new QuestData
	    {
		    Id = 43,
		    Reward = 10,
		    TargetValue = 10,
		    Value = () => Alpha.Player.RealPlayer.CardBattles
	    },
	    new QuestData
	    {
		    Id = 44,
		    Reward = 10,
		    TargetValue = 20,
		    SkipPreset = true,
		    Value = () => GameSession.Current != null ? GameSession.Current.LastArmySize : 0
	    },
	    new QuestData
	    {
		    Id = 46,
		    Reward = 10,
		    TargetValue = 100,
		    Value = () => Alpha.Player.RealPlayer.DamageDealtToHeroes
	    },
	    new QuestData
	    {
		    Id = 48,
		    Reward = 10,
		    TargetValue = 3,
		    SkipPreset =  true,
		    Value = () =>
		    {
			    // For id 48, progress is the highest oil derrick level among owned regions, which
			    // is 0 when no region is owned.
			    int max = 0;
			    for (int i = 0; i < Regions.Instance.All.Length; i++)
			    {
				    // Derricks in regions that are not owned are ignored, so a high-level derrick
				    // elsewhere gives no progress.
				    if (Regions.Instance.All[i].State != Region.States.Owned)
					    continue;
				    if(Regions.Instance.All[i].OilDerrick.Level > max)
					    max = Regions.Instance.All[i].OilDerrick.Level;
			    }
			    return max;
		    }
	    }
    };

    /// <summary>
    /// Scans All linearly and returns the first entry whose Id matches.
    /// </summary>
    public static QuestData? FindData(int id)
    {
	    for (int i = 0; i < All.Length; i++)
	    {
		    if (All[i].Id == id)
			    return All[i];
	    }
	    // Reached for ids without an entry, for example 33, so callers must handle the null
	    // result.
	    return null;
    }
    
    /// <summary>
    /// Людой фракций в городе
    /// </summary>
    private static int AnyFactionQuest(int target, Comparison comparison)
    {
	    // Starts at 0, so the result is 0 when no region is owned or no faction passes the test.
	    int max = 0;
	    for (int i = 0; i < Regions.Instance.All.Length; i++)
	    {
		    if(Regions.Instance.All[i].State != Region.States.Owned)
			    continue;
		    int count = 0;
		    for (int j = 0; j < Regions.Instance.All[i].Factions.Length; j++)
		    {
			    // More and Less are strict: with target 10, More needs reputation 11 or higher,
			    // and a reputation of exactly 10 counts only under Equal.
			    switch (comparison)
			    {
				    case Comparison.Equal:
				    {
					    if (Regions.Instance.All[i].Factions[j].Reputation == target)
						    count++;
				    }
					    break;
				    case Comparison.More:
				    {
					    if (Regions.Instance.All[i].Factions[j].Reputation > target)
						    count++;
				    }
					    break;
				    case Comparison.Less:
				    {
					    if (Regions.Instance.All[i].Factions[j].Reputation < target)
						    count++;
				    }
						break;
			    }
		    }
		    // Keeps the best region rather than a total. For example, with Less 4, owned regions
		    // with reputations {3,5,2} and {1,2,3,9} give counts 2 and 3, so the result is 3.
		    max = Mathf.Max(max, count);
	    }
	    return max;
    }

    /// <summary>
    /// Рейтинг определенной фракции
    /// </summary>
    private static int FactionReputationQuest(FactionsFactory.Factions faction)
    {
	    // Starting at 0 means the result is never below 0, even when every owned region holds a
	    // lower reputation for this faction.
	    int rep = 0;
	    for (int i = 0; i < Regions.Instance.All.Length; i++)
	    {
		    if(Regions.Instance.All[i].State != Region.States.Owned)
			    continue;
		    // Indexing by the enum value requires each region's Factions array to be ordered like
		    // FactionsFactory.Factions.
		    rep = Mathf.Max(rep, Regions.Instance.All[i].Factions[(int)faction].Reputation);
	    }
	    return rep;
    }
}
