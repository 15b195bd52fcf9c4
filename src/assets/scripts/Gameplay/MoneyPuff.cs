using System;
using Alpha;
using UnityEngine;

/// <summary>
/// Banknotes or coins flying from a place on the screen to their counter on the top panel
/// </summary>
public class MoneyPuff : KSprite
{
    public enum Types
    {
        Money,
        Coins
    }

    private const float FLIGHT_TIME = 0.6f;
    private const float STEP = 0.08f;

    /// <summary>
    /// Throws count puffs from 'from' to 'to', one after another after the delay; the callback runs when the last one arrives
    /// </summary>
    public static void Show(Types type, int count, Vector3 from, Vector3 to, float delay = 0f, Action callback = null, int layer = 0)
    {
        if (count < 1)
            count = 1;

        for (int i = 0; i < count; i++)
        {
            bool last = i == count - 1;
            MoneyPuff puff = new GameObject("MoneyPuff").AddComponent<MoneyPuff>();
            puff.Load(type, layer);
            puff.Fly(from, to, delay + i * STEP, last ? callback : null);
        }
    }

    private void Load(Types type, int layer)
    {
        Load("Atlases/Gameplay/Gameplay", type == Types.Money ? "Money" : "Coin");
        gameObject.layer = layer;
        Layer = layer;
        SortingOrder = 10;
        Color = new Color(1f, 1f, 1f, 0f);
    }

    private void Fly(Vector3 from, Vector3 to, float delay, Action callback)
    {
        // A little scatter around the start, then straight to the counter
        Vector3 start = from + new Vector3(UnityEngine.Random.Range(-20f, 20f), UnityEngine.Random.Range(-20f, 20f), 0f);
        transform.position = start;

        RunAction(new ActionSequence(
            new ActionDelay(delay),
            new ActionCallFunc(target => { Color = Color.white; }),
            new ActionEaseSinIn(new ActionPositionTo(to, FLIGHT_TIME)),
            new ActionCallFunc(target =>
            {
                if (callback != null)
                    callback();
                Destroy(gameObject);
            })));
    }
}
