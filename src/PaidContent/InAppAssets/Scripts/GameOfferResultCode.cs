/// <summary>
/// How an offer ended.
/// </summary>
public enum GameOfferResultCode
{
    /// <summary>The player took the offer (paid, watched the video...).</summary>
    Accepted,
    /// <summary>The player gave up (the video was not watched to the end).</summary>
    Declined,
    /// <summary>The purchase did not go through.</summary>
    Rejected,
    /// <summary>The offer's time ran out.</summary>
    Timeout
}

public delegate void GameOfferResultDelegate(GameOffer offer, GameOfferResultCode result);

public delegate void GameOfferTimerDelegate(GameOffer offer, float seconds);
