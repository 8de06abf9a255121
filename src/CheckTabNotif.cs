/// <summary>
/// Signature for a parameterless check that answers true or false.
/// </summary>
public delegate bool CheckTabNotif();
