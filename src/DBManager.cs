/*
 * Keeps the player's profile values in static strings that are filled from a backend over HTTP
 * POST. Each field is fetched by its own coroutine, which posts the field name together with the
 * session and password stored in PlayerPrefs. Whatever text the server returns is stored in the
 * matching static. Writes go through sendD, and after each successful write all six fields are
 * fetched again. The inv reply also rebuilds Data.myLocker.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class DBManager : MonoBehaviour
{
    /// <summary>
    /// These are static so other scripts, such as Data.LoadLocker reading inv, can use them without
    /// a reference to this component.
    /// </summary>
    public static string username;
    public static string email;
    public static string level;
    public static string exp;
    public static string coins;
    public static string inv;
    /// <summary>
    /// Shared by every request: it is reset when each request starts and set on success, so with
    /// six requests in flight it reflects only the latest one.
    /// </summary>
    bool updated = false;
    [SerializeField] public string backendUrl = "https://game-backend.example/mafia/php/";

    public void Start() {
        // Cleared so no old locker JSON remains before the fetch replies.
        inv = null;
        updateData();
    }

    /// <summary>
    /// Starts six coroutines at once; they finish in whatever order the server replies, so the
    /// statics fill in any order.
    /// </summary>
    public void updateData() {
        recieveD("username");
        recieveD("email");
        recieveD("level");
        recieveD("exp");
        recieveD("coins");
        recieveD("inv");
    }

    public void recieveD(string type)
    {
        StartCoroutine(recieve(type));
    }
    IEnumerator recieve(string type)
    {
        updated = false;
        WWWForm form = new WWWForm();
        // Posts a field named after the type with the type itself as its value. For example,
        // recieveD("coins") posts coins=coins. The comparisons below are case-sensitive, so only
        // lowercase types get stored.
        form.AddField(type.ToLower(), type);
        form.AddField("session", PlayerPrefs.GetString("session"));
        form.AddField("password", PlayerPrefs.GetString("password"));
		using (UnityWebRequest www = UnityWebRequest.Post(backendUrl + "recieve.php", form))
		{
			yield return www.SendWebRequest();
			// On transport failure only the error is logged, and the statics keep their previous
			// values.
			if (www.result != UnityWebRequest.Result.Success)
			{
				Debug.Log(www.error);
			}
			else
			{
                string text = www.downloadHandler.text;
                // Login failure comes back as text in a successful response, so the body has to be
                // checked before storing anything.
                if(text.Contains("password invalid"))
                {
                    Debug.LogError("Not Logged In. Error: " + text);
                }
                else if(text.Contains("session invalid"))
                {
                    Debug.LogError("Not Logged In. Error: " + text);
                }
                else
                {
                    updated = true;
                    ProfileManager.updated = false;
                    if (type == "username")
                    {
                        username = text;
                    }
                    else if (type == "email")
                    {
                        email = text;
                    }
                    else if (type == "level")
                    {
                        level = text;
                    }
                    else if (type == "exp")
                    {
                        exp = text;
                    }
                    else if (type == "coins")
                    {
                        coins = text;
                    }
                    else if(type == "inv")
                    {
                        inv = text;
                        // LoadLocker reads DBManager.inv, so it has to run after inv is assigned.
                        Data.myLocker = Data.LoadLocker();
                        Debug.Log(inv);
                    }

                }
                
			}
		}
    }

    public void sendD(string type, string value)
    {
        StartCoroutine(sendData(type, value));
    }
    IEnumerator sendData(string type, string value)
    {
        WWWForm form = new WWWForm();
        // Here the value is the payload; for example, sendD("inv", json) posts inv=json.
        form.AddField(type.ToLower(), value);
        form.AddField("session", PlayerPrefs.GetString("session"));
        form.AddField("password", PlayerPrefs.GetString("password"));

		using (UnityWebRequest www = UnityWebRequest.Post(backendUrl + "send.php", form)) 
		{
			yield return www.SendWebRequest();
			if(www.result != UnityWebRequest.Result.Success)
			{
				Debug.Log(www.error);
			}
			else
			{
                string text = www.downloadHandler.text;
                if(text.Contains("password invalid"))
                {
                    Debug.LogError("Not Logged In1!");
                }
                else if(text.Contains("session invalid"))
                {
                    Debug.LogError("Not Logged In2!");
                }
                else if(text.Contains("change unsuccessful")) {
                    Debug.LogError("An unknown error occured!");
                } else
                {
                    // After a successful write, all six fields are fetched again, so the statics
                    // and the locker reflect the server's state.
                    updateData();
                }
				
			}
		}
    }

    
}
