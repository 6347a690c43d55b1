/*
 * A serializable store entry whose lock and unlock-progress state persists in PlayerPrefs under
 * keys built from productId.
 */
using System;
using UnityEngine;

[Serializable]
public class StoreProduct
{
    public string productId;
    public string title;
    public Type productType;
    public int unlockCost;
    public string unlockPlacementTag; // if empty, we'll use productId instead
    public string unlockIap;
    public Sprite[] images;

    public string UnlockedKey {
        get { return "Unlocked_" + productId; }
    }
    public bool Locked {
        // Products with unlockCost 0 or less are never locked, and a missing key reads as 0, which
        // counts as locked.
        get { return unlockCost > 0 && PlayerPrefs.GetInt(UnlockedKey) == 0; }
        set {
            // Stores the inverse of the lock state (1 means unlocked) and saves at once.
            PlayerPrefs.SetInt(UnlockedKey, value ? 0 : 1);
            PlayerPrefs.Save();
        }
    }

    private string ProgressUnlockKey
    {
        get { return "UnlockProgress_" + productId; }
    }

    public int UnlockProgress
    {
        // Progress defaults to 0 until the first increment.
        get { return PlayerPrefs.GetInt(ProgressUnlockKey, 0); }
        set
        {
            int prevValue = PlayerPrefs.GetInt(ProgressUnlockKey, 0);
            PlayerPrefs.SetInt(ProgressUnlockKey, value);
            PlayerPrefs.Save();
        }
    }

    public enum Type
    {
        LevelPack,
        Puck
    }
}
