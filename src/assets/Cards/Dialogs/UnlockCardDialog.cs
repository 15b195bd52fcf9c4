/*
 * Abstract page contract: subclasses implement optionally animated showing and back-button
 * handling.
 */
using UnityEngine;

public abstract class DialogPage: KGUI
{
    internal protected abstract void Show(bool animate = true);
    internal protected abstract void OnBackButtonPressed();
}
