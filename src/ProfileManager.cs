/*
 * Fills the profile screen's text fields and Data.myProfile.username from DBManager values on the
 * first Update.
 */
using UnityEngine;
using TMPro;

public class ProfileManager : MonoBehaviour
{
    [Header("UI")] 
    [SerializeField] private TMP_Text nameField = null;
    [SerializeField] private TMP_Text emailField = null;
    [SerializeField] private TMP_Text levelField = null;
    [SerializeField] private TMP_Text xpField = null;
    [SerializeField] private TMP_Text coinsField = null;

    public static string DisplayName { get; private set; }
    public static bool updated = false;

    public void Update()
    {
        // updated is static, so it is shared by every instance and survives scene loads. The copy
        // repeats only if other code sets it back to false.
        if (!updated)
        {
            Data.myProfile.username = DBManager.username;
            nameField.text = DBManager.username;
            emailField.text = DBManager.email;
            levelField.text = DBManager.level;
            xpField.text = DBManager.exp;
            coinsField.text = DBManager.coins + " $";
            updated = true;
        }
    }
}
