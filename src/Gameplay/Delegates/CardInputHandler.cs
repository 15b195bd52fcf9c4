using UnityEngine;

/// <summary>
/// Describes signature of the method
/// which is used to handle card's input
/// </summary>
/// <param name="card">Card view sending event</param>
/// <param name="dragDelta">View drag delta, passed only for cards player try to casts to battle</param>
/// <param name="screenPosition">Screen position of input event</param>
public delegate void CardInputHandler(CardView card, Vector3 dragDelta, Vector2 screenPosition);
