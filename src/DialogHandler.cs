/// <summary>
/// Describes general prototype of the dialog callback method
/// </summary>
/// <param name="result">Result of the dialog</param>
public delegate void DialogHandler(DialogResult result);
