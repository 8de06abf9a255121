/// <summary>
/// Signature for a callback given one LoadingStep value and returning nothing.
/// </summary>
public delegate void UpdateLoadingStepFunction(LoadingStep loadingStep);
