/// <summary>
/// Signature for a parameterless method with no result.
/// </summary>
public delegate void SendAnalyticTabData();
