/// <summary>
/// Subclass of CLightEffect that adds no members of its own.
/// </summary>
public class CUILightEffect : CLightEffect
{
}
