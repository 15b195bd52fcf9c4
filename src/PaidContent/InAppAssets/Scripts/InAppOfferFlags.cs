using System;

/// <summary>
/// Options of an in-app offer.
/// </summary>
[Flags]
public enum InAppOfferFlags
{
    None = 0,
    /// <summary>Requests the product's price as soon as the offer is loaded.</summary>
    Autoload = 1,
    /// <summary>Marks the offer as popular.</summary>
    Popular = 2,
    /// <summary>A sale: shows the regular price crossed out and the "save 50%" mark.</summary>
    Save50 = 4
}
