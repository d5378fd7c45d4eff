// Stand-in for the app store's billing: every purchase answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AppStore
{
    private static readonly HashSet<string> owned = new HashSet<string>();

    public static bool IsOwned(string productId)
    {
        return owned.Contains(productId);
    }

    public static void Purchase(string productId, Action<bool> done)
    {
        Debug.Log("[store] purchase of " + productId + " refused: not paid");
        done(false);
    }

    /// <summary>
    /// Only a test's own call makes a product owned.
    /// </summary>
    internal static void OwnForTest(string productId)
    {
        owned.Add(productId);
    }

    internal static void ResetForTest()
    {
        owned.Clear();
    }
}
