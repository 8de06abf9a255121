/// <summary>
/// Signature for a parameterless callback run with no return value.
/// </summary>
public delegate void PreChangeMethod();
