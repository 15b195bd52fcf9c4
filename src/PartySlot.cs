/*
 * Draws a half-transparent card slot and, while its player-owned card can attack, repeats a green
 * "able to hit" pulse above it. Update drives the pulse from a one-second countdown and alternates
 * between two pooled sprites, and it clears them once when attacking stops.
 */
using UnityEngine;
using Alpha;

public class PartySlot : KGUI
{
    public CardView CardView;
    private KSprite _slot;
    
    public override void Load()
    {
        _slot = gameObject.AddComponent<KSprite>();
        _slot.Color = new Color(1, 1, 1, 0.5f);
        _slot.Load("Atlases/Cards/Cards", "Slot");
        // Two sprites are enough because each pulse lasts 1.5 seconds and a new one starts every
        // second, so at most two overlap.
        _attackAnimCache = new KSprite[2];
        for (int i = 0; i < _attackAnimCache.Length; i++)
        {
            _attackAnimCache[i] = new GameObject("AttackAnim").AddComponent<KSprite>();
            _attackAnimCache[i].transform.parent = transform;
            _attackAnimCache[i].ActionsLocalMode = true;
            _attackAnimCache[i].Color = _attackAnimInactiveColor;
            _attackAnimCache[i].Load("Atlases/Cards/Cards", "AbleToHit");
        }
        base.Load();
    }

    public bool HideAbleToAttackAnimation
    {
        // True when the card has no army or its army is not the player's. Update checks CardView
        // for null first because this getter dereferences it.
        get { return CardView.Card.Army == null || !CardView.Card.Army.IsPlayer; }
    }

    #region Visual Effects
    private static readonly Color _attackAnimInactiveColor = new Color(1, 1, 1, 0f);
    private KSprite[] _attackAnimCache;
    private float _attackAnimDelay;
    private int _attackAnimNext;
    private bool _attackAnimStopped = true;
    private void Update()
    {
        if (CardView == null || HideAbleToAttackAnimation) return;
        if (!CardView.Card.AbleToAttack)
        {
            if (!_attackAnimStopped)
            {
                // The flag makes this reset run once per stop, and setting the delay to 1 makes
                // the first pulse after attacking resumes wait a second.
                _attackAnimStopped = true;
                _attackAnimDelay = 1;
                for (int i = 0; i < _attackAnimCache.Length; i++)
                {
                    _attackAnimCache[i].StopAllActions();
                    _attackAnimCache[i].Color = _attackAnimInactiveColor;
                }
            }
            return;
        }
        _attackAnimStopped = false;
        // The delay starts at 0, so the very first pulse fires on the first frame the card can
        // attack.
        if (_attackAnimDelay <= 0)
        {
            _attackAnimDelay = 1f;
            int idx = _attackAnimNext;
            _attackAnimCache[idx].transform.localScale = new Vector3(1, 1, 1);
            _attackAnimCache[idx].Color = Palette.MoneyGreen;
            _attackAnimCache[idx].transform.localPosition = new Vector3(0, 105, 0);
            _attackAnimCache[idx].RunAction(new ActionEaseSinIn(new ActionUnion(
                new ActionPositionBy(0, 20, 0, 1.5f),
                new ActionOpacityTo(0, 1.5f),
                new ActionScaleTo(1.6f, 1.5f))));
            _attackAnimNext++;
            if (_attackAnimNext == _attackAnimCache.Length)
                _attackAnimNext = 0;
        }
        _attackAnimDelay -= Time.deltaTime;
    }
    #endregion
}
