/*
 * Drives a hosted single-player round with simulated input and checks what the player would see.
 * It covers movement and jumping reaching the animator and camera, HUD text for name, role, turn
 * timer and pause, locker outfits swapped by keys, the door prompt and hinge, the networked
 * clouds, and an F12 screenshot. Each test first opens the menu and hosts through the base class's
 * StartMenu and HostAndStart. It then holds or presses keys and advances the host by frames or
 * seconds before reading transforms, animator parameters and HUD text.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameSceneTests : GameTest
{
    [Fact]
    public void J12_WalkRunAndJumpDriveTheAnimator()
    {
        StartMenu();
        PlayerController player = HostAndStart();
        Animator animator = player.transform.Find("Mesh").GetComponent<Animator>();
        Transform cam = player.cam;
        // Half a second passes with no input before the start position is recorded, so walked
        // counts only the movement from the held W key.
        Host.Run(0.5f);
        Vector3 start = player.transform.position;

        Host.Hold(KeyCode.W);
        Host.Run(0.5f);
        float walked = player.transform.position.z - start.z;
        Assert.True(walked > 3, "walked " + walked);
        Assert.True(animator.GetFloat("y") > 0.9f);
        Assert.False(animator.GetBool("isRunning"));
        Host.Hold(KeyCode.LeftShift);
        Host.Run(0.1f);
        // Shift is held for 0.1 s before z is sampled, so the run is measured after the switch;
        // running must then cover over 1.5 times the walked distance in the same half second, e.g.
        // walked 4 needs more than 6.
        float z = player.transform.position.z;
        Host.Run(0.5f);
        Assert.True(player.transform.position.z - z > walked * 1.5f, "ran " + (player.transform.position.z - z));
        Assert.True(animator.GetBool("isRunning"));
        Host.Release(KeyCode.W);
        Host.Release(KeyCode.LeftShift);
        Host.Hold(KeyCode.D);
        Host.Run(0.5f);
        Assert.True(player.transform.position.x - start.x > 3);
        // Strafing right alone must put x near 1 and y near 0, so the two animator floats follow
        // the two input axes separately.
        Assert.True(animator.GetFloat("x") > 0.9f && animator.GetFloat("y") < 0.1f);
        Host.Release(KeyCode.D);
        Host.Hold(KeyCode.A);
        Host.Hold(KeyCode.S);
        Host.Run(0.5f);
        Assert.True(animator.GetFloat("x") < -0.9f && animator.GetFloat("y") < -0.9f);
        Host.Release(KeyCode.A);
        Host.Release(KeyCode.S);
        Host.Run(0.5f);

        // Space is held for 0.1 s; 0.2 s after release the player must be above 0.5 and not
        // grounded, while the camera's local height stays at 1.6 to three decimals in the air.
        Host.Hold(KeyCode.Space);
        Host.Run(0.1f);
        Host.Release(KeyCode.Space);
        Host.Run(0.2f);
        Assert.True(player.transform.position.y > 0.5f);
        Assert.False(animator.GetBool("isGrounded"));
        Assert.Equal(1.6f, cam.localPosition.y, 3);
        // RunUntil fails the test if the landing takes over three seconds; 0.1 s later the
        // animator must have played Landed with the camera dipped below 1.55, and 0.3 s after that
        // the camera is back at 1.6.
        RunUntil(() => animator.GetBool("isGrounded"), "the landing", 3);
        Host.Run(0.1f);
        Assert.Equal("Landed", animator.LastPlayed);
        Assert.True(cam.localPosition.y < 1.55f, "no landing bob");
        Host.Run(0.3f);
        Assert.Equal(1.6f, cam.localPosition.y, 3);
    }

    [Fact]
    public void J13_HudShowsNameRoleTurnAndPause()
    {
        StartMenu();
        PlayerController player = HostAndStart();
        Host.Frame();
        // At start the HUD shows the default name and the Villager role; the timer may read 29 or
        // 30 seconds, allowing for the frames already run.
        Assert.Equal("GUEST_PLAYER", Text("HUD/GameHUD/Info/Username"));
        Assert.Equal("Villager", Text("HUD/GameHUD/Info/Role"));
        Assert.Matches(@"^Assembly - 00:(29|30)$", Text("HUD/GameHUD/Timer/Timer"));
        Assert.Equal("Day", Text("HUD/GameHUD/Timer/Info"));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Shown("HUD/GameHUD/Actions/Vote"));

        // The role is set directly on the player, so the role line and the Kill action must follow
        // it once T ends the running turn and the Mafia turn begins.
        player.playerRole = PlayerRole.Mafia;
        Key(KeyCode.T);
        RunUntil(() => Text("HUD/GameHUD/Timer/Timer") == "Night - 00:59", "the mafia's turn");
        Assert.Equal("Night", Text("HUD/GameHUD/Timer/Info"));
        Assert.Equal("Mafia", Text("HUD/GameHUD/Info/Role"));
        Assert.True(Shown("HUD/GameHUD/Actions/Kill"));
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        // Once the vote is marked as cast, Kill must be hidden and the cursor locked again within
        // one frame.
        player.hasVoted = true;
        Host.Frame();
        Assert.False(Shown("HUD/GameHUD/Actions/Kill"));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        // Escape toggles the pause panel; a third press reopens it so that Resume can be checked
        // to close it as well.
        Key(KeyCode.Escape);
        Host.Frame();
        Assert.True(Shown("HUD/Pause"));
        Key(KeyCode.Escape);
        Host.Frame();
        Assert.False(Shown("HUD/Pause"));
        Key(KeyCode.Escape);
        Host.Frame();
        Click("HUD/Pause/Resume");
        Host.Frame();
        Assert.False(Shown("HUD/Pause"));
    }

    /// <summary>
    /// Lists the clothing children of Mesh with the (Clone) suffix stripped and the fixed Root,
    /// Mesh and Face children left out, sorted and comma-joined so a whole set compares as one
    /// string, e.g. Jeans,Plain Tee,Sneakers.
    /// </summary>
    static string Outfit(PlayerController player) => string.Join(",", player.transform.Find("Mesh").Cast<Transform>()
        .Select(t => t.name.Replace("(Clone)", "")).Where(n => n != "Root" && n != "Mesh" && n != "Face").OrderBy(n => n));

    [Fact]
    public void J18_PlayerWearsTheLockerOutfitAndTheRoleSets()
    {
        StartMenu();
        PlayerController player = HostAndStart();
        Host.Frame();
        string own = "Jeans,Plain Tee,Sneakers";
        Assert.Equal(own, Outfit(player));
        Assert.Equal("Smile", player.transform.Find("Mesh/Face").GetComponent<SkinnedMeshRenderer>().material.mainTexture.name);
        foreach (var (key, set) in new[] { (KeyCode.O, "Fedora,Suit Jacket,Suit Pants"), (KeyCode.P, "Doctor Coat,Surgical Mask"),
            (KeyCode.L, "Wizard Hat,Wizard Robe"), (KeyCode.I, own) })
        {
            Key(key);
            Host.Frame();
            Assert.Equal(set, Outfit(player));
        }
    }

    [Fact]
    public void J19_LookingAtTheDoorAndPressingETogglesIt()
    {
        StartMenu();
        HostAndStart();
        // The hinge starts at a y rotation of 90; the final checks expect y still at 90, so
        // opening turns the door only about z.
        Transform hinge = Screen.Find("Door/Hinge").transform;
        hinge.localRotation = Quaternion.Euler(0, 90, 0);
        Host.Frame();
        Assert.Equal("Press 'E' to Open Door", Text("HUD/GameHUD/Binds/Interact"));
        // over the door on the screen: centred, below the eye line
        Vector3 prompt = Screen.Find("HUD/GameHUD/Binds/Interact").transform.position;
        Assert.Equal(960, prompt.x, 0);
        Assert.InRange(prompt.y, 1, 539);
        Key(KeyCode.E);
        Host.Frame();
        Assert.Equal("Press 'E' to Close Door", Text("HUD/GameHUD/Binds/Interact"));
        Key(KeyCode.E);
        Host.Frame();
        Assert.Equal("Press 'E' to Open Door", Text("HUD/GameHUD/Binds/Interact"));
        // After three seconds the closed door's z angle, wrapped into -180..180, must be within
        // one degree of zero; e.g. 359.5 becomes (359.5 + 180) % 360 - 180 = -0.5.
        Host.Run(3);
        Assert.InRange((hinge.localRotation.eulerAngles.z + 180) % 360 - 180, -1, 1);
        // A third press opens the door again; after five seconds it must rest at 110 degrees about
        // z, and the prompt is no longer shown.
        Key(KeyCode.E);
        Host.Run(5);
        Assert.Equal(110, hinge.localRotation.eulerAngles.z, 0);
        Assert.Equal(90, hinge.localRotation.eulerAngles.y, 0);
        Assert.False(Shown("HUD/GameHUD/Binds/Interact"));
    }

    [Fact]
    public void J20_NetworkCloudsMoveAndAreReplaced()
    {
        StartMenu();
        HostAndStart();
        // Gathers every live networked object named Cloud(Clone); it is called again later so that
        // destroyed clouds drop out and new ones are counted.
        Func<GameObject[]> clouds = () => Host.AllLive<Mirror.NetworkIdentity>().Where(i => i.gameObject.name == "Cloud(Clone)").Select(i => i.gameObject).ToArray();
        GameObject[] two = clouds();
        Assert.Equal(2, two.Length);
        float x0 = two[0].transform.position.x, x1 = two[1].transform.position.x;
        Host.Run(1);
        // In one second the first cloud moves 10 along x at height 30 and depth 40; after six more
        // the second is 70 further along and the first is destroyed, which a destroyed Unity
        // object's false bool conversion lets Assert.False check.
        Assert.Equal(new Vector3(x0 + 10, 30, 40), two[0].transform.position);
        Host.Run(6);
        Assert.False(two[0]);
        Assert.Equal(x1 + 70, two[1].transform.position.x, 0);
        // Exactly one other cloud must exist, and it must lie behind the second one on x.
        GameObject next = Assert.Single(clouds(), c => c != two[1]);
        Assert.True(next.transform.position.x < two[1].transform.position.x);
    }

    [Fact]
    public void J21_F12SavesAPngScreenshot()
    {
        // The screenshot folder is made inside the test's data folder, and the working directory
        // points there only around the F12 press; finally restores it even if the press throws, so
        // the next test starts from the same directory.
        string dir = Path.Combine(DataDir, "shots"), cwd = Directory.GetCurrentDirectory();
        Directory.CreateDirectory(Path.Combine(dir, "C:/Mafia/ScreenShots"));
        StartMenu();
        HostAndStart();
        Directory.SetCurrentDirectory(dir);
        try { Key(KeyCode.F12); }
        finally { Directory.SetCurrentDirectory(cwd); }
        byte[] png = File.ReadAllBytes(Path.Combine(dir, "C:/Mafia/ScreenShots/SavedScreen.png"));
        // The saved file must begin with the fixed eight-byte PNG header.
        Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
    }
}
