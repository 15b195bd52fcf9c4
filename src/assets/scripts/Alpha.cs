/*
 * Keeps the saved profile of the game's single real player. Currency, statistics, tutorial
 * progress, settings and card data all live as keys in one DataTree, and achievements and
 * leaderboards are serialized into nodes of that same tree. LoadFromFile must run first, because
 * SaveToFile does nothing until a load has set the loaded flag. After that, property setters write
 * into the tree and raise the shared dirty flag, and SaveToFile writes the tree out through
 * Storage only when that flag is set or a save is forced. Several properties cache their value in
 * a field filled from the tree on first read, and some setters also advance achievement progress
 * or raise game events.
 */
using System;
using System.Text;
using ApplicationLogic;

using UnityEngine;

namespace Alpha {
		public class Player {
				/// <summary>
				/// Storage name under which the whole data tree is saved and loaded; both
				/// SaveToFile and LoadFromFile pass this constant to Storage.
				/// </summary>
				private const string FILE_NAME = "player";

				/// <summary>
				/// Raised through OnAchievementComplete with the achievement that has just
				/// finished.
				/// </summary>
				public event AchievementCompleteDelegate AchievementComplete;

				/// <summary>
				/// Set only by LoadFromFile. Until then SaveToFile returns without writing, so
				/// nothing is stored before the saved profile has been read in.
				/// </summary>
				private bool _isLoaded;
				/// <summary>
				/// Set by setters when tree contents change, and cleared at the end of SaveToFile
				/// and by LoadFromFile. It is protected, so derived types can mark changes too.
				/// </summary>
				protected bool dirty;

				private AchievementsCollection _achievements;
				/// <summary>
				/// Created on first access, so reading through this property never gives null;
				/// SaveToFile and LoadFromFile rely on that.
				/// </summary>
				public AchievementsCollection Achievements { get { return _achievements == null ? _achievements = new AchievementsCollection() : _achievements; } }

				private LeaderboardsCollection _leaderboards;
				public LeaderboardsCollection Leaderboards { get { return _leaderboards == null ? _leaderboards = new LeaderboardsCollection() : _leaderboards; } }

				public bool IsActiveConsul = false;

				/// <summary>
				/// Invokes the event only when at least one handler is subscribed, so calling it
				/// with no listeners does nothing.
				/// </summary>
				protected internal void OnAchievementComplete(Achievement achv) {
						if (AchievementComplete != null) {
								AchievementComplete(achv);
						}
				}

				private static Player _instance = null;
				/// <summary>
				/// The first read creates one shared Player. The setter can swap in another
				/// instance, which then becomes the only one IsRealPlayer accepts; assigning null
				/// makes the next read create a fresh one.
				/// </summary>
				public static Player RealPlayer { get { return _instance == null ? _instance = new Player() : _instance; } set { _instance = value; } }

				/// <summary>
				/// Compares by reference against the static instance, not by content, so a second
				/// Player holding identical data still counts as not real and cannot save, load or
				/// synchronize.
				/// </summary>
				public bool IsRealPlayer { get { return ReferenceEquals(this, _instance); } }

				/// <summary>
				/// Holds every saved value. The properties below read and write keys in it
				/// directly, and SaveToFile stores it as a whole.
				/// </summary>
				private DataTree _dataRoot = new DataTree();
				public DataTreeNode DataRoot { get { return _dataRoot; } }

				/// <summary>
				/// Writes the profile only for the real player, after a load, and only when
				/// something changed or force is true.
				/// </summary>
				public void SaveToFile(string filename = null, bool force = false) {
						if (!IsRealPlayer) return;

						// Skips the save before any load, and also when nothing changed unless
						// force is true. For example, when loaded with dirty false and force true,
						// it still writes.
						if (!_isLoaded || (!dirty && !force)) {
								return;
						}

						// The collections are written into their tree nodes first, with the nodes
						// created if absent, so the tree handed to Storage.Save carries their
						// current state.
						Achievements.Serialize(_dataRoot.GetNode("Achievements", true));
						Leaderboards.Serialize(_dataRoot.GetNode("Leaderboards", true));
						// Quest progress is saved through its own manager at this point, before
						// the tree goes to storage.
						QuestManager.Instance.SaveProgress();

						Storage.Save(_dataRoot, FILE_NAME);

						// Cleared only after Storage.Save returns. If the save throws, the flag
						// stays set and a later call tries again.
						dirty = false;
				}

				/// <summary>
				/// Fills the existing tree from storage and then rebuilds both collections from
				/// their nodes; the load must come first so the collections read the freshly loaded
				/// data.
				/// </summary>
				public void LoadFromFile(string filename = null) {
						if (!IsRealPlayer) return;

						Storage.Load(_dataRoot, FILE_NAME, false);
            
						Achievements.Deserialize(_dataRoot.GetNode("Achievements"));
						Leaderboards.Deserialize(_dataRoot.GetNode("Leaderboards"));

						// Marking the profile as loaded is what lets later saves go through. Dirty
						// is reset because the tree now matches what was just read.
						_isLoaded = true;
						dirty = false;
				}

				/// <summary>
				/// Passes synchronization to both collections. As with save and load, only the real
				/// player does this.
				/// </summary>
				public void Synchronize() {
						if (!IsRealPlayer) return;

						Achievements.Synchronize();
						Leaderboards.Synchronize();
				}

				private string _fbAccessToken;
				private bool? _simpleGraphic;
				private string _language;
				/// <summary>
				/// -1 marks the coin count as not yet read from the tree; the consul field below
				/// uses the same marker.
				/// </summary>
				private int _starCoins = -1;
				private int _consul = -1;

				/// <summary>
				/// Null in any of these nullable caches means the value has not been read from the
				/// tree yet. Each getter fills its field on first read, and each setter keeps field
				/// and tree in step.
				/// </summary>
				private int? _homeInvasionTutorialStep;
				private bool? _mapTutorialEnabled;
				private bool? _regionWarningTutorialEnabled;
				private int? _audienceTutorialStep;
				private bool? _redCrossesTutorialEnabled;
				private bool? _greenCrossesTutorialEnabled;
				private bool? _constructionTutorialEnabled;
				private bool? _securityTutorialEnabled;
				private bool? _mayorTutorialEnabled;
				private bool? _cataclysmTutorialEnabled;
				private bool? _epidemicTutorialEnabled;
				private bool? _questsTutorialEnabled;
				private bool? _needJailTutorialEnabled;
				private bool? _factionJailedTutorialEnabled;
				private bool? _rebellionTutorialEnabled;
				private bool? _attemptTutorialEnabled;
				private bool? _storeTutorialEnabled;
				private bool? _wonWarTutorialEnabled;
				private bool? _lostWarTutorialEnabled;
				private int? _warTutorialStep;
				private bool? _brokersBoardTutorialEnabled;

				public int StarCoins {
						get {
								// On first read the count comes from the tree, falling back to
								// GameConst.STARTING_COINS when no key is stored.
								if (_starCoins == -1) {
										_starCoins = DataRoot.GetInt32("Player.Coins", GameConst.STARTING_COINS);
								}
								return _starCoins;
						}
						set {
								// Dirty is or-ed in, so when another change is already pending,
								// the event, cache and tree update also run for an unchanged
								// value. The comparison uses the raw field, so if the getter never
								// ran (field still -1), any other value counts as a change.
								dirty |= _starCoins != value;
								if (dirty) {
										// The event carries the new amount and is raised before
										// the field and tree are updated.
										Events.Instance.Raise(new CoinsChangedEvent(value));
										_starCoins = value;
										DataRoot.SetInt32("Player.Coins", value);
								}
						}
				}

				/// <summary>
				/// Packs of cards bought and not opened yet
				/// </summary>
				public int CardPacks {
						get {
								// Not cached: every read goes to the tree, and a missing key reads
								// as 0.
								return DataRoot.GetInt32("Player.CardPacks", 0);
						}
						set {
								// Compared against the current stored count through the getter, so
								// writing the same count with nothing pending leaves dirty false
								// and skips the write.
								dirty |= CardPacks != value;
								if (dirty) {
										DataRoot.SetInt32("Player.CardPacks", value);
								}
						}
				}

				public int Consul {
						get {
								if (_consul == -1) {
										// Filled once from the tree, falling back to
										// GameConst.STARTING_CONSUL.
										_consul = DataRoot.GetInt32("Player.Consul", GameConst.STARTING_CONSUL);
								}
								// While the audience tutorial is at step 1, the reported count is
								// one above the stored one; for example, stored 3 reads as 4. The
								// cached field itself is not changed.
								if (AudienceTutorialStep == 1) {
										return _consul + 1;
								}
								return _consul;
						}
						set {
								// Compares with the raw field rather than the getter. A value read
								// during step 1 includes the extra one, so writing it back stores
								// that higher value.
								dirty |= _consul != value;
								if (dirty) {
										Events.Instance.Raise(new ConsulChangedEvent(value));
										_consul = value;
										DataRoot.SetInt32("Player.Consul", value);
								} else {
										// With nothing to write, step 1 still raises the change
										// event carrying the given value.
										if (AudienceTutorialStep == 1) {
												Events.Instance.Raise(new ConsulChangedEvent(value));
										}
								}
						}
				}

				public string FbAccessToken {
						get {
								// A stored null leaves the cache null, so the tree is queried
								// again on every read until a token is set.
								if (_fbAccessToken == null) {
										_fbAccessToken = DataRoot.GetString("Player.FbAccessToken", null);
								}
								return _fbAccessToken;
						}
						set {
								// Always marks dirty, even when the same token is assigned again.
								dirty = true;
								_fbAccessToken = value;
								DataRoot.SetString("Player.FbAccessToken", value);
						}
				}

				public bool SimpleGraphic {
						get {
								// Cached after the first read. A missing key reads as false.
								if (!_simpleGraphic.HasValue) {
										_simpleGraphic = DataRoot.GetBoolean("Player.SimpleGraphic", false);
								}
								return _simpleGraphic.Value;
						}
						set {
								dirty = true;
								_simpleGraphic = value;
								DataRoot.SetBoolean("Player.SimpleGraphic", value);
						}
				}

				public bool FBFirstLogin {
						get {
								// Not cached. It reads as true until something is stored under the
								// key.
								return DataRoot.GetBoolean("Stats.FBFirstLogin", true);
						}
						set {
								DataRoot.SetBoolean("Stats.FBFirstLogin", value);
								dirty = true;
						}
				}

				public int TotalMoneyIncome {
						get {
								return DataRoot.GetInt32("Stats.TotalMoneyIncome");
						}
						set {
								// The difference is taken before the new total is written, because
								// the getter still returns the old total. For example, going from
								// 100 to 150 advances both achievements by 50, and a lower value
								// gives a negative step.
								AchievementProgress.IncreaseBy(Achievements.FindAchievement("RichMan"), value - TotalMoneyIncome);
								AchievementProgress.IncreaseBy(Achievements.FindAchievement("Fabulously"), value - TotalMoneyIncome);
								DataRoot.SetInt32("Stats.TotalMoneyIncome", value);
								dirty = true;
						}
				}

				public int TotalTurns {
						get {
								return DataRoot.GetInt32("Stats.Turns");
						}
						set {
								DataRoot.SetInt32("Stats.Turns", value);
								dirty = true;
						}
				}

				public int GetAudienceCount(Faction faction) {
						// The key is built from the faction's KeyName, so each faction keeps its
						// own counter under Stats.Factions.Instance.
						return DataRoot.GetInt32(string.Format("Stats.Factions.Instance.{0}.AudienceCount", faction.KeyName));
				}

				public void SetAudienceCount(Faction faction, int value) {
						// Adjusts the overall total by this faction's change. For example, total
						// 10, old count 3 and new count 5 gives 12. This must run before the
						// faction key is overwritten, since GetAudienceCount still has to return
						// the old count.
						AllAudienceCount = AllAudienceCount - GetAudienceCount(faction) + value;
						DataRoot.SetInt32(string.Format("Stats.Factions.Instance.{0}.AudienceCount", faction.KeyName), value);
						dirty = true;
				}

				public int AllAudienceCount {
						get {
								return DataRoot.GetInt32("Stats.AllAudience");
						}
						set {
								DataRoot.SetInt32("Stats.AllAudience", value);
								dirty = true;
						}
				}

				public int TotalJails {
						get {
								return DataRoot.GetInt32("Stats.TotalJails");
						}
						set {
								DataRoot.SetInt32("Stats.TotalJails", value);
								dirty = true;
						}
				}

				public int YesAnswers {
						get {
								return DataRoot.GetInt32("Stats.YesAnswers");
						}
						set {
								DataRoot.SetInt32("Stats.YesAnswers", value);
								dirty = true;
						}
				}

				public int NoAnswers {
						get {
								return DataRoot.GetInt32("Stats.NoAnswers");
						}
						set {
								// Advances progress by exactly one per assignment, whatever value
								// is written, so each assignment counts once.
								AchievementProgress.IncreaseBy(Achievements.FindAchievement("Unyielding"), 1);
								DataRoot.SetInt32("Stats.NoAnswers", value);
								dirty = true;
						}
				}

				public int FactionIncome {
						get {
								return DataRoot.GetInt32("Stats.FactionIncome");
						}
						set {
								DataRoot.SetInt32("Stats.FactionIncome", value);
								dirty = true;
						}
				}

				public int SecurityHired {
						get {
								return DataRoot.GetInt32("Stats.SecurityHired");
						}
						set {
								DataRoot.SetInt32("Stats.SecurityHired", value);
								dirty = true;
						}
				}

				public int PopularPassionsAccepted {
						get {
								return DataRoot.GetInt32("Stats.PopularPassionsAccepted");
						}
						set {
								DataRoot.SetInt32("Stats.PopularPassionsAccepted", value);
								dirty = true;
						}
				}

				public int RevoltsCrushed {
						get {
								return DataRoot.GetInt32("Stats.RevoltsCrushed");
						}
						set {
								// As with NoAnswers, each assignment adds one to this achievement
								// regardless of the value given.
								AchievementProgress.IncreaseBy(Achievements.FindAchievement("Victory"), 1);
								DataRoot.SetInt32("Stats.RevoltsCrushed", value);
								dirty = true;
						}
				}

				public int Plagues {
						get {
								return DataRoot.GetInt32("Stats.Plagues");
						}
						set {
								DataRoot.SetInt32("Stats.Plagues", value);
								dirty = true;
						}
				}

				public int Cataclysms {
						get {
								return DataRoot.GetInt32("Stats.Cataclysms");
						}
						set {
								DataRoot.SetInt32("Stats.Cataclysms", value);
								dirty = true;
						}
				}

				public int OilDerricks {
						get {
								return DataRoot.GetInt32("Stats.OilDerricks");
						}
						set {
								DataRoot.SetInt32("Stats.OilDerricks", value);
								dirty = true;
						}
				}

				public int OilDerricksOuter {
						get {
								return DataRoot.GetInt32("Stats.OilDerricksOuter");
						}
						set {
								DataRoot.SetInt32("Stats.OilDerricksOuter", value);
								dirty = true;
						}
				}

				public int MoneyFromOil {
						get {
								return DataRoot.GetInt32("Stats.MoneyFromOil");
						}
						set {
								// Progress grows by the change in the total, computed from the old
								// stored amount before it is overwritten.
								AchievementProgress.IncreaseBy(Achievements.FindAchievement("TexasTee"), value - MoneyFromOil);
								DataRoot.SetInt32("Stats.MoneyFromOil", value);
								dirty = true;
						}
				}

				public int Banks {
						get {
								return DataRoot.GetInt32("Stats.Banks");
						}
						set {
								DataRoot.SetInt32("Stats.Banks", value);
								dirty = true;
						}
				}

				public int BanksOuter {
						get {
								return DataRoot.GetInt32("Stats.BanksOuter");
						}
						set {
								DataRoot.SetInt32("Stats.BanksOuter", value);
								dirty = true;
						}
				}

				public int Agitprops {
						get {
								return DataRoot.GetInt32("Stats.Agitprops");
						}
						set {
								DataRoot.SetInt32("Stats.Agitprops", value);
								dirty = true;
						}
				}

				public int AgitpropsOuter {
						get {
								return DataRoot.GetInt32("Stats.AgitpropsOuter");
						}
						set {
								DataRoot.SetInt32("Stats.AgitpropsOuter", value);
								dirty = true;
						}
				}

				public int Jails {
						get {
								return DataRoot.GetInt32("Stats.Jails");
						}
						set {
								DataRoot.SetInt32("Stats.Jails", value);
								dirty = true;
						}
				}

				public int JailsOuter {
						get {
								return DataRoot.GetInt32("Stats.JailsOuter");
						}
						set {
								DataRoot.SetInt32("Stats.JailsOuter", value);
								dirty = true;
						}
				}

				public int MayorsHired {
						get {
								return DataRoot.GetInt32("Stats.MayorsHired");
						}
						set {
								DataRoot.SetInt32("Stats.MayorsHired", value);
								dirty = true;
						}
				}

				public int RegionsLeaved {
						get {
								return DataRoot.GetInt32("Stats.RegionsLeaved");
						}
						set {
								DataRoot.SetInt32("Stats.RegionsLeaved", value);
								dirty = true;
						}
				}

				public int RegionsInvaded {
						get {
								return DataRoot.GetInt32("Stats.RegionsInvaded");
						}
						set {
								DataRoot.SetInt32("Stats.RegionsInvaded", value);
								dirty = true;
						}
				}

				public int CardBattlesWon {
						get {
								return DataRoot.GetInt32("Stats.CardBattlesWon");
						}
						set {
								// Each assignment adds one to this achievement, independent of the
								// value written.
								AchievementProgress.IncreaseBy(Achievements.FindAchievement("LuckyOne"), 1);
								DataRoot.SetInt32("Stats.CardBattlesWon", value);
								dirty = true;
						}
				}

				public int CardBattles {
						get {
								return DataRoot.GetInt32("Stats.CardBattles");
						}
						set {
								DataRoot.SetInt32("Stats.CardBattles", value);
								dirty = true;
						}
				}

				public int DamageDealtToHeroes {
						get {
								return DataRoot.GetInt32("Stats.DamageDealtToHeroes");
						}
						set {
								DataRoot.SetInt32("Stats.DamageDealtToHeroes", value);
								dirty = true;
						}
				}

				public int BestInvasion {
						get {
								// Reads as 1, not 0, when nothing has been stored.
								return DataRoot.GetInt32("Stats.BestInvasion", 1);
						}
						set {
								DataRoot.SetInt32("Stats.BestInvasion", value);
								dirty = true;
						}
				}

				public int LongestRule {
						get {
								return DataRoot.GetInt32("Stats.LongestRule");
						}
						set {
								DataRoot.SetInt32("Stats.LongestRule", value);
								dirty = true;
						}
				}

				public int BrokerLevel {
						get {
								return DataRoot.GetInt32("Broker.Level");
						}
						set {
								DataRoot.SetInt32("Broker.Level", value);
								dirty = true;
						}
				}

				public int BrokerIncome {
						get {
								return DataRoot.GetInt32("Broker.Income");
						}
						set {
								DataRoot.SetInt32("Broker.Income", value);
								dirty = true;
						}
				}

				public DateTime BrokerLastUse {
						get {
								// -1 means never set. The getter then stores the current local
								// time through the setter, which marks dirty, so later reads
								// return that same moment.
								long value = DataRoot.GetInt64("Broker.LastUse", -1);
								if (value == -1) {
										value = DateTime.Now.Ticks;
										return BrokerLastUse = new DateTime(value);
								}
								// Stored values are DateTime ticks and are turned straight back
								// into a DateTime.
								return new DateTime(value);
						}
						set {
								DataRoot.SetInt64("Broker.LastUse", value.Ticks);
								dirty = true;
						}
				}

				public int TotalMoneySpend {
						get {
								return DataRoot.GetInt32("Stats.MoneySpend");
						}
						set {
								// Progress grows by the increase in spending, taken from the
								// stored total before the new one replaces it.
								AchievementProgress.IncreaseBy(Achievements.FindAchievement("Overbudget"), value - TotalMoneySpend);
								DataRoot.SetInt32("Stats.MoneySpend", value);
								dirty = true;
						}
				}

				public int ConsulUsed {
						get {
								return DataRoot.GetInt32("Stats.ConsulUsed");
						}
						set {
								DataRoot.SetInt32("Stats.ConsulUsed", value);
								dirty = true;
						}
				}

				public int PopularPassionsDeclined {
						get {
								return DataRoot.GetInt32("Stats.PopularPassionsDeclined");
						}
						set {
								DataRoot.SetInt32("Stats.PopularPassionsDeclined", value);
								dirty = true;
						}
				}

				public int Revolutions {
						get {
								return DataRoot.GetInt32("Stats.Revolutions");
						}
						set {
								DataRoot.SetInt32("Stats.Revolutions", value);
								dirty = true;
						}
				}

				public int TotalBribes {
						get {
								return DataRoot.GetInt32("Stats.TotalBribes");
						}
						set {
								DataRoot.SetInt32("Stats.TotalBribes", value);
								dirty = true;
						}
				}

				public int RevoltsSucceded {
						get {
								return DataRoot.GetInt32("Stats.RevoltsSucceded");
						}
						set {
								DataRoot.SetInt32("Stats.RevoltsSucceded", value);
								dirty = true;
						}
				}

				public int SecurityKilled {
						get {
								return DataRoot.GetInt32("Stats.SecurityKilled");
						}
						set {
								DataRoot.SetInt32("Stats.SecurityKilled", value);
								dirty = true;
						}
				}

				public bool IsNoAdsPurchased {
						get {
								// Not cached. A missing key reads as false, and the setter marks
								// dirty on every assignment.
								return DataRoot.GetBoolean("IAP.NoAds", false);
						}
						set {
								DataRoot.SetBoolean("IAP.NoAds", value);
								dirty = true;
						}
				}

				public bool IsApplicationRated {
						get {
								return DataRoot.GetBoolean("Game.IsRated", false);
						}
						set {
								// Writes only when this change or an earlier pending one made
								// dirty true. Assigning the stored value while nothing is pending
								// leaves both tree and flag untouched.
								dirty |= IsApplicationRated != value;
								if (dirty) {
										DataRoot.SetBoolean("Game.IsRated", value);
								}
						}
				}

				public bool IsApplicationLiked {
						get {
								return DataRoot.GetBoolean("Game.IsLiked", false);
						}
						set {
								dirty |= IsApplicationLiked != value;
								if (dirty) {
										DataRoot.SetBoolean("Game.IsLiked", value);
								}
						}
				}

				public bool IsMovedToFullVersion {
						get {
								return DataRoot.GetBoolean("Game.IsMovedToFullVersion", false);
						}
						set {
								dirty |= IsMovedToFullVersion != value;
								if (dirty) {
										DataRoot.SetBoolean("Game.IsMovedToFullVersion", value);
								}
						}
				}

				public int EndSessionDialogIndex {
						get {
								return DataRoot.GetInt32("Game.EndSessionDialogIndex", 0);
						}
						set {
								dirty = true;
								DataRoot.SetInt32("Game.EndSessionDialogIndex", value);
						}
				}

				public DateTime TokensOfferTimeStamp {
						get {
								// Stored as DateTime ticks without a fallback argument, so a
								// missing key reads as whatever GetInt64 returns by default.
								long value = DataRoot.GetInt64("Player.TokensOfferTimeStamp");
								return new DateTime(value);
						}
						set {
								DataRoot.SetInt64("Player.TokensOfferTimeStamp", value.Ticks);
								dirty = true;
						}
				}

				public string Language {
						get {
								// The cache is filled from the tree once. If no language is
								// stored, one is chosen from the device.
								if (_language == null) {
										_language = DataRoot.GetString("Game.Language", null);
										if (_language == null) {
												// The device system language picks the code: Russian
												// gives "ru", and every other language gives "en".
												if (Application.systemLanguage == SystemLanguage.Russian) {
														_language = "ru";
												} else {
														_language = "en";
												}
												// The chosen code is saved and marked dirty, so the
												// next save records it and later starts read it from
												// the tree instead of the device.
												dirty = true;
												DataRoot.SetString("Game.Language", _language);
										}
								}
								return _language;
						}
						set {
								// Compares with the cache field, which is null until the getter
								// has run, so any non-null value set before the first read counts
								// as a change.
								dirty |= _language != value;
								if (dirty) {
										_language = value;
										DataRoot.SetString("Game.Language", value);
								}
						}
				}

				public long FirstStartTimeStamp {
						get {
								long value = DataRoot.GetInt64("Player.FirstStartTimeStamp", 0);
								// 0 means not recorded. The first read stamps the current UTC
								// ticks and marks dirty. This property has no setter, so after
								// that it keeps returning the same stamp.
								if (value == 0) {
										value = DateTime.UtcNow.Ticks;
										DataRoot.SetInt64("Player.FirstStartTimeStamp", value);
										dirty = true;
								}
								return value;
						}
				}

				public long InGameTicks {
						get {
								// Raw ticks, defaulting to 0. Unlike the timestamps above, it is
								// returned as a long rather than a DateTime.
								return DataRoot.GetInt64("Player.InGameTicks", 0);
						}
						set {
								DataRoot.SetInt64("Player.InGameTicks", value);
								dirty = true;
						}
				}

				public bool MusicEnabled {
						get {
								// Reads as true until a value is stored. The setter follows the
								// same compare-then-write rule as the other flags.
								return DataRoot.GetBoolean("Player.MusicEnabled", true);
						}
						set {
								dirty |= MusicEnabled != value;
								if (dirty) {
										DataRoot.SetBoolean("Player.MusicEnabled", value);
								}
						}
				}

				public bool SfxEnabled {
						get {
								return DataRoot.GetBoolean("Player.SxfEnabled", true);
						}
						set {
								dirty |= SfxEnabled != value;
								if (dirty) {
										DataRoot.SetBoolean("Player.SxfEnabled", value);
								}
						}
				}

				public void SaveCardLevel(CardData card, int val) {
						// The key uses the card's Type as an integer. For example, a type whose
						// value is 7 is stored under Cards.7.Lvl, so renumbering types would move
						// saved levels to other cards.
						DataRoot.SetInt32(string.Format("Cards.{0}.Lvl", (int)card.Type), val);
						dirty = true;
				}

				public int LoadCardLevel(CardData card) {
						// With no stored level, cards available from the start and token cards
						// read as level 1, and all others read as 0.
						return DataRoot.GetInt32(string.Format("Cards.{0}.Lvl", (int)card.Type), card.AvailableOnStart || card.IsToken ? 1 : 0);
				}

				public void SaveCardCollected(CardData card, int val) {
						// Stores the collected count under the Count key, next to the level key of
						// the same card.
						DataRoot.SetInt32(string.Format("Cards.{0}.Count", (int)card.Type), val);
						dirty = true;
				}

				public int LoadCardCollected(CardData card) {
						return DataRoot.GetInt32(string.Format("Cards.{0}.Count", (int)card.Type), 0);
				}

				public void SetCardPlayed(CardData card) {
						// Only ever sets the played flag to true; nothing in this class clears it.
						DataRoot.SetBoolean(string.Format("Cards.{0}.Played", (int)card.Type), true);
						dirty = true;
				}

				public bool IsCardPlayed(CardData card) {
						return DataRoot.GetBoolean(string.Format("Cards.{0}.Played", (int)card.Type), false);
				}

				/// <summary>
				/// Unlocks the cards the player has got (on start or collected from packs) that are still locked
				/// </summary>
				public void CheckNewCards() {
						// Goes through every card in the library once. Cards that are already
						// unlocked are left alone.
						foreach (CardData card in CardsLibrary.Cards) {
								// A locked card qualifies when it is available from the start or
								// at least one copy has been collected.
								if (card.Locked && (card.AvailableOnStart || card.Collected > 0)) {
										card.Unlock();
								}
						}
				}

				public int AvatarTop {
						get {
								// Each avatar part has its own fallback index used until a choice
								// is stored.
								return DataRoot.GetInt32("Avatar.Top", 2);
						}

						set {
								// Writes only when the value changes or another change is already
								// pending, so reassigning the shown default with nothing pending
								// stores nothing.
								dirty |= AvatarTop != value;
								if (dirty) {
										DataRoot.SetInt32("Avatar.Top", value);
								}
						}
				}

				public int AvatarCenter {
						get {
								return DataRoot.GetInt32("Avatar.Center", 25);
						}

						set {
								dirty |= AvatarCenter != value;
								if (dirty) {
										DataRoot.SetInt32("Avatar.Center", value);
								}
						}
				}

				public int AvatarBottom {
						get {
								return DataRoot.GetInt32("Avatar.Bottom", 0);
						}

						set {
								dirty |= AvatarBottom != value;
								if (dirty) {
										DataRoot.SetInt32("Avatar.Bottom", value);
								}
						}
				}

				public int AvatarSkinColor {
						get {
								return DataRoot.GetInt32("Avatar.SkinColor", 0);
						}

						set {
								dirty |= AvatarSkinColor != value;
								if (dirty) {
										DataRoot.SetInt32("Avatar.SkinColor", value);
								}
						}
				}

				/// <summary>
				/// Turns every tutorial off at once through the public setters, so each flag only
				/// marks dirty and writes when its value actually changes.
				/// </summary>
				public void SkipTutorial() {
						// Going through the enabled flag sets the step to -1 only if the tutorial
						// was still enabled.
						HomeInvasionTutorialEnabled = false;
						MapTutorialEnabled = false;
						RegionWarningTutorialEnabled = false;
						// 10 is above every threshold tested here: step 1 for the consul bonus and
						// below 2 for MainTutorialEnabled.
						AudienceTutorialStep = 10;
						RedCrossesTutorialEnabled = false;
						GreenCrossesTutorialEnabled = false;
						ConstructionTutorialEnabled = false;
						SecurityTutorialEnabled = false;
						MayorTutorialEnabled = false;
						CataclysmTutorialEnabled = false;
						EpidemicTutorialEnabled = false;
						QuestsTutorialEnabled = false;
						NeedJailTutorialEnabled = false;
						FactionJailedTutorialEnabled = false;
						RebellionTutorialEnabled = false;
						AttemptTutorialEnabled = false;
						StoreTutorialEnabled = false;
						WonWarTutorialEnabled = false;
						LostWarTutorialEnabled = false;
						BrokersBoardTutorialEnabled = false;
						// Going through WarTutorialEnabled moves the step to 5 only if it was
						// below 5, so a later step is kept.
						WarTutorialEnabled = false;
				}

				/// <summary>
				/// Restores every tutorial to its starting state. The step counters are set to 0
				/// directly rather than through their enabled flags.
				/// </summary>
				public void ResetTutorial() {
						// Step 0 also turns the home invasion tutorial back on, since it counts as
						// enabled at any step of 0 or more.
						HomeInvasionTutorialStep = 0;
						MapTutorialEnabled = true;
						RegionWarningTutorialEnabled = true;
						AudienceTutorialStep = 0;
						RedCrossesTutorialEnabled = true;
						GreenCrossesTutorialEnabled = true;
						ConstructionTutorialEnabled = true;
						SecurityTutorialEnabled = true;
						MayorTutorialEnabled = true;
						CataclysmTutorialEnabled = true;
						EpidemicTutorialEnabled = true;
						QuestsTutorialEnabled = true;
						NeedJailTutorialEnabled = true;
						FactionJailedTutorialEnabled = true;
						RebellionTutorialEnabled = true;
						AttemptTutorialEnabled = true;
						StoreTutorialEnabled = true;
						WonWarTutorialEnabled = true;
						LostWarTutorialEnabled = true;
						BrokersBoardTutorialEnabled = true;
						WarTutorialStep = 0;
				}

				public bool MainTutorialEnabled {
						get {
								// True while the map tutorial is still on or the audience tutorial
								// has not reached step 2. For example, with the map tutorial off,
								// step 1 gives true and step 2 gives false.
								return MapTutorialEnabled || AudienceTutorialStep < 2;
						}
				}

				public int HomeInvasionTutorialStep {
						get {
								if (!_homeInvasionTutorialStep.HasValue) {
										// A missing key reads as step 0, which counts as enabled.
										_homeInvasionTutorialStep = DataRoot.GetInt32("Player.Tutorial.HomeInvasionStep", 0);
								}
								return _homeInvasionTutorialStep.Value;
						}
						set {
								// Dirty is or-ed in and the cache and tree are updated together,
								// the same pattern used by every tutorial setter below.
								dirty |= HomeInvasionTutorialStep != value;
								if (dirty) {
										_homeInvasionTutorialStep = value;
										DataRoot.SetInt32("Player.Tutorial.HomeInvasionStep", value);
								}
						}
				}

				public bool HomeInvasionTutorialEnabled {
						get {
								// -1 is the disabled marker; any step from 0 up counts as enabled.
								return HomeInvasionTutorialStep >= 0;
						}
						set {
								// Returning early keeps a step already in progress. For example,
								// enabling at step 3 leaves it at 3 rather than resetting it to 0.
								if (HomeInvasionTutorialEnabled == value) {
										return;
								}
								HomeInvasionTutorialStep = value ? 0 : -1;
						}
				}

				public bool MapTutorialEnabled {
						get {
								if (!_mapTutorialEnabled.HasValue) {
										// Defaults to true, so a new player starts with the map
										// tutorial on.
										_mapTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Map", true);
								}
								return _mapTutorialEnabled.Value;
						}
						set {
								dirty |= MapTutorialEnabled != value;
								if (dirty) {
										_mapTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.Map", value);
								}
						}
				}

				public bool RegionWarningTutorialEnabled {
						get {
								if (!_regionWarningTutorialEnabled.HasValue) {
										_regionWarningTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.RegionWarning", true);
								}
								return _regionWarningTutorialEnabled.Value;
						}
						set {
								dirty |= RegionWarningTutorialEnabled != value;
								if (dirty) {
										_regionWarningTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.RegionWarning", value);
								}
						}
				}

				public int AudienceTutorialStep {
						get {
								if (!_audienceTutorialStep.HasValue) {
										// A missing key reads as step 0. Step 1 drives the consul
										// bonus and event in Consul, and steps below 2 keep
										// MainTutorialEnabled true.
										_audienceTutorialStep = DataRoot.GetInt32("Player.Tutorial.Audience", 0);
								}
								return _audienceTutorialStep.Value;
						}
						set {
								dirty |= AudienceTutorialStep != value;
								if (dirty) {
										_audienceTutorialStep = value;
										DataRoot.SetInt32("Player.Tutorial.Audience", value);
								}
						}
				}

				public bool RedCrossesTutorialEnabled {
						get {
								if (!_redCrossesTutorialEnabled.HasValue) {
										// Like every tutorial flag here, it is cached after the
										// first read and defaults to true for a player who never
										// stored it.
										_redCrossesTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.RedCrosses", true);
								}
								return _redCrossesTutorialEnabled.Value;
						}
						set {
								dirty |= RedCrossesTutorialEnabled != value;
								if (dirty) {
										_redCrossesTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.RedCrosses", value);
								}
						}
				}

				public bool GreenCrossesTutorialEnabled {
						get {
								if (!_greenCrossesTutorialEnabled.HasValue) {
										_greenCrossesTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.GreenCrosses", true);
								}
								return _greenCrossesTutorialEnabled.Value;
						}
						set {
								dirty |= GreenCrossesTutorialEnabled != value;
								if (dirty) {
										_greenCrossesTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.GreenCrosses", value);
								}
						}
				}

				public bool ConstructionTutorialEnabled {
						get {
								if (!_constructionTutorialEnabled.HasValue) {
										_constructionTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Construction", true);
								}
								return _constructionTutorialEnabled.Value;
						}
						set {
								dirty |= ConstructionTutorialEnabled != value;
								if (dirty) {
										_constructionTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.Construction", value);
								}
						}
				}

				public bool SecurityTutorialEnabled {
						get {
								if (!_securityTutorialEnabled.HasValue) {
										_securityTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Security", true);
								}
								return _securityTutorialEnabled.Value;
						}
						set {
								dirty |= SecurityTutorialEnabled != value;
								if (dirty) {
										_securityTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.Security", value);
								}
						}
				}

				public bool MayorTutorialEnabled {
						get {
								if (!_mayorTutorialEnabled.HasValue) {
										_mayorTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Mayor", true);
								}
								return _mayorTutorialEnabled.Value;
						}
						set {
								dirty |= MayorTutorialEnabled != value;
								if (dirty) {
										_mayorTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.Mayor", value);
								}
						}
				}

				public bool CataclysmTutorialEnabled {
						get {
								if (!_cataclysmTutorialEnabled.HasValue) {
										_cataclysmTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Cataclysm", true);
								}
								return _cataclysmTutorialEnabled.Value;
						}
						set {
								dirty |= CataclysmTutorialEnabled != value;
								if (dirty) {
										_cataclysmTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.Cataclysm", value);
								}
						}
				}

				public bool EpidemicTutorialEnabled {
						get {
								if (!_epidemicTutorialEnabled.HasValue) {
										_epidemicTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Epidemic", true);
								}
								return _epidemicTutorialEnabled.Value;
						}
						set {
								dirty |= EpidemicTutorialEnabled != value;
								if (dirty) {
										_epidemicTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.Epidemic", value);
								}
						}
				}

				public bool QuestsTutorialEnabled {
						get {
								if (!_questsTutorialEnabled.HasValue) {
										_questsTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Quests", true);
								}
								return _questsTutorialEnabled.Value;
						}
						set {
								dirty |= QuestsTutorialEnabled != value;
								if (dirty) {
										_questsTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.Quests", value);
								}
						}
				}

				public bool NeedJailTutorialEnabled {
						get {
								if (!_needJailTutorialEnabled.HasValue) {
										// Cached on first read and defaulting to true. It is
										// turned off by SkipTutorial and back on by ResetTutorial.
										_needJailTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.NeedJail", true);
								}
								return _needJailTutorialEnabled.Value;
						}
						set {
								dirty |= NeedJailTutorialEnabled != value;
								if (dirty) {
										_needJailTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.NeedJail", value);
								}
						}
				}

				public bool FactionJailedTutorialEnabled {
						get {
								if (!_factionJailedTutorialEnabled.HasValue) {
										_factionJailedTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.FactionJailed", true);
								}
								return _factionJailedTutorialEnabled.Value;
						}
						set {
								dirty |= FactionJailedTutorialEnabled != value;
								if (dirty) {
										_factionJailedTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.FactionJailed", value);
								}
						}
				}

				public bool RebellionTutorialEnabled {
						get {
								if (!_rebellionTutorialEnabled.HasValue) {
										_rebellionTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Rebellion", true);
								}
								return _rebellionTutorialEnabled.Value;
						}
						set {
								dirty |= RebellionTutorialEnabled != value;
								if (dirty) {
										_rebellionTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.Rebellion", value);
								}
						}
				}

				public bool AttemptTutorialEnabled {
						get {
								if (!_attemptTutorialEnabled.HasValue) {
										_attemptTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Attempt", true);
								}
								return _attemptTutorialEnabled.Value;
						}
						set {
								dirty |= AttemptTutorialEnabled != value;
								if (dirty) {
										_attemptTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.Attempt", value);
								}
						}
				}

				public bool StoreTutorialEnabled {
						get {
								if (!_storeTutorialEnabled.HasValue) {
										_storeTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Store", true);
								}
								return _storeTutorialEnabled.Value;
						}
						set {
								dirty |= StoreTutorialEnabled != value;
								if (dirty) {
										_storeTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.Store", value);
								}
						}
				}

				public bool WonWarTutorialEnabled {
						get {
								if (!_wonWarTutorialEnabled.HasValue) {
										_wonWarTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.WonWar", true);
								}
								return _wonWarTutorialEnabled.Value;
						}
						set {
								dirty |= WonWarTutorialEnabled != value;
								if (dirty) {
										_wonWarTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.WonWar", value);
								}
						}
				}

				public bool LostWarTutorialEnabled {
						get {
								if (!_lostWarTutorialEnabled.HasValue) {
										_lostWarTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.LostWar", true);
								}
								return _lostWarTutorialEnabled.Value;
						}
						set {
								dirty |= LostWarTutorialEnabled != value;
								if (dirty) {
										_lostWarTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.LostWar", value);
								}
						}
				}

				public int WarTutorialStep {
						get {
								if (!_warTutorialStep.HasValue) {
										// A missing key reads as step 0, so the war tutorial
										// starts enabled.
										_warTutorialStep = DataRoot.GetInt32("Player.Tutorial.War", 0);
								}
								return _warTutorialStep.Value;
						}
						set {
								dirty |= WarTutorialStep != value;
								if (dirty) {
										_warTutorialStep = value;
										DataRoot.SetInt32("Player.Tutorial.War", value);
								}
						}
				}

				public bool WarTutorialEnabled {
						get {
								// Step 5 and above count as finished. For example, step 4 still
								// reads as enabled.
								return WarTutorialStep < 5;
						}
						set {
								// Returning early keeps the current step when the flag already
								// matches. For example, enabling at step 2 leaves it at 2.
								if (value == WarTutorialEnabled) {
										return;
								}
								WarTutorialStep = value? 0 : 5;
						}
				}

				public bool BrokersBoardTutorialEnabled {
						get {
								if (!_brokersBoardTutorialEnabled.HasValue) {
										// Saved under the StockMarket key, so renaming that key
										// would lose the choice stored by existing players.
										_brokersBoardTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.StockMarket", true);
								}
								return _brokersBoardTutorialEnabled.Value;
						}
						set {
								dirty |= BrokersBoardTutorialEnabled != value;
								if (dirty) {
										_brokersBoardTutorialEnabled = value;
										DataRoot.SetBoolean("Player.Tutorial.StockMarket", value);
								}
						}
				}

				public bool BattleHints {
						get {
								// Not cached. The hint flags read as true until they are turned
								// off and stored.
								return DataRoot.GetBoolean("Player.BattleHints", true);
						}
						set {
								dirty |= BattleHints != value;
								if (dirty) {
										DataRoot.SetBoolean("Player.BattleHints", value);
								}
						}
				}

				public bool ArmyHints {
						get {
								return DataRoot.GetBoolean("Player.ArmyHints", true);
						}
						set {
								dirty |= ArmyHints != value;
								if (dirty) {
										DataRoot.SetBoolean("Player.ArmyHints", value);
								}
						}
				}

				public bool ManageHints {
						get {
								return DataRoot.GetBoolean("Player.ManageHints", true);
						}
						set {
								dirty |= ManageHints != value;
								if (dirty) {
										DataRoot.SetBoolean("Player.ManageHints", value);
								}
						}
				}

				public int Analytics_LastGameSessionNumber {
						get {
								// Reads as 0 when no session number has been stored.
								return DataRoot.GetInt32("Analytics.LastGameSessionNumber", 0);
						}
						set {
								dirty |= Analytics_LastGameSessionNumber != value;
								if (dirty) {
										DataRoot.SetInt32("Analytics.LastGameSessionNumber", value);
								}
						}
				}

                public bool CrossyMazeQueued
                {
                        get
                        {
                                // Reads as true until a value is stored. The setter writes only on
                                // a change or while other changes are pending.
                                return DataRoot.GetBoolean("Crosspromo.CrossyMaze", true);
                        }
                        set
                        {
                                dirty |= CrossyMazeQueued != value;
                                if (dirty)
                                {
                                        DataRoot.SetBoolean("Crosspromo.CrossyMaze", value);
                                }
                        }
                }

				/// <summary>
				/// Turns all three hint flags back on. Each setter marks dirty and writes only if
				/// its value actually changes or another change is pending.
				/// </summary>
				public void ResetHints() {
						BattleHints = true;
						ArmyHints = true;
						ManageHints = true;
				}
		}
}
