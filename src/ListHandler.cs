/// <summary>
/// A list's selection changed: the selected item and its index
/// </summary>
public delegate void ListHandler(KGUI selected, int index);
