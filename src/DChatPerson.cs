/*
 * Loads chat person names into a static table from the decrypted "ChatPerson" data and picks one
 * at random.
 */
using System.Linq;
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


public class DChatPerson {

    public static Dictionary<CChatPersonKey, CChatPersonValue> chatPersonTable = new Dictionary<CChatPersonKey, CChatPersonValue>(new CChatPersonComparer());

    public static void LoadData() {
        chatPersonTable.Clear();
        string data = DData.DecryptData("ChatPerson");
        // Splitting on both line-break characters leaves empty entries for CRLF, which the loop
        // skips along with the header at index 0.
        string[] lineData = data.Split('\n', '\r');
        for (int i = 1; i < lineData.Length; i++) {
            if (lineData[i].Length == 0) continue;
            string[] strSplit = lineData[i].Split('|');
            var key = new CChatPersonKey(strSplit);
            var value = new CChatPersonValue(strSplit);
            chatPersonTable.Add(key, value);
        }
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so any of the max keys can be
    /// picked; with an empty table the index is 0 and the array access throws.
    /// </summary>
    public static CChatPersonValue GetRandomPerson() {
        var max = chatPersonTable.Keys.Count;
        // Copies the keys into a new array on every call.
        var k = chatPersonTable.Keys.ToArray()[ Random.Range(0,max) ];
        return chatPersonTable[k];
    }
}
