/// <summary>
/// Holds one chat id, from the first array element or given directly.
/// </summary>
public class CChatKey
{
    public string id;

    public CChatKey(string[] data)
    {
        this.id = data[0];
    }

    public CChatKey(string id)
    {
        this.id = id;
    }
}
