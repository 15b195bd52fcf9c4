/*
 * Holds the fixed card catalogue as one static array of CardData records, built once when the
 * class is first used. Each record gives a card type, five attack values and five health values, a
 * cost, its abilities, a faction number from 0 to 5, and flags for start availability, promo cards
 * and token cards. Faction.Cards reads this array, keeps the entries whose Faction equals the
 * faction's Id and that are not tokens, and sorts them by cost. The faction numbers follow the
 * FactionsFactory.Factions enum order: 0 is Police, 1 Military, 2 People, 3 Oligarchs, 4
 * RightDefenders and 5 Mafia.
 */
using System;

/// <summary>
/// The class has no members besides the array, so there is no instance and nothing to set up by
/// hand. Entries are grouped by faction in the order 3, 2, 1, 0, 4, 5, and token cards sit at the
/// end of their group where a faction has any. Consumers filter and sort the array, so this
/// grouping only matters when two cards in a faction have the same cost.
/// </summary>
public static class CardsLibrary
{
    /// <summary>
    /// The initialiser runs once, so entries whose AvailableOnStart depends on
    /// uxAssembly.Instance.IsFree take the value at that moment: true only when IsFree is false.
    /// They do not follow later changes to IsFree. Token entries set no Cost and keep CardData's
    /// default, and Faction.Cards skips them. Readonly covers only the array reference, so its
    /// elements and the ATK and HP arrays stay writable. Example for faction 3: sorting by cost
    /// descending gives Bodybuilder 8, Banker 7, Hitman 7, Helicopter 6, Ferrari 5, Hammer 4, Bond
    /// 3, Sommelier 3. Ties keep array order because OrderByDescending is stable.
    /// </summary>
    public static readonly CardData[] Cards = new CardData[] {
        new CardData {Type=Card.Type.Bond, ATK = new int[]{2, 3, 4, 5, 6}, HP = new int[]{3, 3, 3, 3, 4}, Cost = 3, Abilities = new Ability[]{Ability.Stealth}, AvailableOnStart = true, Faction = 3}, 
        new CardData {Type=Card.Type.Hammer, ATK = new int[]{4, 5, 5, 6, 7}, HP = new int[]{4, 4, 5, 6, 7}, Cost = 4, AvailableOnStart = true, Faction = 3},
        new CardData {Type=Card.Type.Helicopter, ATK = new int[]{4, 5, 6, 6, 6}, HP = new int[]{4, 4, 4, 5, 6}, Cost = 6, Abilities = new Ability[]{Ability.DoubleTurn}, AvailableOnStart = true, Faction = 3},
        new CardData {Type=Card.Type.Ferrari, ATK = new int[]{4, 4, 5, 5, 6}, HP = new int[]{3, 4, 4, 5, 5}, Cost = 5, Abilities = new Ability[]{Ability.Haste}, AvailableOnStart = true, Faction = 3},

        new CardData {Type=Card.Type.Banker, ATK = new int[]{2, 2, 3, 4, 5}, HP = new int[]{3, 4, 4, 5, 5}, Cost = 7, Abilities = new Ability[]{Ability.ControlPP1}, Faction = 3}, 
        new CardData {Type=Card.Type.Bodybuilder, ATK = new int[]{6, 7, 8, 9, 10}, HP = new int[]{5, 5, 5, 5, 5}, Cost = 8, Abilities = new Ability[]{Ability.Deshielding}, AvailableOnStart = uxAssembly.Instance.IsFree ? false : true, Faction = 3},
        new CardData {Type=Card.Type.Sommelier, ATK = new int[]{1, 1, 2, 2, 3}, HP = new int[]{3, 4, 4, 5, 5}, Cost = 3, Abilities = new Ability[]{Ability.Destealthing}, Faction = 3},
        new CardData {Type=Card.Type.Hitman, ATK = new int[]{4, 5, 5, 6, 6}, HP = new int[]{4, 4, 5, 5, 6}, Cost = 7, Abilities = new Ability[]{Ability.DestroyAll}, Faction = 3},

        new CardData {Type=Card.Type.Farmer, ATK = new int[]{1, 1, 1, 2, 2}, HP = new int[]{5, 6, 7, 7, 8}, Cost = 3, Abilities = new Ability[]{Ability.None}, AvailableOnStart = true, Faction = 2}, 
        new CardData {Type=Card.Type.Timberman, ATK = new int[]{5, 6, 6, 7, 7}, HP = new int[]{3, 3, 4, 4, 5}, Cost = 4, Abilities = new Ability[]{Ability.HealthUp1}, AvailableOnStart = true, Faction = 2},
        new CardData {Type=Card.Type.Harvester, ATK = new int[]{6, 7, 8, 9, 10}, HP = new int[]{6, 6, 7, 8, 9}, Cost = 8, AvailableOnStart = uxAssembly.Instance.IsFree ? false : true, Faction = 2},
        new CardData {Type=Card.Type.Nurse, ATK = new int[]{1, 1, 1, 2, 2}, HP = new int[]{3, 4, 5, 5, 6}, Cost = 2, Abilities = new Ability[]{Ability.Heal}, AvailableOnStart = true, Faction = 2},

        new CardData {Type=Card.Type.SportFan, ATK = new int[]{2, 3, 3, 4, 4}, HP = new int[]{5, 5, 6, 6, 7}, Cost = 6, Abilities = new Ability[]{Ability.DoubleTurn, Ability.Haste}, AvailableOnStart = true, Faction = 2},
        new CardData {Type=Card.Type.SteelMaker, ATK = new int[]{2, 2, 3, 4, 5}, HP = new int[]{1, 2, 2, 3, 3}, Cost = 5, Abilities = new Ability[]{Ability.HealthUp2}, Faction = 2},
        new CardData {Type=Card.Type.Butcher, ATK = new int[]{5, 6, 7, 8, 8}, HP = new int[]{5, 5, 5, 5, 6}, Cost = 7, Abilities = new Ability[]{Ability.HealthUpR5}, Faction = 2}, 
        new CardData {Type=Card.Type.Hater, ATK = new int[]{3, 4, 4, 5, 5}, HP = new int[]{3, 3, 4, 4, 5}, Cost = 6, Abilities = new Ability[]{Ability.HasteAura}, Faction = 2},

        new CardData {Type=Card.Type.Miner, ATK = new int[]{3, 4, 5, 6, 7}, HP = new int[]{1, 1, 1, 1, 2}, Cost = 3, Abilities = new Ability[]{Ability.DoubleTurn, Ability.Shield}, AvailableOnStart = true, Faction = 1}, 
        new CardData {Type=Card.Type.Airplane, ATK = new int[]{5, 5, 5, 6, 6}, HP = new int[]{3, 4, 5, 5, 6}, Cost = 5, Abilities = new Ability[]{Ability.Shot}, AvailableOnStart = true, Faction = 1},
        new CardData {Type=Card.Type.Tank, ATK = new int[]{8, 9, 10, 11, 11}, HP = new int[]{5, 5, 5, 5, 6}, Cost = 6, Abilities = new Ability[]{Ability.Shield}, AvailableOnStart = true, Faction = 1},
        new CardData {Type=Card.Type.Rad, ATK = new int[]{3, 4, 5, 5, 5}, HP = new int[]{5, 5, 5, 6, 7}, Cost = 7, Abilities = new Ability[]{Ability.HitAll2}, Faction = 1},
        new CardData {Type=Card.Type.Sniper, ATK = new int[]{3, 4, 5, 6, 7}, HP = new int[]{1, 1, 1, 1, 1}, Cost = 5, Abilities = new Ability[]{Ability.RandomKill}, AvailableOnStart = true, Faction = 1},

        new CardData {Type=Card.Type.Sergeant, ATK = new int[]{2, 2, 3, 3, 4}, HP = new int[]{2, 3, 3, 4, 4}, Cost = 6, Abilities = new Ability[]{Ability.SoldierSummon}, IsPromo=true, Faction = 1}, 
        new CardData {Type=Card.Type.MineMan, ATK = new int[]{3, 4, 5, 5, 6}, HP = new int[]{1, 1, 2, 2, 3}, Cost = 6, Abilities = new Ability[]{Ability.BombSummon}, Faction = 1}, 
        new CardData {Type=Card.Type.Blimp, ATK = new int[]{2, 3, 3, 3, 3}, HP = new int[]{10, 10, 11, 12, 13}, Cost = 8, Abilities = new Ability[]{Ability.None}, Faction = 1},
        new CardData {Type=Card.Type.Rambo, ATK = new int[]{2, 2, 3, 4, 5}, HP = new int[]{4, 5, 6, 6, 7}, Cost = 8, Abilities = new Ability[]{Ability.HitR8}, Faction = 1},

        new CardData {Type=Card.Type.BombToken, ATK = new int[]{1, 1, 1, 1, 1}, HP = new int[]{1, 1, 1, 1, 1}, Abilities = new Ability[]{Ability.Boom}, IsToken = true, Faction = 1}, 
        new CardData {Type=Card.Type.SoldierToken, ATK = new int[]{2, 2, 2, 2, 3}, HP = new int[]{2, 2, 3, 3, 3}, IsToken = true, Faction = 1},

        new CardData {Type=Card.Type.Police, ATK = new int[]{1, 1, 2, 2, 3}, HP = new int[]{2, 3, 3, 4, 4}, Cost = 3, Abilities = new Ability[]{Ability.AttackUpAura}, Faction = 0}, 
        new CardData {Type=Card.Type.Dog, ATK = new int[]{3, 3, 4, 5, 6}, HP = new int[]{3, 4, 4, 4, 4}, Cost = 2, Abilities = new Ability[]{Ability.Stealth}, AvailableOnStart = true, Faction = 0},
        new CardData {Type=Card.Type.Armoured, ATK = new int[]{2, 3, 4, 4, 4}, HP = new int[]{10, 10, 10, 11, 12}, Cost = 4, AvailableOnStart = true, Faction = 0},
        new CardData {Type=Card.Type.Patrol, ATK = new int[]{3, 4, 5, 5, 6}, HP = new int[]{1, 1, 1, 2, 2}, Cost = 3, Abilities = new Ability[]{Ability.Shield, Ability.Haste}, AvailableOnStart = true, Faction = 0},
        new CardData {Type=Card.Type.Judge, ATK = new int[]{1, 1, 1, 2, 3}, HP = new int[]{3, 4, 5, 5, 5}, Cost = 6, Abilities = new Ability[]{Ability.AttackUpAuraN2}, Faction = 0},
        new CardData {Type=Card.Type.Antiterror, ATK = new int[]{5, 6, 6, 7, 8}, HP = new int[]{4, 4, 5, 6, 6}, Cost = 8, Abilities = new Ability[]{Ability.WildWind}, AvailableOnStart = true, Faction = 0},
        new CardData {Type=Card.Type.Themis, ATK = new int[]{2, 3, 4, 5, 6}, HP = new int[]{1, 1, 1, 1, 1}, Cost = 6, Abilities = new Ability[]{Ability.AllEqualHealth1}, AvailableOnStart = uxAssembly.Instance.IsFree ? false : true, Faction = 0},
        new CardData {Type=Card.Type.DieHard, ATK = new int[]{3, 4, 5, 6, 7}, HP = new int[]{5, 5, 5, 5, 5}, Cost = 7, Abilities = new Ability[]{Ability.HitHero5}, Faction = 0},

        new CardData {Type=Card.Type.Like, ATK = new int[]{1, 2, 2, 3, 3}, HP = new int[]{1, 1, 2, 2, 3}, Cost = 7, Abilities = new Ability[]{Ability.Haste, Ability.ReleaseLikes}, IsPromo=true, Faction = 0}, 
        new CardData {Type=Card.Type.LikeToken, ATK = new int[]{2, 2, 2, 2, 2}, HP = new int[]{1, 1, 1, 2, 2}, Abilities = new Ability[]{Ability.Haste}, IsToken = true, Faction = 0},
        
        new CardData {Type=Card.Type.Fox, ATK = new int[]{2, 2, 2, 3, 3}, HP = new int[]{2, 3, 4, 4, 5}, Cost = 2, Abilities = new Ability[]{Ability.Shield}, AvailableOnStart = true, Faction = 4}, 
        new CardData {Type=Card.Type.SuitMan, ATK = new int[]{3, 3, 4, 5, 5}, HP = new int[]{5, 6, 7, 7, 8}, Cost = 3, AvailableOnStart = true, Faction = 4},
        new CardData {Type=Card.Type.Earthmover, ATK = new int[]{5, 5, 5, 5, 6}, HP = new int[]{8, 9, 10, 11, 11}, Cost = 7, Abilities = new Ability[]{Ability.None}, Faction = 4},
        new CardData {Type=Card.Type.BinWagon, ATK = new int[]{2, 2, 2, 3, 3}, HP = new int[]{6, 7, 8, 8, 9}, Cost = 5, Abilities = new Ability[]{Ability.Freeze}, AvailableOnStart = true, Faction = 4},
        new CardData {Type=Card.Type.Propagandist, ATK = new int[]{2, 3, 4, 5, 6}, HP = new int[]{8, 8, 8, 8, 8}, Cost = 4, Abilities = new Ability[]{Ability.AttackDebuffAura1}, Faction = 4},
        new CardData {Type=Card.Type.Lawyer, ATK = new int[]{3, 3, 4, 4, 5}, HP = new int[]{1, 2, 2, 3, 3}, Cost = 5, Abilities = new Ability[]{Ability.GiveTauntR}, AvailableOnStart = uxAssembly.Instance.IsFree ? false : true, Faction = 4},
        new CardData {Type=Card.Type.Dissident, ATK = new int[]{3, 3, 3, 4, 4}, HP = new int[]{1, 2, 2, 3, 3}, Cost = 5, Abilities = new Ability[]{Ability.SwapParameters}, AvailableOnStart = true, Faction = 4},
        new CardData {Type=Card.Type.Hippie, ATK = new int[]{1, 1, 1, 1, 1}, HP = new int[]{2, 3, 4, 5, 6}, Cost = 6, Abilities = new Ability[]{Ability.AllEqualAttack1}, Faction = 4},
        new CardData {Type=Card.Type.Sensei, ATK = new int[]{2, 3, 4, 5, 5}, HP = new int[]{6, 6, 6, 6, 7}, Cost = 7, Abilities = new Ability[]{Ability.DoubleTurnAura}, Faction = 4},
        
        new CardData {Type=Card.Type.Amie, ATK = new int[]{1, 1, 1, 2, 2}, HP = new int[]{1, 2, 3, 3, 4}, Cost = 3, Abilities = new Ability[]{Ability.ShieldsUpAura}, AvailableOnStart = true, Faction = 5}, 
        new CardData {Type=Card.Type.Machinegunman, ATK = new int[]{2, 3, 4, 5, 6}, HP = new int[]{6, 6, 6, 6, 6}, Cost = 4, Abilities = new Ability[]{Ability.HitAll1}, AvailableOnStart = true, Faction = 5},
        new CardData {Type=Card.Type.Bikers, ATK = new int[]{7, 8, 8, 9, 9}, HP = new int[]{5, 5, 6, 6, 7}, Cost = 5, Abilities = new Ability[]{Ability.Uncontrollable}, AvailableOnStart = uxAssembly.Instance.IsFree ? false : true, Faction = 5},
        new CardData {Type=Card.Type.Gang, ATK = new int[]{5, 6, 7, 7, 8}, HP = new int[]{10, 10, 10, 11, 11}, Cost = 8, Abilities = new Ability[]{Ability.DoubleTurn, Ability.Shield}, AvailableOnStart = true, Faction = 5},
        new CardData {Type=Card.Type.Racers, ATK = new int[]{3, 3, 4, 4, 4}, HP = new int[]{9, 10, 10, 11, 11}, Cost = 7, Abilities = new Ability[]{Ability.Haste, Ability.ReleaseBikers}, Faction = 5}, 
        new CardData {Type=Card.Type.Thief, ATK = new int[]{3, 4, 5, 6, 7}, HP = new int[]{9, 9, 9, 9, 9}, Cost = 6, Abilities = new Ability[]{Ability.ControlPH1}, Faction = 5}, 
        new CardData {Type=Card.Type.DragDealer, ATK = new int[]{3, 4, 4, 5, 5}, HP = new int[]{5, 5, 6, 6, 7}, Cost = 5, Abilities = new Ability[]{Ability.HealHero5}, AvailableOnStart = true, Faction = 5},

        new CardData {Type=Card.Type.BikerToken, ATK = new int[]{2, 2, 2, 2, 3}, HP = new int[]{1, 1, 1, 2, 2}, IsToken = true, Faction = 5} 
    };
}
