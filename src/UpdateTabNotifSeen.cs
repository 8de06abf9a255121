/// <summary>
/// Signature for a parameterless method that returns no value.
/// </summary>
public delegate void UpdateTabNotifSeen();
