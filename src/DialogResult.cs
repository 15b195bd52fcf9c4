using UnityEngine;

/// <summary>
/// Indicates what button user has chosen in the dialog box
/// </summary>
public enum DialogResult
{
	/// <summary>
	/// Positive button
	/// </summary>
	Positive,
	/// <summary>
	/// Negative button
	/// </summary>
	Negative,
	/// <summary>
	/// Closed dialog without choice
	/// </summary>
	Cancel,
	/// <summary>
	/// The names the dialogs' users give to the positive button
	/// </summary>
	Yes = Positive,
	/// <summary>
	/// These are aliases equal to Positive, so Yes, Ok, Confirm, Button1 and Inaction all match the
	/// same answer. Two of them cannot be separate cases in one switch, because their values are
	/// duplicates.
	/// </summary>
	Ok = Positive,
	Confirm = Positive,
	Button1 = Positive,
	/// <summary>
	/// The positive answer of a dialog that offers the only way on (e.g. the loan when the treasury is empty)
	/// </summary>
	Inaction = Positive
}
