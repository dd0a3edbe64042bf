/*
 * Exercises the main menu scene and several parts that work without a round: panel switching and
 * Discord presence, the join panel's list and code views, and the profile file. It also checks the
 * menu's music, loading dots, camera sway and clouds, the FPS and ping counters, role drawing, the
 * clothing database and the cutscene character's dressing. Most tests open the menu through the
 * base class and read the scene by path. The profile and role tests instead call Data and
 * AssignRole directly on fresh objects.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Every panel the menu can show; ShownPanels keeps only those currently found, in this order,
    /// so a test can assert that exactly one is visible.
    /// </summary>
    static readonly string[] Panels = { "MainMenu", "PlayPanel", "ProfilePanel", "ShopPanel", "SettingsPanel", "LockerPanel", "LoadingScreen", "Lobby" };
    static string[] ShownPanels() => Panels.Where(p => Shown("Canvas/" + p)).ToArray();

    [Fact]
    public void J1_MenuButtonsShowOnlyTheirPanelAndSetThePresence()
    {
        StartMenu();
        var buttons = new[]
        {
            ("Play", "PlayPanel", "LandingPage/Back", "Searching for a game"),
            ("Profile", "ProfilePanel", "Back", "Checking the profile"),
            ("Shop", "ShopPanel", "Back", "Checking the shop out"),
            ("Settings", "SettingsPanel", "Back", "Changing some settings"),
            ("Locker", "LockerPanel", "Back", "Picking his outfit for the day."),
        };
        foreach (var (button, panel, back, state) in buttons)
        {
            Click("Canvas/MainMenu/" + button);
            // Each button must leave only its own panel shown and set its own presence state with
            // the fixed details line; Back must return to the main menu alone with the Main Menu
            // state.
            Assert.Equal(new[] { panel }, ShownPanels());
            Assert.Equal((state, "Chilling in the Main Menu"), (Presence.State, Presence.Details));
            Click("Canvas/" + panel + "/" + back);
            Assert.Equal(new[] { "MainMenu" }, ShownPanels());
            Assert.Equal("Main Menu", Presence.State);
        }
        // With Discord turned off the panels still switch but the presence stays as it was.
        Get<DiscordScript>("Discord").EnabledDiscord = false;
        Click("Canvas/MainMenu/Play");
        Assert.Equal(new[] { "PlayPanel" }, ShownPanels());
        Assert.Equal("Main Menu", Presence.State);
        Click("Canvas/PlayPanel/LandingPage/Back");
        // QuitRequested is still false here, so the flag is raised by the Quit button's click and
        // nothing before it.
        Assert.False(Host.QuitRequested);
        Click("Canvas/MainMenu/Quit");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void J2_PlayPanelJoinSwitchesPanels()
    {
        StartMenu();
        Click("Canvas/MainMenu/Play");
        Click("Canvas/PlayPanel/LandingPage/Join");
        Assert.False(Shown("Canvas/PlayPanel/LandingPage"));
        // Join opens the list view with its empty message; ByCode and ByList swap the two views so
        // that exactly one is shown, and Back returns to the landing page.
        Assert.Equal("No lobbies found", Text("Canvas/PlayPanel/JoinPanel/ListPanel/Empty"));
        Assert.False(Shown("Canvas/PlayPanel/JoinPanel/CodePanel"));
        Click("Canvas/PlayPanel/JoinPanel/ByCode");
        Assert.True(Shown("Canvas/PlayPanel/JoinPanel/CodePanel/Address"));
        Assert.False(Shown("Canvas/PlayPanel/JoinPanel/ListPanel"));
        Click("Canvas/PlayPanel/JoinPanel/ByList");
        Assert.True(Shown("Canvas/PlayPanel/JoinPanel/ListPanel"));
        Assert.False(Shown("Canvas/PlayPanel/JoinPanel/CodePanel"));
        Click("Canvas/PlayPanel/JoinPanel/Back");
        Assert.True(Shown("Canvas/PlayPanel/LandingPage/Host"));
        Assert.False(Shown("Canvas/PlayPanel/JoinPanel"));
    }

    [Fact]
    public void J9_ProfileFileSavesAndLoadsWithGuestDefaults()
    {
        string file = Path.Combine(DataDir, "profile.mfdat");
        // Before any save the loaded profile holds the guest defaults; saving twice checks that
        // the second save replaces the first.
        ProfileData guest = Data.LoadProfile();
        Assert.Equal(("GUEST_PLAYER", 0, 0, 0), (guest.username, guest.level, guest.xp, guest.cash));
        Data.SaveProfile(new ProfileData("old", 1, 1, 1));
        Data.SaveProfile(new ProfileData("ann", 3, 40, 500));
        Assert.True(File.Exists(file));
        ProfileData loaded = Data.LoadProfile();
        Assert.Equal(("ann", 3, 40, 500), (loaded.username, loaded.level, loaded.xp, loaded.cash));
        // A damaged file reads as the guest profile too.
        File.WriteAllText(file, "{broken");
        Assert.Equal("GUEST_PLAYER", Data.LoadProfile().username);
    }

    /// <summary>
    /// Every live transform named Cloud(Clone), networked or not.
    /// </summary>
    static List<Transform> Clouds() => Host.AllLive<Transform>().Where(t => t.name == "Cloud(Clone)").ToList();

    [Fact]
    public void J10_MenuMusicDotsCameraAndCloudsMove()
    {
        StartMenu();
        AudioSource music = Get<AudioSource>("Music");
        Transform cam = Screen.Find("Main Camera").transform;
        // The camera's rest position and the point a cloud travels to; the loop below samples both
        // each frame.
        Vector3 camStart = new Vector3(0, 1, -10), end = new Vector3(60, 20, 40);
        var dots = new List<string>();
        float volume = -1, sway = 0, tilt = 0;
        Transform first = Clouds().Single(), next = null;
        Vector3 last = first.position;
        float nextX = 0;
        // Runs up to 1199 frames and stops early once the first cloud is destroyed, as a destroyed
        // Unity object converts to false.
        for (int frame = 1; first && frame < 1200; frame++)
        {
            // One loading text is taken every 30 frames (frames 1, 31, 61, 91 and 121) until five
            // are held, so the dots grow by one per sample and wrap after three.
            if (frame % 30 == 1 && dots.Count < 5) dots.Add(Text("Canvas/LoadingText"));
            // Volume may only rise from frame to frame and must stay at or below 0.5.
            Assert.InRange(music.volume, volume, 0.5f);
            volume = music.volume;
            sway = System.Math.Max(sway, Vector3.Distance(cam.localPosition, camStart));
            // 1 - |w| of the rotation quaternion is zero when the camera is unrotated and grows
            // with the tilt angle.
            tilt = System.Math.Max(tilt, 1 - Mathf.Abs(cam.localRotation.w));
            // The first cloud may only move right along x, up to 60, at a fixed y of 20 and z of
            // 40.
            Assert.InRange(first.position.x, last.x, end.x);
            Assert.Equal((20f, 40f), (first.position.y, first.position.z));
            last = first.position;
            // The second cloud's x is recorded on the first frame it exists, so its spawn point
            // and its later rightward movement can both be checked.
            if (next == null && Clouds().Count == 2) { next = Clouds().Single(c => c != first); nextX = next.position.x; }
            Host.Frame();
        }
        Assert.Equal(new[] { "Loading.", "Loading..", "Loading...", "Loading", "Loading." }, dots);
        Assert.InRange(volume, 0.45f, 0.5f);
        Assert.InRange(sway, 0.05f, 0.15f); // 0.1 each way around the start position
        Assert.InRange(tilt, 1e-4f, 0.002f); // a few degrees
        Assert.False(first);
        Assert.InRange(Vector3.Distance(last, end), 0, 1.2f); // within 1, less the last step
        // The second cloud must appear no more than half a unit to the right of -60.
        Assert.InRange(nextX, -60, -59.5f);
        Assert.True(next && next.position.x > nextX);
    }

    [Fact]
    public void J11_CountersShowFpsAndPingEverySecond()
    {
        StartMenu();
        Text fps = Get<Text>("Counters/FPS"), ping = Get<Text>("Counters/Ping");
        Assert.Matches("^FPS: (59|60)$", fps.text); // 60 frames a second, truncated
        Assert.Equal("Ping: 0ms", ping.text);
        // rtt is in seconds and the label refreshes once a second: after half a second it still
        // reads 0ms, and after a full second 0.0456 shows rounded as 46ms.
        NetworkTime.rtt = 0.0456;
        Host.Run(0.5f);
        Assert.Equal("Ping: 0ms", ping.text);
        Host.Run(0.5f);
        Assert.Equal("Ping: 46ms", ping.text);
        // At 0.999 seconds the label's prefix changes to RTT; rtt is put back to 0 afterwards
        // because NetworkTime is static and would carry into later tests.
        NetworkTime.rtt = 0.999;
        Host.Run(1);
        Assert.Equal("RTT: 999ms", ping.text);
        NetworkTime.rtt = 0;
    }

    [Fact]
    public void J22_AssignRoleDrawsSixDistinctRoles()
    {
        bool firstDrawn = false;
        // Thirty draws alternate between ten and six names, so each size is drawn fifteen times.
        for (int draw = 0; draw < 30; draw++)
        {
            // ten players, or as few as six
            List<string> names = Enumerable.Range(1, draw % 2 == 0 ? 10 : 6).Select(i => "P" + i).ToList();
            // Roles are drawn within the first frame; players must be unchanged, three mafia plus
            // wizard, doctor and vengeful must be six different names, and with the villagers they
            // must cover every name once, e.g. six names leave no villagers.
            var roles = new GameObject("Roles").AddComponent<AssignRole>();
            roles.players = new List<string>(names);
            Host.Frame();
            Assert.Equal(names, roles.players);
            Assert.Equal(3, roles.mafia.Count);
            var drawn = roles.mafia.Concat(new[] { roles.wizard, roles.doctor, roles.vengeful }).ToList();
            Assert.Equal(6, drawn.Distinct().Count());
            // Sorting by the number after P restores the P1..P10 order, which string order would
            // not: P10 would sort before P2.
            Assert.Equal(names, drawn.Concat(roles.villgers).OrderBy(n => int.Parse(n.Substring(1))));
            // Across all draws P1 must be picked at least once, so the first name is not always
            // left out.
            firstDrawn |= drawn.Contains("P1");
        }
        Assert.True(firstDrawn, "the first player was never drawn");
    }

    [Fact]
    public void J23_DatabaseSortsItemsByTypeAndFindsById()
    {
        StartMenu();
        ClothingItemDatabase db = Scenes.Database;
        // Each list must hold the ids of one item type in ascending order; no item has id 10, so
        // GetItem returns null.
        int[] Ids(List<ClothingItem> items) => items.Select(i => i.id).ToArray();
        Assert.Equal(new[] { 3, 5, 8, 9, 18 }, Ids(db.shirts));
        Assert.Equal(new[] { 6, 7, 11 }, Ids(db.pants));
        Assert.Equal(new[] { 0, 1, 2 }, Ids(db.shoes));
        Assert.Equal(new[] { 4, 12, 13, 15 }, Ids(db.hats));
        Assert.Equal(new[] { 14, 16, 17 }, Ids(db.faces));
        Assert.Equal(new[] { 20, 21 }, Ids(db.faceware));
        Assert.Equal(new[] { 22 }, Ids(db.backblings));
        Assert.Equal("Fedora", db.GetItem(13).displayName);
        Assert.Null(db.GetItem(10));
    }

    static string[] Clothes(GameObject character) => character.transform.Cast<Transform>()
        .Select(t => t.name.Replace("(Clone)", "")).Where(n => n != "Root" && n != "Mesh" && n != "Face").OrderBy(n => n).ToArray();

    [Fact]
    public void J24_CutsceneCharacterDressesByRoleAndTogglesHatAndFaceware()
    {
        StartMenu();
        // The cutscene prefab is read by reflection from a non-public static field of Scenes.
        var prefab = (GameObject)typeof(Scenes).GetField("cutsceneCharacter", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        GameObject character = Object.Instantiate(prefab);
        var dresser = character.GetComponent<ClothingCutsceneAssigner>();
        // Dress sets the role while the character is inactive, reactivates it, waits one frame and
        // lists the clothing children; calling it twice with role 1 checks that a second dressing
        // does not stack pieces.
        string[] Dress(int role)
        {
            character.SetActive(false);
            dresser.role = role;
            character.SetActive(true);
            Host.Frame();
            return Clothes(character);
        }
        Assert.Equal(new[] { "Wizard Hat", "Wizard Robe" }, Dress(0));
        Assert.Equal(new[] { "Fedora", "Suit Jacket", "Suit Pants" }, Dress(1));
        Assert.Equal(new[] { "Fedora", "Suit Jacket", "Suit Pants" }, Dress(1));
        Assert.Equal(new[] { "Doctor Coat", "Surgical Mask" }, Dress(2));
        (dresser.shirtID, dresser.pantsID, dresser.shoeID, dresser.hatID, dresser.facewareID) = (9, 7, 1, 4, 20);
        // With role -1 the character is dressed from the individual ids set just above, giving the
        // five sorted names below; the face texture keeps its default.
        Assert.Equal(new[] { "Boots", "Cap", "Glasses", "Hoodie", "Jeans" }, Dress(-1));
        Assert.Equal("Smile", character.transform.Find("Face").GetComponent<SkinnedMeshRenderer>().material.mainTexture.name);
        // Calling ManualInstantiateClothing again must leave the same five pieces, not duplicates.
        dresser.ManualInstantiateClothing();
        Host.Frame();
        Assert.Equal(new[] { "Boots", "Cap", "Glasses", "Hoodie", "Jeans" }, Clothes(character));
        // AssignClothing with hat id 4 and then faceware id 20 removes both pieces already worn,
        // so it toggles an item off.
        dresser.AssignClothing(4);
        dresser.AssignClothing(20);
        Host.Frame();
        Assert.Equal(new[] { "Boots", "Hoodie", "Jeans" }, Clothes(character));
    }
}
