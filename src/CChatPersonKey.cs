/// <summary>
/// Holds one id read from the first element of a string array.
/// </summary>
public class CChatPersonKey
{
    public string id;

    public CChatPersonKey(string[] data)
    {
        this.id = data[0];
    }
}
