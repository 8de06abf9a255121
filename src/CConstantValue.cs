/*
 * Keeps the second field of a data row as a string, and matches CConstantKey objects by id alone
 * for hashed lookups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CConstantValue {
    public string value;

    public CConstantValue(string[] data) {
        // An array with fewer than two entries throws here.
        value = data[1];
    }
}

public class CConstantComparer : IEqualityComparer<CConstantKey> {
    public bool Equals(CConstantKey x, CConstantKey y) {
        return x.id == y.id;
    }

    public int GetHashCode(CConstantKey obj) {
        return obj.id.GetHashCode();
    }
}
