/// <summary>
/// Signature for a callback given one string parameter and returning nothing.
/// </summary>
public delegate void CountdownEventCallback(string parameter);
