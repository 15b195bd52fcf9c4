/*
 * Gathers the game's tuning numbers in one static class: most are compile-time constants, a few
 * starting values depend on the IsFree flag of uxAssembly.Instance and are read afresh on each
 * access, and two helpers turn a bundle number into a pack count and a star price from parallel
 * arrays.
 */
using UnityEngine;


public static class GameConst
{
    public const string VERSION = "1.2";
    
    public const int STARTING_REPUTATION = 7;
    /// <summary>
    /// 1,500,000 when IsFree is true, else 2,000,000; as a property it follows the flag at the
    /// moment of each read, unlike the const fields, whose values are copied into calling code at
    /// compile time.
    /// </summary>
    public static int STARTING_MONEY {
        get {
            return uxAssembly.Instance.IsFree ? 1500000 : 2000000;
        }
    }
    public static int STARTING_CONSUL { 
        get {
            return uxAssembly.Instance.IsFree ? 2 : 5;
        }
    }
    public static int STARTING_MISSILES = 5;
    public static int STARTING_COINS {
        get {
            return uxAssembly.Instance.IsFree ? 50 : 100;
        }
    }

    public const int GUI_BOTTOM = 130;
    public const int GUI_TOP = 62;
    /// <summary>
    /// Set once when the class is initialized, so it takes the target screen width from Help at
    /// that moment; being a struct value, it does not follow later changes there.
    /// </summary>
    public static readonly Vector2 GUI_TOP_PANEL_SIZE = new Vector2(Help.TargetScreenSize.x, 112);

    public const float GUI_DEPTH = -10;
    public const int REPUTATION_WARNING_LEVEL = 3;
    public const int REPUTATION_SAFE_ZONE = 4;
    /// <summary>
    /// Worked value: 20 - 3 = 17, computed on each read from REPUTATION_MAX_TWICE.
    /// </summary>
    public static int OVERFLOW_WARNING_ZONE {get {return REPUTATION_MAX_TWICE - 3; } }
    public const int REPUTATION_MAX_LEVEL = 10;

    public const int GOLD_CROSS_BONUS = 20000;

    /// <summary>
    /// int.MaxValue marks the not-yet-set state; the getter replaces it with 20 on the first read
    /// and returns 20 from then on.
    /// </summary>
    private static int _reputationMaxTwice = int.MaxValue;
    public static int REPUTATION_MAX_TWICE {
        get {
            if(_reputationMaxTwice == int.MaxValue) {
                _reputationMaxTwice = 20;
            }

            return _reputationMaxTwice;
        }
    }
    /// <summary>
    /// Six entries, each of 0 to 5 exactly once, matching the six reputation values read per answer
    /// in Serializer.
    /// </summary>
    public static readonly int[] FACTIONS_ORDER = {3, 0, 2, 1, 4, 5};

    public const int JAIL_BY = 6;
    public const int JAILED_REPUTATION = 5;
    public const int JAIL_DESTROYED_REPUTATION = 7;
    public const int JAIL_SPENDINGS = 20000;

    public const int WAR_SPENDINGS = 100000;
    public const int WAR_REPUTATION = 5;
    public const int WAR_MISSILE_REPUTATION = 5;
    public const int ARMY_REST_TIME = 6;
    public const int WAR_SAFE_ZONE = 5;

    public const int DERRICKS_BONUS = 50000;

    public const int MAX_JAIL_SIZE = 4;

    public const float BANK_PERSENT = 0.05f;

    public const int MISSILE_START_WITH = 15;
    public const float MISSILE_CHANCE = 0.05f;

    public const int EVENTS_START_WITH = 15;
    public const float EVENTS_CHANCE = 0.03f;

    public const int SECURITY_COST = 500000;
    public const int BUILDING_COST = 150000;
    public const int SPELL_UPGRADE_COST = 1000000;
    public const int MONEY_FOR_UPGRADE = 500000;
    public const int STARS_FOR_UPGRADE = 50;
    public const int UPGRADE_MULTIPLIER = 2;
    public const int STARS_FOR_MONEY = 100;
    public const int MONEY_FOR_STARS = 1000000;
    public const int STARS_FOR_CONSUL = 100;
    public const int CONSULS_IN_PACK = 10;
    public const int STARS_FOR_SECURITY = 100;
    public const int STARS_FOR_CARD_UPGRADE = 100;
    public const int STARS_FOR_CARD_UNLOCK = 100;
    public const int STARS_FOR_ARMY_TURN_RESTORE = 1;
    public const int STARS_FOR_REVOLT = 10;
    public const int MAYOR_STARS_COST = 10;
    public const int MAYOR_MONEY_COST = 500000;
    public const int MAYOR_LENGTH = 10;

    public const int REGION_SPENDINGS = 100000;

    public const int TURNS_TO_POPULAR_PASSION = 10;

    public const int EVENTS_SAFE_ZONE = 3;

    public const int MIN_CLICK_VALUE = 1500;
    public const int MAX_CLICK_VALUE = 3000;

    public const int STARS_IN_GIFT_MIN = 2;
    public const int STARS_IN_GIFT_MAX = 3;

    public const int PLOT_LENGTH = 3;
    public const int ATTEMPT_LENGTH = 5;
    public const int PLAGUE_LENGTH = 5;
    public const int CATACLYSM_LENGTH = 5;

    public const int REGION_INVADED_REWARD = 300000;
    public const int WORLD_DOMINATION_REWARD = 350;
	
    public const int VUNGLE_BONUS = 100000;
    public const int VUNGLE_TURNS_DELAY = 2;

    public const int CARDS_BUNDLE_SIZE = 10;
    public const float CARDS_BUNDLE_SALE_TIME = 3540;
    public const float COINS_BUNDLE_SALE_TIME = 3540;
    public const float COINS_BUNDLE_CYCLE_TIME = 172800;//60 * 60 * 48
	
    public const int IAP_TIER1 = 100;
    public const int IAP_TIER1_BONUS = 0;
    public const int IAP_TIER2 = 250;
    public const int IAP_TIER2_BONUS = 50;
    public const int IAP_TIER3 = 700;
    public const int IAP_TIER3_BONUS = 200;
    public const int IAP_TIER4 = 3500;
    public const int IAP_TIER4_BONUS = 1000;
    public const int IAP_TIER5 = 8000;
    public const int IAP_TIER5_BONUS = 3000;
    public const int IAP_REMOVE_ADS_BONUS = 500000;
	public const int IAP_UNLOCK_CARD_COUNT = 5;

    /// <summary>
    /// Parallel arrays indexed by bundle number minus one; both must keep the same length, since
    /// each helper clamps against its own array.
    /// </summary>
    private static readonly int[] CARDS_PACKS_IN_BUNDLE = {1, 3, 5};
    private static readonly float[] CARDS_BUNDLE_PRICE_FACTOR = {0.5f, 0.45f, 0.4f};

    /// <summary>
    /// Packs of CARDS_BUNDLE_SIZE cards in the bundle with the number given (1 and up)
    /// </summary>
    public static int GetCardsPacksInBundle(int number)
    {
        // Out-of-range numbers are clamped, not rejected: number 0 gives index 0 and 1 pack,
        // number 5 gives index 2 and 5 packs.
        return CARDS_PACKS_IN_BUNDLE[Mathf.Clamp(number - 1, 0, CARDS_PACKS_IN_BUNDLE.Length - 1)];
    }

    /// <summary>
    /// Price in stars of the bundle with the number given: its cards at the unlock price, with the bundle's discount
    /// </summary>
    public static int GetCardsBundleCost(int number)
    {
        // Worked cost for number 2: 3 packs × 10 cards × 100 stars × 0.45 = 1350; number 1 gives
        // 500 and number 3 gives 2000.
        int idx = Mathf.Clamp(number - 1, 0, CARDS_BUNDLE_PRICE_FACTOR.Length - 1);
        return Mathf.RoundToInt(GetCardsPacksInBundle(number) * CARDS_BUNDLE_SIZE * STARS_FOR_CARD_UNLOCK * CARDS_BUNDLE_PRICE_FACTOR[idx]);
    }
}
