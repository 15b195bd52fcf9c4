/*
 * A battle card unit that keeps its level-based stats, current HP and ATK, its ability list and
 * its turn flags, and copies each change onto a CardView when one exists. Stats come from CardData
 * arrays indexed by level minus one, so the Level setter works out ATK, HP and MaxHP again. Hit
 * settles combat in one of two ways: through the view, which animates and applies damage inside
 * callbacks, or at once when there is no view. Destroy then runs the death handler and clears the
 * card from its army's party slots. State can be stored and restored with
 * BinaryWriter/BinaryReader or through GameSession keys built from a prefix; Create must use the
 * same prefix that SaveState used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Card : IUnit, ISerializable
{
    /// <summary>
    /// Hit tests these with bitwise AND, so BothDead passes both the EnemyDead check and the
    /// UnitDead check.
    /// </summary>
    [Flags]
    public enum HitResult : byte
    {
        AllAlive = 0, //all units are still alive
        EnemyDead = 1 << 0, //unit survives, but his hostile card dies
        UnitDead = 1 << 1, //card dies, but enemy unit remains unharmed
        BothDead = EnemyDead | UnitDead, //card and enemy
        ChangeArg = EnemyDead, //the view's names: the target is gone
        ChangeSource = UnitDead //the view's names: the hitting card is gone

    }

    /// <summary>
    /// SummonToken uses (int)Type as an index into CardsLibrary.Cards, and Serialize writes it, so
    /// reordering or inserting members changes which CardData stored numbers resolve to.
    /// </summary>
    public enum Type
    {
        Bond,
        Hammer,
        Helicopter,
        Ferrari,
        Banker,
        Bodybuilder,
        Sommelier,
        Hitman,
        Farmer,
        Timberman,
        Harvester,
        Nurse,
        SportFan,
        SteelMaker,
        Butcher,
        Hater,
        Miner,
        Airplane,
        Tank,
        Rad,
        Sniper, Sergeant, MineMan, Blimp, Rambo, BombToken, SoldierToken,
        Police, Dog, Armoured, Patrol, Judge, Antiterror, Themis, DieHard,
        Like, LikeToken, Fox,
        SuitMan, Earthmover, BinWagon, Propagandist, Lawyer, Dissident,
        Hippie, Sensei, Amie,
        Machinegunman, Bikers, Gang, Racers, Thief, DragDealer, BikerToken
    }
    public CardData Data;
    private CardView _view;
    public CardBattleHandler OnPlay, OnEndOfTurn, OnDeath;
    /// <summary>
    /// All three flags start true, so a newly built card cannot attack until Untap or ActivateHaste
    /// clears them.
    /// </summary>
    public bool PostSummoninSickness = true, AttackedThisTurn = true, UsedSecondTurn = true;
    /// <summary>
    /// _atk may hold zero or a negative value; the ATK getter raises it to 1, while RealATK returns
    /// it unchanged.
    /// </summary>
    private int _hp, _atk, _lvl;
    public int MaxHP;
    private bool _ableToAttack, _freezed;
    public List<Ability> Abilities;
    /// <summary>
    /// The Level setter runs before Abilities is assigned. The shield check in SetHP is never
    /// reached at this point, because _hp is still 0 and the clamped new value is never lower. The
    /// ability array is copied into a new list, so removing Shield or Stealth later leaves Data
    /// unchanged.
    /// </summary>
    public Card(CardData data)
    {
        Data = data;
        Level = Data.Level;
        if (Data.Abilities == null)
        {
            Abilities = new List<Ability>();
        }
        else
        {
            Abilities = new List<Ability>(Data.Abilities);
        }
    }
    /// <summary>
    /// Turn flags keep their field defaults (true), and the level goes straight into _lvl, so no
    /// stats are worked out again from Data.
    /// </summary>
    public Card(BinaryReader reader)
    {
        Deserialize(reader);
    }
    public KGUI View
    {
        get
        {
            return _view;
        }
        set
        {
            // Assigning a KGUI that is not a CardView throws InvalidCastException.
            _view = (CardView)value;
        }
    }

    public Army Army
    {
        get; set;
    }
    /// <summary>
    /// Builds a token from the library entry at the given level and places it in the slot through
    /// the party collection. When the army has a party view, Insert has already forced a view onto
    /// the token. The token's view is then placed just in front of the slot, the puff plays, and
    /// the zone change is raised. Without a party view, no event is raised.
    /// </summary>
    public static void SummonToken(Type type, int level, Army army, int slot)
    {
        CardData data = CardsLibrary.Cards[(int)type];
        data.Level = level;
        Card token = new Card(data);
        army.Party.Insert(slot, token);
        token.Army = army;
        if (army.PartyView == null)
            return;
        token.View.transform.position = army.PartyView.Slots[slot].transform.position + new Vector3(0, 0, -0.1f);
        (token.View as CardView).PlayPuff();
        Events.Instance.Raise(new CardZoneChangedEvent(token, CardZoneChangedEvent.Zone.Party, army.IsPlayer));
    }
    public CardView CreateView(bool battle = false, bool available = true, int sortingLayer = 0, bool restoreEffects = false, bool forceUnlock = false)
    {
        // Each call builds a new GameObject and replaces the _view reference.
        _view = new GameObject(Data.Type.ToString()).AddComponent<CardView>();
        _view.Layer = sortingLayer;
        _view.Load(battle, available, this);
        _view.transform.position = Help.ScreenCenter + new Vector3(0, 50, -10);
        // Shield, stealth, taunt and freeze are shown only through the view calls made when they
        // were activated, so a new view must replay them from the current state.
        if (restoreEffects)
        {
            for (int i = 0; i < Abilities.Count; i++)
            {
                switch (Abilities[i])
                {
                    case Ability.Shield:
                        ActivateShield();
                        break;
                    case Ability.Stealth:
                        ActivateStealth();
                        break;
                    case Ability.Taunt:
                        ActivateTaunt();
                        break;
                }
            }
            // Assigning the field back through the setter makes the new view show the freeze.
            Freezed = _freezed;
        }
        return _view;
    }
    public CardView ForceView(bool battle)
    {
        // When a view already exists, it is returned as it is and the battle flag is ignored.
        return _view == null ? CreateView(battle) : _view;
    }
    public int HP
    {
        get
        {
            return _hp;
        }
        set
        {
            // Example: HP 3 set to 3 - 5 is stored as 0, not -2. The value still goes through
            // SetHP, so a shield can absorb the change.
            if(value < 0)
            {
                value = 0;
            }
            SetHP(value, false);
        }
    }
    /// <summary>
    /// Any decrease while Shield is held is absorbed completely: the shield is removed and HP stays
    /// as it was. Example: HP 5 with Shield, set to 2, leaves HP 5 and no shield. Increases, and
    /// calls with ignoreShield, bypass this. This path does not clamp negative values.
    /// </summary>
    public void SetHP(int value, bool ignoreShield = false)
    {
        if(!ignoreShield && value < _hp && Have(Ability.Shield))
        {
            DeactivateShield();
            return;
        }
        _hp = value;
        if(_view != null)
        {
            _view.HP = _hp;
        }
    }

    public int ATK
    {
        get
        {
            return _atk < 1 ? 1 : _atk;
        }
        set
        {
            _atk = value;
            if(_view != null)
            {
                _view.ATK = ATK;
            }
        }
    }
    public int RealATK
    {
        get
        {
            return _atk;
        }
        set
        {
            ATK = value;
        }
    }
    /// <summary>
    /// Raising the maximum heals by the difference; lowering it never reduces HP. Example: MaxHP 4,
    /// HP 2, SetMaxHP(6) gives HP 4. SetMaxHP(3) leaves HP at 2. The difference is never negative,
    /// so the shield check is not triggered.
    /// </summary>
    public void SetMaxHP(int value)
    {
        int diff = value - MaxHP;
        if(diff < 0)
        {
            diff = 0;
        }
        HP += diff;
        MaxHP = value;
    }
    public bool HaveShield
    {
        get
        {
            return Have(Ability.Shield);
        }
    }
    public int InbornHP
    {
        get
        {
            // Level is held at 1 or more by its setter, so the index starts at 0.
            return Data.HP == null ? 0 : Data.HP[Level - 1];
        }
    }
    public int InbornATK
    {
        get
        {
            return Data.ATK == null ? 0 : Data.ATK[Level - 1];
        }
    }
    public int Level
    {
        get
        {
            return _lvl;
        }
        set
        {
            // Clamps between 1 and the number of ATK entries. With five entries, 0 becomes 1 and 7
            // becomes 5. ATK, HP and MaxHP are then set again from that level.
            _lvl = value <= 0 ? 1 : value > Data.ATK.Length ? Data.ATK.Length : value;
            ATK = Data.ATK[_lvl - 1];
            HP = Data.HP[_lvl - 1];
            MaxHP = HP;
        }
    }
    public bool AbleToAttack
    {
        get
        {
            return _ableToAttack;
        }
        set
        {
            // A frozen card can never be marked as able to attack, but false is always accepted.
            if (value)
                value = !Freezed;
            _ableToAttack = value;
        }
    }
    public bool Freezed
    {
        get
        {
            return _freezed;
        }
        set
        {
            _freezed = value;
            if (_view == null)
                return;
            if (value)
                _view.ActivateFreeze();
            else
                _view.DeactivateFreeze();
        }
    }
    public bool Have(Ability ability)
    {
        for (int i = 0; i < Abilities.Count; i++)
        {
            if(Abilities[i] == ability)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Checks only the library abilities, so abilities lost during battle still count here.
    /// </summary>
    public bool HaveInborn(Ability ability)
    {
        if(Data.Abilities == null)
        {
            return false;
        }
        for (int i = 0; i < Data.Abilities.Length; i++)
        {
            if(Data.Abilities[i] == ability)
            {
                return true;
            }
        }
        return false;
    }
    public void Unlock()
    {
        // The level is set to 1 only when the player's stored level for this card is zero or less;
        // otherwise it stays as it is.
        if(Alpha.Player.RealPlayer.LoadCardLevel(Data) <= 0)
        {
            Level = 1;
        }
    }
    /// <summary>
    /// Uses up one attack. When DoubleTurn is present and the extra attack is still unused, only
    /// UsedSecondTurn is set, so AttackedThisTurn stays false. AbleToAttack is not changed here.
    /// Shot cards deal damage without taking any back. With a view, the outcome is predicted before
    /// the animation, damage is applied in the view's middle callback, and destruction happens at
    /// completion. Without a view, everything happens at once.
    /// </summary>
    public void Hit(IUnit target, Action<bool> callback = null)
    {
        // Attacking reveals a stealthed card.
        DeactivateStealth();
        if (Have(Ability.DoubleTurn) && !UsedSecondTurn)
        {
            UsedSecondTurn = true;
        }
        else
        {
            AttackedThisTurn = true;
        }
        bool shot = false;
        for (int i = 0; i < Abilities.Count; i++)
        {
            if (Abilities[i] == Ability.Shot)
            {
                shot = true;
                break;
            }
        }
        if (View != null)
        {
            if (shot)
            {
                // The result is predicted from HP and shield state before the hit. The animation
                // and the later Destroy calls follow this prediction, not the HP values after the
                // hit.
                HitResult res = ViewShotAction(target);
                _view.Shot(
                    target.View, ATK,
                    () =>
                    {
                        target.HP -= ATK;
                        return res;
                    },
                    0,
                    () =>
                    {
                        // Only the target can die from a shot, so the callback always reports that
                        // the attacker survived.
                        if ((res & HitResult.EnemyDead) == HitResult.EnemyDead)
                            target.Destroy(Army);
                        if (callback != null)
                            callback(false);
                    });
            }
            else
            {
                HitResult res = ViewHitAction(target);
                _view.Hit(
                    target.View,
                    () =>
                    {
                        // Both sides take damage, and either one's shield can absorb it.
                        HP -= target.ATK;
                        target.HP -= ATK;
                        return res;
                    },
                    () =>
                    {
                        if ((res & HitResult.EnemyDead) == HitResult.EnemyDead)
                            target.Destroy(Army);
                        bool isDead = (res & HitResult.UnitDead) == HitResult.UnitDead;
                        if (isDead)
                            Destroy(target.Army);
                        if (callback != null)
                            callback(isDead);
                    }
                   );
            }
        }
        else
        {
            // With no view, deaths are decided from HP after damage. A shield that absorbed the
            // hit leaves HP above zero, so that unit survives.
            target.HP -= ATK;

            if (target.HP <= 0)
            {
                target.Destroy(Army);
            }
            if (!shot)
            {
                // Only melee attackers take damage back.
                HP -= target.ATK;
                if (HP <= 0)
                {
                    Destroy(target.Army);
                }
            }
            if (callback != null)
                callback(HP <= 0);
        }
    }
    /// <summary>
    /// A shielded side is never predicted dead, because its shield absorbs the whole hit. Example:
    /// attacker ATK 3, HP 2 against an unshielded target with HP 3, ATK 4. The target gives 3 - 3 =
    /// 0, so EnemyDead; the attacker gives 2 - 4 &lt;= 0, so UnitDead; the result is BothDead.
    /// </summary>
    HitResult ViewHitAction(IUnit target)
    {
        HitResult res = HitResult.AllAlive;
        if (!target.HaveShield && target.HP - ATK <= 0)
        {
            res |= HitResult.EnemyDead;
        }
        if (!HaveShield && HP - target.ATK <= 0)
        {
            res |= HitResult.UnitDead;
        }
        return res;
    }
    HitResult ViewShotAction(IUnit target)
    {
        return !target.HaveShield && target.HP - ATK <= 0 ? HitResult.EnemyDead : HitResult.AllAlive;
    }
    /// <summary>
    /// Returns the card to its inborn level stats and library abilities, leaves it unable to
    /// attack, and clears its death handler. The shield is removed before SetHP, so lowering HP
    /// that is above the inborn value is not absorbed. Stealth is removed without showing taunt
    /// again.
    /// </summary>
    public void Reset()
    {
        AttackedThisTurn = true;
        UsedSecondTurn = true;
        AbleToAttack = false;
        Freezed = false;
        DeactivateShield();
        DeactivateStealth(false);
        SetHP(Data.HP[Level - 1]);
        ATK = Data.ATK[Level - 1];
        if (Data.Abilities == null)
        {
            Abilities.Clear();
        }
        else
        {
            Abilities = new List<Ability>(Data.Abilities);
        }
        if(_view != null)
        {
            _view.UpdateAbilityIcons();
        }
        OnDeath = null;
    }

    /// <summary>
    /// Start-of-turn refresh: clears every attack flag, including summoning sickness, then
    /// recalculates AbleToAttack, which stays false while the card is frozen.
    /// </summary>
    public void Untap()
    {
        AttackedThisTurn = false;
        UsedSecondTurn = false;
        PostSummoninSickness = false;
        UpdateAttackAvailability();
    }
    public bool UpdateAttackAvailability()
    {
        AbleToAttack = !AttackedThisTurn && !Freezed;
        return AbleToAttack;
    }
    /// <summary>
    /// Changes only the view, hiding taunt while stealthed; the Abilities list is not changed here.
    /// </summary>
    public void ActivateStealth()
    {
        DeactivateTaunt();
        if (_view != null)
        {
            _view.ActivateStealth();
        }
    }
    public void DeactivateStealth(bool checkTaunt = true)
    {
        // Returns early when Stealth is absent, so the view and taunt are left alone.
        if (!Have(Ability.Stealth))
        {
            return;
        }
        Abilities.Remove(Ability.Stealth);
        // Stealth hid the taunt, so a card that still has Taunt shows it again.
        if (checkTaunt && Have(Ability.Taunt))
        {
            ActivateTaunt();
        }

        if (_view != null)
        {
            _view.DeactivateStealth();
        }
    }
    public void ActivateShield()
    {
        if (_view != null)
        {
            _view.ActivateShield();
        }
    }
    public void DeactivateShield()
    {
        // List.Remove drops only the first Shield entry.
        Abilities.Remove(Ability.Shield);
        if (_view != null)
        {
            _view.DeactivateShield();
        }
    }
    public void ActivateTaunt()
    {
        if (_view != null)
        {
            _view.ActivateTaunt();
        }
    }
    public void DeactivateTaunt()
    {
        if (_view != null)
        {
            _view.DeactivateTaunt();
        }
    }
    public void ActivateHaste()
    {
        // Lifts summoning sickness only if the card still has it; a card that was already untapped
        // keeps its current attack flags.
        if (PostSummoninSickness) {
            PostSummoninSickness = false;
            AttackedThisTurn = false;
            UsedSecondTurn = false;
            AbleToAttack = true;
        }
        if(_view != null)
        {
            _view.TryAddAbilityIcon(Ability.Haste);
        }
    }
    public void DeactivateHaste()
    {
        Abilities.Remove(Ability.Haste);
        if(_view != null)
        {
            _view.TryRemoveAbilityIcon(Ability.Haste);
        }
    }
    /// <summary>
    /// Grants an extra attack to a card without summoning sickness. If it has already attacked,
    /// AttackedThisTurn is cleared and the extra attack is marked used, so one more Hit ends its
    /// turn. If it has not attacked, UsedSecondTurn is cleared, so two Hits are needed. The
    /// AbleToAttack setter still blocks a frozen card.
    /// </summary>
    public void ActivateDoubleTurn()
    {
        if(!PostSummoninSickness)
        {
            if(AttackedThisTurn)
            {
                AttackedThisTurn = false;
                UsedSecondTurn = true;
            } else
            {
                UsedSecondTurn = false;
            }
            AbleToAttack = true;
        }
        if(_view != null)
        {
            _view.TryAddAbilityIcon(Ability.DoubleTurn);
        }
    }
    public void DeactivateDoubleTurn()
    {
        Abilities.Remove(Ability.DoubleTurn);
        // If the extra attack is already marked used, the card is finished for the turn. Otherwise
        // the unused extra attack is lost, leaving one normal attack.
        if(UsedSecondTurn)
        {
            AttackedThisTurn = true;
            AbleToAttack = false;
        }
        else
        {
            UsedSecondTurn = true;
        }
        if(_view != null)
        {
            _view.TryRemoveAbilityIcon(Ability.DoubleTurn);
        }
    }
    /// <summary>
    /// Runs triggers, auras, aura management and then abilities, in that order, for the played card
    /// against the enemy army. With a view, the callback is scheduled after the delay reported by
    /// ActivateAbilities; without one, it runs at once.
    /// </summary>
    public static Dictionary<Ability, object> OnCardPlay(Card card, Army enemy, Dictionary<Ability, object> data = null, Action callback = null)
    {
        float delay;
        global::Abilities.ActivateTriggers(card, enemy);
        global::Abilities.ActivateAuras(card, enemy);
        global::Abilities.ManageAuras(card, enemy, true);
        Dictionary<Ability, object> res = global::Abilities.ActivateAbilities(card, enemy, out delay, data);
        if (card.View != null)
        {
            Gameplay.Instance.DelayedInvoke(callback, delay);
            (card.View as CardView).ReflectionEffect();
        }
        else if (callback != null)
        {
            callback();
        }
        return res;
    }

    /// <summary>
    /// OnDeath runs first and still sees the card in its slot. The slots are then cleared directly,
    /// not through CardsCollection.Remove, so PartyView.RemoveCard is not called here.
    /// </summary>
    public void Destroy(Army enemy)
    {
        if(OnDeath != null)
        {
            OnDeath(this, enemy);
        }
        for (int i = 0; i < 4; i++)
        {
            if(Army != null && Army.Party.Cards[i] == this)
            {
                Army.Party.Cards[i] = null;
            }
        }

        if (_view != null)
        {
            _view.Destroy(enemy);
        }
    }
    /// <summary>
    /// Reads fields in exactly the order Serialize writes them: type index, level, max HP, HP, raw
    /// ATK, ability count, abilities. HP is set while Abilities is still unset and _hp is 0, so no
    /// shield check takes place.
    /// </summary>
    public void Deserialize(BinaryReader reader)
    {
        Data = CardsLibrary.Cards[reader.ReadInt32()];
        _lvl = reader.ReadInt32();
        MaxHP = reader.ReadInt32();
        HP = reader.ReadInt32();
        ATK = reader.ReadInt32();
        int abilityCount = reader.ReadInt32();
        Abilities = new List<Ability>();
        if(abilityCount > 0)
        {
            for (int i = 0; i < abilityCount; i++)
            {
                Abilities.Add((Ability)reader.ReadInt32());
            }
        }
    }

    public void Serialize(BinaryWriter writer)
    {
        writer.Write((int)Data.Type);
        writer.Write(_lvl);
        writer.Write(MaxHP);
        writer.Write(HP);
        writer.Write(RealATK);
        writer.Write(Abilities == null ? 0 : Abilities.Count);
        for (int i = 0; i < Abilities.Count; i++)
        {
            writer.Write((int)Abilities[i]);
        }
    }

    /// <summary>
    /// The initializer sets Level first, which works out stats again, then copies MaxHP, raw ATK
    /// and the flags. Freezed is set before AbleToAttack, so a frozen clone stays unable to attack.
    /// HP is copied last with ignoreShield, so a Shield in the copied list cannot absorb it. The
    /// clone has no view, so its Hit resolves at once.
    /// </summary>
    public Card Clone()
    {
        Card res = new Card(Data) {
            Level = Level, MaxHP = MaxHP, ATK = RealATK,
            Abilities = Abilities == null ? null : new List<Ability>(Abilities),
            PostSummoninSickness = PostSummoninSickness, Freezed = Freezed,
            AttackedThisTurn = AttackedThisTurn, UsedSecondTurn = UsedSecondTurn,
            AbleToAttack = AbleToAttack
        };
        res.SetHP(HP, true);
        return res;
    }
    public void SaveState(GameSession session, string prefix)
    {
        // Example: prefix "P0" gives keys such as "P0Type", "P0HP" and "P0Ability0".
        session.AddValue(prefix + "Type", (int)Data.Type);
        session.AddValue(prefix + "Level", Level);
        session.AddValue(prefix + "HP", HP);
        session.AddValue(prefix + "ATK", RealATK);
        session.AddValue(prefix + "Freezed", Freezed);
        session.AddValue(prefix + "Attacked", AttackedThisTurn);
        session.AddValue(prefix + "SecondTurn", UsedSecondTurn);
        session.AddValue(prefix + "AbleToAttack", AbleToAttack);
        session.AddValue(prefix + "Abilities", Abilities.Count);
        for (int i = 0; i < Abilities.Count; i++)
        {
            session.AddValue(string.Format("{0}Ability{1}", prefix, i), (int)Abilities[i]);
        }
    }
    /// <summary>
    /// Reads the keys that SaveState wrote under the same prefix. The constructor's library
    /// abilities are still present when HP is restored, so ignoreShield is needed. Example: saved
    /// HP 2 on a Shield card with inborn HP 5 would otherwise use up the shield and stay at 5.
    /// Abilities are cleared and replaced last.
    /// </summary>
    public static Card Create(GameSession session, Army army, string prefix)
    {
        Card res = new Card(CardsLibrary.Cards[(int)session.StateValues[prefix + "Type"].Value]);
        res.Level = (int)session.StateValues[prefix + "Level"].Value;
        res.SetHP((int)session.StateValues[prefix + "HP"].Value, true);
        res.ATK = (int)session.StateValues[prefix + "ATK"].Value;
        res.Freezed = (bool)session.StateValues[prefix + "Freezed"].Value;
        res.AttackedThisTurn = (bool)session.StateValues[prefix + "Attacked"].Value;
        res.UsedSecondTurn = (bool)session.StateValues[prefix + "SecondTurn"].Value;
        res.AbleToAttack = (bool)session.StateValues[prefix + "AbleToAttack"].Value;
        res.Army = army;
        int abilitiesCount = (int)session.StateValues[prefix + "Abilities"].Value;
        res.Abilities.Clear();
        for (int i = 0; i < abilitiesCount; i++)
        {
            res.Abilities.Add((Ability)(int)session.StateValues[string.Format("{0}Ability{1}", prefix, i)].Value);
        }
        return res;
    }
    public override string ToString()
    {
        // Shows the ATK value after it has been raised to at least 1.
        return string.Format("Card {0} [{1}/{2}]", Data.Type, HP, ATK);
    }
}
