/*
 * Holds the current profile and locker in statics, with load and save helpers. The profile is
 * stored as JSON in profile.mfdat under persistentDataPath. The locker is stored remotely: it is
 * sent as JSON through DBManager's "inv" field and parsed back from DBManager.inv. Every exception
 * is caught and only logged, so callers never see a failure.
 */
using System.IO;
using UnityEngine;

public class Data : MonoBehaviour
{
    public static ProfileData myProfile = new ProfileData();
    public static LockerInventory myLocker = new LockerInventory();
    public static void SaveProfile(ProfileData t_profileData)
    {
        
        try
        {
            string path = Application.persistentDataPath + "/profile.mfdat";
            if (File.Exists(path))
                File.Delete(path);
            File.WriteAllText(path, JsonUtility.ToJson(t_profileData));
        }
        catch
        {
            Debug.Log("Something Went Wrong");
        }
    }

    public static ProfileData LoadProfile()
    {
        ProfileData t_profileData = new ProfileData();
        try
        {
            string path = Application.persistentDataPath + "/profile.mfdat";

            if (File.Exists(path))
            {
                string t_json = File.ReadAllText(path);

                // If FromJson yields null, the GUEST_PLAYER default built above is kept.
                t_profileData = JsonUtility.FromJson<ProfileData>(t_json) ?? t_profileData;
            }
        }
        catch
        {
            Debug.Log("File not found...");
        }
        return t_profileData;
    }

    public static void SaveLocker(LockerInventory lockerData)
    {
        try
        {
            string lockerJson = JsonUtility.ToJson(lockerData);
            Debug.Log(lockerJson);
            Debug.Log(DBManager.inv);
            // Needs a GameObject named "DBManager" that carries a DBManager component; if either
            // is absent, the resulting exception lands in the catch and nothing is sent.
            GameObject.Find("DBManager").GetComponent<DBManager>().sendD("inv", lockerJson);
        }
        catch
        {
            Debug.Log("Something Went Wrong");
        }
    }
    public static LockerInventory LoadLocker()
    {
        LockerInventory t_lockerData = new LockerInventory();
        // Resets the static locker to defaults; DBManager then assigns the returned value to it.
        myLocker = new LockerInventory();
        try
        {
            Debug.Log(DBManager.inv);
            // If parsing throws, the default LockerInventory created above is returned instead.
            t_lockerData = JsonUtility.FromJson<LockerInventory>(DBManager.inv);
            Debug.Log(t_lockerData);
            return t_lockerData;
        }
        catch
        {
            Debug.Log("File not found...");
        }
        return t_lockerData;
    }
}
