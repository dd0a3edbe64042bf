/*
 * Tests that serve one account from a local Backend over HTTP, sign the menu in through saved
 * PlayerPrefs, and drive it frame by frame with clicks. SignIn writes the accounts file and starts
 * the menu. The other helpers advance frames, open the locker, list worn clones and read the file
 * back. Locker changes made with arrows, tiles and Clear must reach both the accounts file and
 * DBManager.inv.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BackendTests : GameTest
{
    /// <summary>
    /// The inventory is a JSON object escaped to sit inside the file's JSON string, so each \\\" in
    /// this literal is written to the file as \".
    /// </summary>
    const string Inv = "{\\\"shirtID\\\":9,\\\"pantsID\\\":6,\\\"shoeID\\\":1,\\\"hatID\\\":4,\\\"facewareID\\\":-1,\\\"backblingID\\\":-1,\\\"faceID\\\":16,\\\"myItemsIDs\\\":[4,0,20,12,7,8,14]}";
    /// <summary>
    /// Path of the accounts file that the backend serves; SignIn sets it and Saved reads it back.
    /// </summary>
    string accounts;

    /// <summary>Serves one account from a fresh accounts file and starts the menu signed in with the password given.</summary>
    void SignIn(string password = "pw")
    {
        accounts = Path.Combine(DataDir, "accounts.json");
        File.WriteAllText(accounts, "[{\"session\":\"s1\",\"password\":\"pw\",\"username\":\"Ann\",\"email\":\"ann@example.com\","
            + "\"level\":\"3\",\"exp\":\"120\",\"coins\":\"250\",\"inv\":\"" + Inv + "\"}]");
        int port = FreePort();
        Keep(new Backend(port, accounts));
        PlayerPrefs.SetString("session", "s1");
        PlayerPrefs.SetString("password", password);
        StartMenu("http://127.0.0.1:" + port + "/mafia/php/");
    }

    /// <summary>Runs two frames: a request sent before them has its answer, and a request its answer sends has one too.</summary>
    static void TwoFrames() { Host.Frame(); Host.Frame(); }

    /// <summary>Opens the locker with the inventory that arrived in the first frames; the saved outfit is worn.</summary>
    void OpenLocker()
    {
        // One frame lets the inventory request sent at start-up answer before the locker is
        // opened.
        Host.Frame();
        Assert.NotNull(DBManager.inv);
        Click("Canvas/MainMenu/Locker");
        Host.Run(0.05f);
        // Shirt 9 in Inv is the Hoodie, so its clone shows that the saved outfit was applied.
        Assert.True(Shown("Canvas/LockerPanel/LockerCharacter/Hoodie(Clone)"));
    }

    /// <summary>
    /// The names are sorted so the asserts don't depend on the order in which clones were spawned.
    /// </summary>
    static string[] Worn() => Screen.Find("Canvas/LockerPanel/LockerCharacter").transform.Cast<Transform>()
        .Select(t => t.name).Where(n => n.EndsWith("(Clone)")).OrderBy(n => n).ToArray();

    string Saved() => File.ReadAllText(accounts);

    /// <summary>The save is answered in the next frame, and the inventory it reads again in the one after.</summary>
    void Saves(string field)
    {
        TwoFrames();
        // A field given as \"shirtID\":18 must appear in the file as written, and with its
        // backslashes removed, as "shirtID":18, in the inventory read back.
        Assert.Contains(field, Saved());
        Assert.Contains(field.Replace("\\", ""), DBManager.inv);
    }

    [Fact]
    public void J6_ProfileShowsTheAccount()
    {
        SignIn();
        Host.Frame();
        Click("Canvas/MainMenu/Profile");
        Host.Frame();
        // Coins gain a " $" suffix on the panel; the other fields show the account's values
        // unchanged.
        Assert.Equal(new[] { "Ann", "ann@example.com", "3", "120", "250 $" },
            new[] { "Name", "Email", "Level", "Xp", "Coins" }.Select(f => Text("Canvas/ProfilePanel/" + f)));
        // These are the IDs from Inv: shirt 9, pants 6, shoes 1, hat 4, no faceware (-1), face 16.
        Assert.Equal((9, 6, 1, 4, -1, 16), (Data.myLocker.shirtID, Data.myLocker.pantsID, Data.myLocker.shoeID,
            Data.myLocker.hatID, Data.myLocker.facewareID, Data.myLocker.faceID));
    }

    [Fact]
    public void J6_WrongPasswordOrSessionLogsTheErrorAndShowsNothing()
    {
        SignIn("wrong");
        Host.Frame();
        Assert.Contains("Error: Not Logged In. Error: password invalid", Log.ToString());
        PlayerPrefs.SetString("session", "nobody");
        SceneManager.LoadScene("MainMenu");
        TwoFrames();
        // Seven pieces mean that exactly six session errors were logged by this point.
        Assert.Equal(7, Log.ToString().Split("Error: Not Logged In. Error: session invalid").Length);
        Click("Canvas/MainMenu/Profile");
        Host.Frame();
        Assert.All(new[] { "Name", "Email", "Level", "Xp" }, f => Assert.True(string.IsNullOrEmpty(Text("Canvas/ProfilePanel/" + f))));
        Assert.Null(DBManager.inv);
    }

    [Fact]
    public void J7_LockerArrowsDressTheCharacterAndSave()
    {
        SignIn();
        OpenLocker();
        // One step back from shirt 9 is shirt 18, the Wizard Robe.
        Click("Canvas/LockerPanel/Arrows/ShirtPrev");
        Host.Frame();
        Assert.Equal("Wizard Robe", Text("Canvas/LockerPanel/Arrows/ShirtName"));
        Saves("\\\"shirtID\\\":18");
        Assert.Equal(18, Data.myLocker.shirtID);
        // One step back from hat 4 wears a Cap, and a second step reaches hat 15, the Wizard Hat.
        Click("Canvas/LockerPanel/Arrows/HatPrev");
        Host.Frame();
        Assert.Contains("Cap(Clone)", Worn());
        Click("Canvas/LockerPanel/Arrows/HatPrev");
        Host.Frame();
        Assert.Equal("Wizard Hat", Text("Canvas/LockerPanel/Arrows/HatName"));
        Saves("\\\"hatID\\\":15");
        Assert.Equal(new[] { "Boots(Clone)", "Shorts(Clone)", "Wizard Hat(Clone)", "Wizard Robe(Clone)" }, Worn());
        Assert.Equal((18, 15), (Data.myLocker.shirtID, Data.myLocker.hatID));
    }

    [Fact]
    public void J8_LockerInventoryTilesSlotsAndClear()
    {
        SignIn();
        OpenLocker();
        Assert.Equal(("Hoodie", "None", "Empty"), (Text("Canvas/LockerPanel/Slots/ShirtSlot"),
            Text("Canvas/LockerPanel/Slots/FacewareSlot"), Get<Image>("Canvas/LockerPanel/Slots/FacewareSlot/Sprite").sprite.name));
        Click("Canvas/LockerPanel/Tabs/Shirt");
        Assert.False(Shown("Canvas/LockerPanel/Slots"));
        Assert.False(Shown("Canvas/LockerPanel/ShirtPanel/Content/Tile(Clone)[1]"));
        Click("Canvas/LockerPanel/ShirtPanel/Content/Tile(Clone)");
        // The trailing comma keeps :8 from also matching a longer number such as 80.
        Saves("\\\"shirtID\\\":8,");
        Click("Canvas/LockerPanel/Tabs/Face");
        Click("Canvas/LockerPanel/FacePanel/Content/Tile(Clone)");
        Saves("\\\"faceID\\\":14,");
        Assert.Equal("Smile", Get<SkinnedMeshRenderer>("Canvas/LockerPanel/LockerCharacter/Face").material.mainTexture.name);
        Click("Canvas/LockerPanel/Tabs/Hat");
        Host.Frame();
        Assert.Equal(new[] { "Cap", "Beanie" }, new[] { 0, 1 }.Select(i => Text($"Canvas/LockerPanel/HatPanel/Content/Tile(Clone)[{i}]")));
        Assert.Equal("Beanie", Get<Image>("Canvas/LockerPanel/HatPanel/Content/Tile(Clone)[1]/Sprite").sprite.name);
        // Clear saves -1, the value Inv uses for an empty slot.
        Click("Canvas/LockerPanel/HatPanel/Clear");
        Saves("\\\"hatID\\\":-1,");
        Click("Canvas/LockerPanel/Tabs/Back");
        Host.Frame();
        // The cleared hat now shows as None with the Empty sprite, as the faceware slot did at the
        // start.
        Assert.Equal(("Plain Tee", "Plain Tee", "Smile", "None", "Empty"), (Text("Canvas/LockerPanel/Slots/ShirtSlot"),
            Get<Image>("Canvas/LockerPanel/Slots/ShirtSlot/SpriteDropShadow").sprite.name, Text("Canvas/LockerPanel/Slots/FaceSlot"),
            Text("Canvas/LockerPanel/Slots/HatSlot"), Get<Image>("Canvas/LockerPanel/Slots/HatSlot/Sprite").sprite.name));
        Assert.Equal(new[] { "Boots(Clone)", "Plain Tee(Clone)", "Shorts(Clone)" }, Worn());
        Assert.DoesNotContain("NullReferenceException", Log.ToString());
    }
}
