/// <summary>
/// Signature for handlers called with one string value and returning nothing.
/// </summary>
public delegate void CheckBoxChanged(string value);
