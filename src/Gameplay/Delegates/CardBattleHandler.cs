/*
 * Signature for battle handlers: a card and an enemy army in, ability-keyed data out, with
 * optional input data and callback.
 */
using System.Collections.Generic;

public delegate Dictionary<Ability, object> CardBattleHandler(Card card, Army enemy,
    Dictionary<Ability, object> data = null, System.Action callback = null);
