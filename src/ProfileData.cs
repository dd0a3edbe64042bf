/*
 * Serializable profile of username, level, xp and cash; the parameterless constructor produces a
 * zeroed GUEST_PLAYER profile, which LoadProfile falls back on.
 */
using UnityEngine;

[System.Serializable]

public class ProfileData
{
    public string username;
    public int level;
    public int xp;
    public int cash;
    public ProfileData()
    {
        username = "GUEST_PLAYER";
        level = 0;
        xp = 0;
        cash = 0;
    }

    public ProfileData(string _u, int _l, int _xp, int _cash)
    {
        username = _u;
        level = _l;
        xp = _xp;
        cash = _cash;
    }
}
