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
	Cancel
}
