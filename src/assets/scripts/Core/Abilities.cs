/*
 * Implements card abilities for a two-army card battle. ActivateAbilities runs a played card's
 * one-shot effects, ActivateTriggers attaches end-of-turn and death handlers, and ActivateAuras
 * and ManageAuras add or remove the ongoing bonuses that aura cards give their neighbours. Random
 * choices made by one-shot abilities are returned in a dictionary keyed by ability, and that
 * dictionary can be passed back in so a second run repeats those choices instead of rolling new
 * ones. Damage goes through AbilityShot or DelayedDeathShoot, which apply it at once when the
 * source card has no view, or at the shot animation's impact when it has one. Aura bonuses are
 * layered onto RealATK and granted abilities, so removal must mirror addition: each aura's death
 * handler undoes what ActivateAuras gave, and a unit that changes army has auras stripped and
 * reapplied around the move.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Alpha;

/// <summary>
/// Extension methods on Card. Parties are handled as four fixed slots, indexed 0 to 3, where null
/// marks an empty slot.
/// </summary>
public static class Abilities
{
    /// <summary>
    /// Runs every ability in the card's list in order. The time output is the longest animation
    /// wait any activated ability needs, and the result records the random choices made. When
    /// abilitiesData holds an entry for an ability, that entry replaces the random roll, so feeding
    /// back an earlier result repeats the same outcome. Returns null when nothing was recorded.
    /// </summary>
    public static Dictionary<Ability, object> ActivateAbilities(this Card card, Army enemy, out float time, Dictionary<Ability, object> abilitiesData = null)
    {
        
        // Shared scratch values reused by several cases; each case that reads them assigns them
        // first, and ControlPP1 resets pair to null so that null means no unit was taken.
        int slot = -1;
        int[] pair = null;
        // Every case raises time with Mathf.Max instead of adding to it, so a card with Shield
        // (0.6) and HitAll1 (1.3) waits 1.3, not 1.9.
        time = 0.2f;

        Dictionary<Ability, object> data = new Dictionary<Ability, object>();
        for (int i = 0; i < card.Abilities.Count; i++)
        {
            // Recorded data has a different shape per ability: an int slot, an int[2] pair, or a
            // List<int> of target indices. The casts below assume the shape that case itself
            // stored.
            object abilityData = null;
            if (abilitiesData != null)
                abilitiesData.TryGetValue(card.Abilities[i], out abilityData);
            switch (card.Abilities[i])
            {
                #region set1
                case Ability.Shield:
                    time = Mathf.Max(time, 0.6f);
                    card.ActivateShield();
                    break;

                case Ability.Stealth:
                    time = Mathf.Max(time, 0.6f);
                    card.ActivateStealth();
                    break;

                case Ability.Taunt:
                    time = Mathf.Max(time, 0.6f);
                    card.ActivateTaunt();
                    break;

                case Ability.HealthUp1:
                    // Only the played card's allies gain max HP; the predicate leaves the card
                    // itself out.
                    card.Army.Party.ApplyToAllUnits((c) => c.SetMaxHP(c.MaxHP + 1), (f) => f != card);
                    break;

                case Ability.HitAll1:
                    time = Mathf.Max(time, 1.3f);
                    // Each enemy unit is shot for 1. The enemy army is what Destroy receives if
                    // the shot kills.
                    enemy.Party.ApplyToAllUnits(c => { AbilityShot(card, c, 1, enemy); });
                    break;

                case Ability.Haste:
                    // Clearing these flags and setting AbleToAttack lets the card attack on the
                    // turn it is played.
                    card.PostSummoninSickness = false;
                    card.AttackedThisTurn = false;
                    card.UsedSecondTurn = false;
                    card.AbleToAttack = true;
                    break;
                #endregion

                case Ability.HealthUp2:
                    card.Army.Party.ApplyToAllUnits((c) => c.SetMaxHP(c.MaxHP + 2), (f) => f != card);
                    break;

                case Ability.HealthUpR5:
                    // A random ally other than the card gains 5 max HP. The slot is recorded only
                    // when it is non-negative, so nothing is stored when there was no valid
                    // target.
                    slot = card.Army.Party.ApplyToRandomUnit((c) => c.SetMaxHP(c.MaxHP + 5), (f) => f != card,
                                                              abilityData != null ? (int)abilityData : -1);
                    if (slot >= 0)
                        data.Add(Ability.HealthUpR5, slot);
                    break;

                case Ability.HealHero5:
                    // Heals the own hero directly, without a shot. The effect and sound play only
                    // when the hero has a view.
                    card.Army.Hero.HP += 5;
                    if (card.Army.HeroView != null)
                        card.Army.HeroView.transform.HealEffect();
                    break;

                case Ability.HitAll2:
                    time = Mathf.Max(time, 1.3f);
                    enemy.Party.ApplyToAllUnits(c => { AbilityShot(card, c, 2, enemy); });
                    break;

                case Ability.HitAllH2:
                    time = Mathf.Max(time, 1.3f);
                    enemy.Party.ApplyToAllUnits(c => { AbilityShot(card, c, 2, enemy); });
                    // The hero is shot after all enemy units, for the same 2 damage.
                    AbilityShot(card, enemy.Hero, 2, enemy);
                    break;

                case Ability.DoubleShot3:
                    time = Mathf.Max(time, 1.3f);
                    // Collects the occupied enemy slots, shoots one at random, then removes it so
                    // the second shot hits a different unit. With three enemies both shots land on
                    // distinct units; with one enemy only a single shot fires; with none, nothing
                    // happens.
                    List<Card> pair1 = new List<Card>(4);
                    for (int k = 0; k < 4; k++)
                    {
                        if (enemy.Party.Cards[k] != null)
                            pair1.Add(enemy.Party.Cards[k]);
                    }
                    if (pair1.Count > 0)
                    {
                        Card turn = pair1[Help.Random.Next(pair1.Count)];
                        AbilityShot(card, turn, 3, enemy);
                        pair1.Remove(turn);
                        if (pair1.Count > 0)
                            AbilityShot(card, pair1[Help.Random.Next(pair1.Count)], 3, enemy);
                    }
                    break;

                case Ability.HitHero5:
                    time = Mathf.Max(time, 1.3f);
                    enemy.Hero.HP -= 5;
                    if (enemy.HeroView != null)
                        enemy.HeroView.transform.BlazeEffect();
                    break;

                case Ability.HitHero10:
                    time = Mathf.Max(time, 1.3f);
                    enemy.Hero.HP -= 10;
                    if (enemy.HeroView != null)
                        enemy.HeroView.transform.BlazeEffect();
                    break;

                case Ability.HitR8:
                    // Target indices are the party cards in GetCards order followed by the hero as
                    // the last entry. Recorded indices refer to this layout, so a replay must see
                    // the same set of units.
                    List<IUnit> targets = enemy.Party.GetCards();
                    targets.Add(enemy.Hero);
                    int shots = 0;
                    // Fresh roll: up to 8 single-damage shots spread randomly across live targets.
                    if (abilityData == null)
                    {
                        // The shots land later, during animation, so picks are made against a
                        // simulated HP copy. This keeps each shot from targeting a unit that
                        // earlier shots will already have killed.
                        int[] hps = new int[targets.Count];
                        for (int l = 0; l < hps.Length; l++)
                        {
                            hps[l] = targets[l].HP;
                        }
                        List<int> toAttack = new List<int>(8);
                        for (; shots < 8; shots++)
                        {
                            // After this scan, first still true means no live target is left;
                            // least true means exactly one target is alive and it has exactly 1
                            // HP, so this shot is the last that can land.
                            bool first = true;
                            bool least = true;
                            for (int l = 0; l < hps.Length; l++)
                            {
                                if (hps[l] > 0)
                                {
                                    if (!first)
                                    {
                                        least = false;
                                        break;
                                    }
                                    first = false;
                                    if (hps[l] > 1)
                                    {
                                        least = false;
                                        break;
                                    }
                                }
                            }
                            // Everything in the simulation is at 0 HP, so the remaining shots are
                            // skipped and shots holds the number actually fired.
                            if (first)
                                break;

                            int target = 0;
                            // The scan above found at least one live target, so this rejection
                            // loop always ends.
                            do
                            {
                                target = Help.Random.Next(hps.Length);
                            } while (hps[target] <= 0);

                            hps[target]--;
                            toAttack.Add(target);

                            // Shots are spaced 0.4 s apart. Only the final shot gets the full
                            // target list, and its impact destroys everything at 0 HP, so units
                            // die together at the end. Example: simulated HPs {1, 2} might go
                            // {1,1}, {0,1}, then {0,0}; that third shot has least true, carries
                            // the list, and the loop then stops with shots = 3.
                            DelayedDeathShoot(card, targets[target], 0.4f * shots, 
                                              shots == 7 || least ? targets : null);
                        }
                        // Records the chosen indices, in firing order, for replay.
                        data.Add(Ability.HitR8, toAttack);
                    }
                    else
                    {
                        // Replay fires the recorded indices in order and hands the death list to
                        // the last one.
                        List<int> toAttack = (List<int>)abilityData;
                        for (; shots < toAttack.Count; shots++)
                        {
                            DelayedDeathShoot(card, targets[toAttack[shots]], 0.4f * shots, 
                                              shots == toAttack.Count - 1 ? targets : null);
                        }
                    }
                    // Waits until the last shot has landed: with 3 shots, 0.4 × 2 + 1.3 + 0.5 =
                    // 2.6 s.
                    time = Mathf.Max(time, 0.4f * (shots - 1) + 1.3f + 0.5f);
                    break;

                case Ability.Deshielding:
                    time = Mathf.Max(time, 0.6f);
                    // Strips shields from both armies, including the played card's own side.
                    card.Army.Party.ApplyToAllUnits(c => { c.DeactivateShield(); });
                    enemy.Party.ApplyToAllUnits(c => { c.DeactivateShield(); });
                    break;

                case Ability.Destealthing:
                    time = Mathf.Max(time, 0.6f);
                    card.Army.Party.ApplyToAllUnits(c => { c.DeactivateStealth(true); });
                    enemy.Party.ApplyToAllUnits(c => { c.DeactivateStealth(true); });
                    break;

                case Ability.RandomKill:
                    time = Mathf.Max(time, 1.3f);

                    // Picks a random enemy unit, removes its shield so the hit lands, and shoots
                    // it for exactly its current HP. The slot is recorded for replay.
                    slot = enemy.Party.ApplyToRandomUnit(
                        c =>
                        {
                            c.DeactivateShield();
                            // This shot passes the played card's army to Destroy, where HitAll
                            // shots pass the enemy.
                            AbilityShot(card, c, c.HP, card.Army);
                        },
                        null,
                        abilityData != null ? (int)abilityData : -1
                        );
                    if (slot >= 0)
                        data.Add(Ability.RandomKill, slot);
                    break;

                case Ability.DestroyAll:
                    time = Mathf.Max(time, 1.3f);

                    // Every other own unit and every enemy unit is unshielded and shot for its
                    // full HP; the played card survives because of the predicate.
                    card.Army.Party.ApplyToAllUnits(
                        c =>
                        {
                            c.DeactivateShield();
                            AbilityShot(card, c, c.HP, enemy);
                        },
                        (f) => f != card
                        );
                    enemy.Party.ApplyToAllUnits(
                        c =>
                        {
                            c.DeactivateShield();
                            AbilityShot(card, c, c.HP, card.Army);
                        }
                        );
                    break;

                case Ability.AllEqualHealth1:
                    // Sets every unit on both sides to a maximum and current HP of 1.
                    card.Army.Party.ApplyToAllUnits(c =>
                    {
                        c.SetMaxHP(1);
                        c.SetHP(1, true);
                    });
                    enemy.Party.ApplyToAllUnits(c =>
                    {
                        c.SetMaxHP(1);
                        c.SetHP(1, true);
                    });
                    break;

                case Ability.AllEqualAttack1:
                    // Sets base attack to 1 everywhere, then reapplies only the attack-up auras
                    // (atkOnly). The played card is passed as ex, so it receives no aura bonus.
                    // The reset has to come first, or the aura bonus would be overwritten.
                    card.Army.Party.ApplyToAllUnits(c => { c.ATK = 1; });
                    enemy.Party.ApplyToAllUnits(c => { c.ATK = 1; });

                    card.Army.Party.ApplyToAllUnits(c => ActivateAuras(c, enemy, true, card));
                    enemy.Party.ApplyToAllUnits(c => ActivateAuras(c, card.Army, true, card));
                    break;

                case Ability.SwapParameters:
                    card.Army.Party.ApplyToAllUnits(c =>
                    {
                        // The aura attack modifier is taken off before HP and attack swap and put
                        // back afterwards, so the bonus stays on attack instead of moving into HP.
                        // statsOnly leaves granted abilities alone.
                        ManageAuras(c, enemy, false, true);
                        int temp = c.HP;
                        c.SetHP(c.ATK, true);
                        c.ATK = temp;
                        ManageAuras(c, enemy, true, true);
                    });
                    enemy.Party.ApplyToAllUnits(c =>
                    {
                        ManageAuras(c, card.Army, false, true);
                        int temp = c.HP;
                        c.SetHP(c.ATK, true);
                        c.ATK = temp;
                        ManageAuras(c, card.Army, true, true);
                    });
                    break;

                case Ability.Freeze:
                    time = Mathf.Max(time, 0.6f);
                    // Freezes every enemy unit. The sound plays only when the played card has a
                    // view.
                    enemy.Party.ApplyToAllUnits(c => { c.Freezed = true; });
                    if (card.View != null)
                        SoundManager.Instance.PlaySfx("Audio/Cards/Abilities/blizzard");
                    break;

                case Ability.GiveTauntR:
                    // A random ally other than the card, and without Taunt already, gains Taunt.
                    // It goes into the ability list as well as being activated, and the slot is
                    // recorded for replay.
                    slot = card.Army.Party.ApplyToRandomUnit(
                        c =>
                        {
                            c.Abilities.Add(Ability.Taunt);
                            c.ActivateTaunt();
                        },
                        (f) => f != card && !f.Have(Ability.Taunt),
                        abilityData != null ? (int)abilityData : -1);
                    if (slot >= 0)
                    {
                        time = Mathf.Max(time, 0.6f);
                        data.Add(Ability.GiveTauntR, slot);
                    }
                    break;

                case Ability.AttackUpBuff:
                    // Unlike HealthUp, this includes the played card itself.
                    card.Army.Party.ApplyToAllUnits((c) => ++c.ATK);
                    break;

                case Ability.WildWind:
                    time = Mathf.Max(time, 0.6f);
                    bool changed = false;
                    // Returns every enemy unit to its owner's hand.
                    for (int l = 0; l < 4; l++)
                    {
                        if (enemy.Party.Cards[l] == null)
                            continue;
                        changed = true;
                        Card wc = enemy.Party.Cards[l];
                        // OnDeath runs before Remove, so death handlers still see the unit in its
                        // old party; aura handlers rely on d.Army to undo their bonuses.
                        if (wc.OnDeath != null)
                            wc.OnDeath(wc, enemy);
                        enemy.Party.Remove(wc);
                        enemy.Hand.Add(wc);
                        // Reset runs after the move into the hand.
                        wc.Reset();
                        if (wc.View != null)
                        {
                            (wc.View as CardView).FixZoneView(enemy.IsPlayer);
                            Events.Instance.Raise(
                                new CardZoneChangedEvent(wc, CardZoneChangedEvent.Zone.Hand, enemy.IsPlayer));
                        }
                    }
                    // The hand is re-sorted once, and only if at least one card moved.
                    if (changed && enemy.HandView != null)
                        enemy.HandView.Sort();
                    break;

                case Ability.ControlPP1:
                    pair = null;
                    enemy.Party.ApplyToRandomUnit(
                        c =>
                        {
                            // The pair is created before the slot check, so a steal that finds no
                            // free slot is still recorded, with a negative destination.
                            pair = new int[2];
                            pair[0] = enemy.Party.GetCardIndex(c);
                            // pair[0] is the enemy slot taken from, pair[1] the own slot filled.
                            // On replay the recorded destination is reused and the recorded source
                            // is passed to ApplyToRandomUnit.
                            pair[1] = abilityData != null ? ((int[])abilityData)[1] : card.Army.Party.GetRandomEmptySlot();
                            if (pair[1] < 0)
                                return;
                            // Takes away the effects the unit got from its old side's auras while
                            // it is still in the old party. The other army is passed as its enemy
                            // here.
                            ManageAuras(c, card.Army, false);
                            if (c.OnDeath != null)
                            {
                                c.OnDeath(c, enemy);
                                // Death handlers run so the unit's own auras are undone on the old
                                // side, then are cleared. The handlers captured the old enemy
                                // army, and ActivateTriggers re-registers fresh ones for the new
                                // side.
                                c.OnDeath = null;
                            }
                            enemy.Party.Remove(c);
                            // Once moved, the unit takes the new side's auras, spreads its own
                            // auras to its new allies, and gets new triggers, in that order.
                            card.Army.Party.Insert(pair[1], c);
                            ManageAuras(c, enemy, true, false);
                            ActivateAuras(c, enemy);
                            ActivateTriggers(c, enemy);
                            // Slides the card's view to the new slot, nudged 0.1 forward on z.
                            if (c.View != null && card.Army.PartyView != null)
                                c.View.RunAction(new ActionEaseExponentialOut(
                                                    new ActionPositionTo((card.Army.PartyView.Slots[pair[1]].transform.position
                                                                            + new Vector3(0, 0, -0.1f)), 0.3f)));
                            if (c.View != null)
                            {
                                Events.Instance.Raise(
                                    new CardZoneChangedEvent(c, CardZoneChangedEvent.Zone.Party, c.Army.IsPlayer));
                            }
                        },
                        null, abilityData != null ? ((int[])abilityData)[0] : -1);

                    if (pair != null)
                    {
                        time = Mathf.Max(time, 0.6f);
                        data.Add(Ability.ControlPP1, pair);
                    }
                    break;

                case Ability.ControlHH2:
                    // Moves up to two random cards from the enemy hand into the own hand. The pair
                    // is always created, so it is always recorded; if the hand runs out early, the
                    // unused index stays 0.
                    pair = new int[2];
                    for (int l = 0; l < 2; l++)
                    {
                        if (enemy.Hand.Cards.Count == 0)
                            break;
                        // The second index is drawn from the hand after the first card has already
                        // left, and replay reproduces that order.
                        pair[l] = abilityData != null ? ((int[])abilityData)[l] : Help.Random.Next(enemy.Hand.Cards.Count);
                        Card rc = enemy.Hand.Cards[pair[l]];
                        enemy.Hand.Remove(rc);
                        card.Army.Hand.Add(rc);
                        if (card.View != null)
                        {
                            (rc.View as CardView).FixZoneView(card.Army.IsPlayer);
                        }
                        if (rc.View != null)
                        {
                            Events.Instance.Raise(
                                new CardZoneChangedEvent(rc, CardZoneChangedEvent.Zone.Hand, card.Army.IsPlayer));
                        }
                    }
                    // Both hands are re-sorted after the moves.
                    if (enemy.HandView != null)
                        enemy.HandView.Sort();
                    if (card.Army.HandView != null)
                        card.Army.HandView.Sort();
                    if (pair != null)
                    {
                        time = Mathf.Max(time, 0.6f);
                        data.Add(Ability.ControlHH2, pair);
                    }
                    break;

                case Ability.ControlPH1:
                    // Moves a random enemy unit into the own hand. OnDeath fires first, and the
                    // card is Reset after the move. The slot is recorded for replay when it is
                    // non-negative.
                    slot = enemy.Party.ApplyToRandomUnit(
                        c =>
                        {
                            slot = enemy.Party.GetCardIndex(c);
                            if (c.OnDeath != null)
                                c.OnDeath(c, enemy);
                            enemy.Party.Remove(c);
                            card.Army.Hand.Add(c);
                            if (card.Army.HandView != null)
                                card.Army.HandView.Sort();
                            c.Reset();
                            if (c.View != null)
                            {
                                (c.View as CardView).FixZoneView(card.Army.IsPlayer);
                                Events.Instance.Raise(
                                    new CardZoneChangedEvent(c, CardZoneChangedEvent.Zone.Hand, card.Army.IsPlayer));
                            }
                        },
                        null, abilityData != null ? (int)abilityData : -1);

                    if (slot >= 0)
                    {
                        time = Mathf.Max(time, 0.6f);
                        data.Add(Ability.ControlPH1, slot);
                    }
                    break;

                #region set2
                case Ability.BombSummon:
                    // A fresh roll records the slot even when it is negative (no empty slot), so a
                    // replay also skips the summon.
                    if (abilityData == null)
                    {
                        slot = card.Army.Party.GetRandomEmptySlot();
                        data.Add(Ability.BombSummon, slot);
                    }
                    else slot = (int)abilityData;

                    if (slot < 0)
                        break;
                    // The token is summoned at the played card's level.
                    Card.SummonToken(Card.Type.BombToken, card.Level, card.Army, slot);
                    break;

                case Ability.SoldierSummon:
                    if (abilityData == null)
                    {
                        slot = card.Army.Party.GetRandomEmptySlot();
                        data.Add(Ability.SoldierSummon, slot);
                    }
                    else slot = (int)abilityData;

                    if (slot < 0)
                        break;
                    Card.SummonToken(Card.Type.SoldierToken, card.Level, card.Army, slot);
                    break;

                case Ability.ReleaseBikers:
                    // Fills every empty own slot with a token at the card's level; no randomness,
                    // so nothing is recorded.
                    for (int l = 0; l < 4; l++)
                    {
                        if (card.Army.Party.Cards[l] != null)
                            continue;
                        Card.SummonToken(Card.Type.BikerToken, card.Level, card.Army, l);
                    }
                    break;

                case Ability.ReleaseLikes:
                    for (int l = 0; l < 4; l++)
                    {
                        if (card.Army.Party.Cards[l] != null)
                            continue;
                        Card.SummonToken(Card.Type.LikeToken, card.Level, card.Army, l);
                    }
                    break;
                    #endregion
            }
        }
        // A null result, rather than an empty dictionary, signals that there is nothing to replay.
        if (data.Count == 0)
            data = null;
        return data;
    }

    /// <summary>
    /// Subscribes end-of-turn and death handlers for the card's abilities. Handlers are added with
    /// +=, so a second call registers them again. Each handler captures card and enemy as they are
    /// at this call.
    /// </summary>
    public static void ActivateTriggers(this Card card, Army enemy)
    {
        for (int j = 0; j < card.Abilities.Count; j++)
        {
            switch (card.Abilities[j])
            {
                case Ability.Heal:
                    // At end of turn, heals one random damaged ally, possibly the card itself, by
                    // 1, plays a reflection effect if anyone was healed, then invokes the
                    // callback.
                    card.OnEndOfTurn += (c, e, data, callback) =>
                    {
                        int slot = card.Army.Party.ApplyToRandomUnit(t =>
                        {
                            t.HP++;
                            if (t.View != null)
                                t.View.transform.HealEffect();
                        }, f => f.HP < f.MaxHP);
                        if (slot >= 0 && card.View != null)
                            (card.View as CardView).ReflectionEffect();
                        if (callback != null)
                            callback();
                        return null;
                    };
                    break;

                case Ability.Boom:
                    card.OnDeath += (d, e, data, callback) =>
                    {
                        // Boom does nothing when no army is passed to the death handler.
                        if (e == null)
                            return null;
                        // Deals random damage to a random living target of the enemy army captured
                        // at registration, and destroys the target if its HP drops to 0 or below.
                        enemy.ApplyToRandomTarget(c =>
                        {
                            c.HP -= Help.Random.Next(2, 5);
                            if (c.View != null)
                                c.View.transform.BlazeEffect();
                            if (c.HP <= 0)
                                c.Destroy(card.Army);
                        }, f => f.HP > 0);
                        return null;
                    };
                    break;

                case Ability.ShieldsUpAura:
                    card.OnDeath += (d, e, data, callback) =>
                    {
                        // On death, the shield granted by this aura is withdrawn unless another
                        // aura holder still covers the unit.
                        DispellAura(d, Ability.ShieldsUpAura, Ability.Shield, (c) => c.DeactivateShield());
                        return null;
                    };
                    break;

                case Ability.HasteAura:
                    card.OnDeath += (d, e, data, callback) =>
                    {
                        DispellAura(d, Ability.HasteAura, Ability.Haste, (c) => c.DeactivateHaste());
                        return null;
                    };
                    break;

                case Ability.DoubleTurnAura:
                    card.OnDeath += (d, e, data, callback) =>
                    {
                        DispellAura(d, Ability.DoubleTurnAura, Ability.DoubleTurn, (c) => c.DeactivateDoubleTurn());
                        return null;
                    };
                    break;

                case Ability.AttackUpAura:
                    card.OnDeath += (d, e, data, callback) =>
                    {
                        // Undoes AttackUpAura: every other unit in the dying card's party loses 1
                        // RealATK.
                        d.Army.Party.ApplyToAllUnits(c => c.RealATK--, f => f != d);
                        return null;
                    };
                    break;

                case Ability.AttackUpAuraN2:
                    card.OnDeath += (d, e, data, callback) =>
                    {
                        d.Army.Party.ApplyToAllUnits(c => c.RealATK -= 2, f => f != d);
                        return null;
                    };
                    break;

                case Ability.AttackDebuffAura1:
                    card.OnDeath += (d, e, data, callback) =>
                    {
                        // Undoes the debuff: every enemy unit gets back 1 RealATK.
                        enemy.Party.ApplyToAllUnits(c => c.RealATK++);
                        return null;
                    };
                    break;
            }
        }
    }

    /// <summary>
    /// Withdraws an aura's effect when the source holding it dies. Holders never buff themselves,
    /// so if exactly one other holder remains, only that holder loses the effect. If two or more
    /// remain, they cover each other and everyone else, so nothing changes. If none remain, every
    /// other unit that has the effect loses it unless the effect is inborn. Example: holders A
    /// (dying), B and C means an early return.
    /// </summary>
    static void DispellAura(Card source, Ability aura, Ability auraEffect, Action<Card> dispell)
    {
        Card second = null;
        for (int i = 0; i < 4; i++)
        {
            if (source.Army.Party.Cards[i] == source)
                continue;
            if (source.Army.Party.Cards[i] == null)
                continue;
            if (source.Army.Party.Cards[i].Abilities == null)
                continue;
            for (int j = 0; j < source.Army.Party.Cards[i].Abilities.Count; j++)
            {
                if (source.Army.Party.Cards[i].Abilities[j] != aura)
                    continue;

                // A second holder found, even the same card listed twice, ends the method.
                if (second == null)
                    second = source.Army.Party.Cards[i];
                else
                    return;
            }
        }
        if (second != null)
            dispell(second);
        else
            source.Army.Party.ApplyToAllUnits((c) => dispell(c),
                f => f != source && f.Have(auraEffect) && !f.HaveInborn(auraEffect));
    }

    /// <summary>
    /// Deals damage and destroys the target at 0 HP or below, with the given army passed to
    /// Destroy. With a source view, both happen inside the shot callback at impact, after delay;
    /// without one, they happen immediately.
    /// </summary>
    static void AbilityShot(Card source, IUnit target, int damage, Army enemy, float delay = 0)
    {
        if (source.View != null)
        {
            (source.View as CardView).Shot(target.View, damage, () =>
            {
                target.HP -= damage;
                if (target.HP <= 0)
                    target.Destroy(enemy);
                // Tells the shot animation whether the hit killed its target.
                return target.HP <= 0 ? Card.HitResult.EnemyDead : Card.HitResult.AllAlive;
            }, delay);
        }
        else
        {
            target.HP -= damage;
            if (target.HP <= 0)
                target.Destroy(enemy);
        }
    }

    /// <summary>
    /// Deals a single point of damage but destroys nothing unless a death list is given. When one
    /// is, every unit in it at 0 HP or below is destroyed, with the source's army passed to
    /// Destroy. This is how HitR8 delays all deaths to its final shot.
    /// </summary>
    static void DelayedDeathShoot(Card source, IUnit target, float delay, List<IUnit> death)
    {
        if (source.View != null)
        {
            (source.View as CardView).Shot(target.View, 1, () =>
            {
                target.HP--;
                if (death != null)
                {
                    for (int i = 0; i < death.Count; i++)
                    {
                        if (death[i].HP <= 0)
                            death[i].Destroy(source.Army);
                    }
                }
                // Always reports AllAlive, since deaths are handled through the list rather than
                // by the animation.
                return Card.HitResult.AllAlive;
            }, delay);
        }
        else
        {
            target.HP--;
            if (death == null)
                return;
            for (int i = 0; i < death.Count; i++)
            {
                if (death[i].HP <= 0)
                    death[i].Destroy(source.Army);
            }
        }
    }

    /// <summary>
    /// Plays the heal sound and spawns the heal particle prefab just below and in front of the
    /// target.
    /// </summary>
    static void HealEffect(this Transform target)
    {
        SoundManager.Instance.PlaySfx("Audio/Cards/Abilities/heal");
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Particles/Heal")).transform.position = target.position + new Vector3(0, -10f, -2);
    }

    static void BlazeEffect(this Transform target)
    {
        SoundManager.Instance.PlaySfx("Audio/Cards/Rad_attack");
        // Builds a temporary tk2d animated sprite for the blaze, places it offset from the target,
        // plays it, and destroys it after 0.6 seconds.
        tk2dSpriteAnimator blaze = new GameObject("Blaze").AddComponent<tk2dSprite>().gameObject.AddComponent<tk2dSpriteAnimator>();
        blaze.Library = AnimLib.CardEffects;
        blaze.transform.position = target.position + new Vector3(-10, -70f, -3);
        blaze.Play("Blaze");
        UnityEngine.Object.Destroy(blaze.gameObject, 0.6f);
    }

    /// <summary>
    /// Pushes the card's auras onto other units. atkOnly limits this to the two attack-up auras. ex
    /// is a unit excluded from shields, attack buffs and the attack debuff, but not from haste or
    /// double turn.
    /// </summary>
    public static void ActivateAuras(this Card card, Army enemy, bool atkOnly = false, Card ex = null)
    {
        for (int i = 0; i < card.Abilities.Count; i++)
        {
            switch (card.Abilities[i])
            {
                case Ability.HasteAura:
                    // Haste and double turn are granted only to units that lack them, so an
                    // existing copy is not doubled.
                    if (!atkOnly)
                        card.Army.Party.ApplyToAllUnits(c => { c.Abilities.Add(Ability.Haste); c.ActivateHaste(); },
                            f => f != card && !f.Have(Ability.Haste));
                    break;

                case Ability.DoubleTurnAura:
                    if (!atkOnly)
                        card.Army.Party.ApplyToAllUnits(c => { c.Abilities.Add(Ability.DoubleTurn); c.ActivateDoubleTurn(); },
                            f => f != card && !f.Have(Ability.DoubleTurn));
                    break;
                    
                case Ability.ShieldsUpAura:
                    if (!atkOnly)
                        card.Army.Party.ApplyToAllUnits(c =>
                        {
                            // Adds Shield only if the unit has none yet, to avoid a second copy in
                            // its list.
                            bool already = false;
                            for (int j = 0; j < c.Abilities.Count; j++)
                            {
                                if (c.Abilities[j] == Ability.Shield)
                                {
                                    already = true;
                                    break;
                                }
                            }
                            if (!already)
                            {
                                c.Abilities.Add(Ability.Shield);
                                c.ActivateShield();
                            }
                        }, f => f != card && f != ex);
                    break;
                case Ability.AttackUpAura:
                    // Attack-up auras stack: each holder adds its bonus separately.
                    card.Army.Party.ApplyToAllUnits(c => { c.RealATK++; },
                        f => f != card && f != ex);
                    break;

                case Ability.AttackUpAuraN2:
                    card.Army.Party.ApplyToAllUnits(c => { c.RealATK += 2; },
                        f => f != card && f != ex);
                    break;

                case Ability.AttackDebuffAura1:
                    // The debuff hits every enemy unit except ex.
                    if (!atkOnly)
                        enemy.Party.ApplyToAllUnits(c => { c.RealATK--; },
                            f => f != ex);
                    break;
            }
        }
    }

    /// <summary>
    /// Applies (activate true) or removes every aura effect that the card's allies and enemies
    /// currently exert on this one card. Removal subtracts the attack modifier computed from the
    /// board at that moment, so add and remove cancel only if the auras present are unchanged
    /// between the two calls. statsOnly touches attack alone.
    /// </summary>
    public static void ManageAuras(this Card card, Army enemy, bool activate, bool statsOnly = false)
    {
        bool shields = false;
        bool haste = false;
        bool doubleTurn = false;
        int atkMod = 0;

        // Example: two allied AttackUpAura holders, one AttackUpAuraN2 holder and one enemy
        // AttackDebuffAura1 give atkMod = 1 + 1 + 2 − 1 = 3.
        for (int i = 0; i < 4; i++)
        {
            if (card.Army.Party.Cards[i] != null && card.Army.Party.Cards[i] != card)
            {
                for (int j = 0; j < card.Army.Party.Cards[i].Abilities.Count; j++)
                {
                    switch (card.Army.Party.Cards[i].Abilities[j])
                    {

                        case Ability.AttackUpAura:
                            atkMod++;
                            break;

                        case Ability.AttackUpAuraN2:
                            atkMod += 2;
                            break;

                        case Ability.DoubleTurnAura:
                            doubleTurn = true;
                            break;

                        case Ability.HasteAura:
                            haste = true;
                            break;

                        case Ability.ShieldsUpAura:
                            shields = true;
                            break;

                    }
                }
            }
            // Each debuff aura on an enemy unit lowers the modifier by 1.
            if (enemy.Party.Cards[i] != null)
            {
                for (int j = 0; j < enemy.Party.Cards[i].Abilities.Count; j++)
                {
                    Ability eff = enemy.Party.Cards[i].Abilities[j];
                    if (eff != Ability.AttackDebuffAura1)
                        continue;
                    atkMod--;
                }
            }
        }

        if (activate)
        {
            if (!statsOnly)
            {
                // Granted abilities are added only when missing, so an inborn copy is not
                // duplicated.
                if (shields && !card.Have(Ability.Shield))
                {
                    card.Abilities.Add(Ability.Shield);
                    card.ActivateShield();
                }
                if (haste && !card.Have(Ability.Haste))
                {
                    card.Abilities.Add(Ability.Haste);
                    card.ActivateHaste();
                }
                if (doubleTurn && !card.Have(Ability.DoubleTurn))
                {
                    card.Abilities.Add(Ability.DoubleTurn);
                    card.ActivateDoubleTurn();
                }
            }
            card.RealATK += atkMod;
        }
        else
        {
            if (!statsOnly)
            {
                // Only effects that are not inborn are removed, so a unit born with Shield keeps
                // it after its aura source leaves.
                if (shields && card.Have(Ability.Shield) && !card.HaveInborn(Ability.Shield))
                    card.DeactivateShield();
                if (haste && card.Have(Ability.Haste) && !card.HaveInborn(Ability.Haste))
                    card.DeactivateHaste();
                if (doubleTurn && card.Have(Ability.DoubleTurn) && !card.HaveInborn(Ability.DoubleTurn))
                    card.DeactivateDoubleTurn();
            }
            card.RealATK -= atkMod;
        }
    }
}
