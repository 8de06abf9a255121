/// <summary>
/// Signature for a parameterless callback without a return value.
/// </summary>
public delegate void TutorialDialogEndMethod();
