/// <summary>
/// Signature for a parameterless method that returns nothing.
/// </summary>
public delegate void RefreshTabContent();
