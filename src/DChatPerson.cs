using System.Collections.Generic;
using UnityEngine;

public class CChatPersonValue
{
    public string name;

    public CChatPersonValue(string[] data)
    {
        this.name = data[1];
    }
}

public class CChatPersonComparer : IEqualityComparer<CChatPersonKey>
{
    public bool Equals(CChatPersonKey x, CChatPersonKey y)
    {
        return x.id == y.id;
    }
    public int GetHashCode(CChatPersonKey obj)
    {
        return obj.id.GetHashCode();
    }
}
