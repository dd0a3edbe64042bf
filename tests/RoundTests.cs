/*
 * Plays whole rounds with ten players: the host and nine raw TCP connections whose client-side
 * commands are called directly on the server's player objects. StartTen brings everyone from the
 * lobby into the village, registers each remote player's game player, manager and outfit, and
 * waits until roles are dealt. StartTenWithHost repeats that until the host is dealt a wanted
 * role. Next presses T and waits past the gap for the expected turn. The tests cover turn order
 * and the day and night sky, role counts and the reveal cutscene, voting, killing, healing and
 * watching, VoteManager's self-target checks and the vengeful turn.
 */
using System.Linq;
using System.Net.Sockets;
using Mirror;
using TMPro;
using UnityEngine;
using Xunit;
using static InGameManager.Turn;

public class RoundTests : GameTest
{
    /// <summary>
    /// Set by StartTen, or directly in J14's solo part, and read by Of, Villager and Next.
    /// </summary>
    InGameManager game;
    PlayerController host;

    /// <summary>The host and nine connections in the village; their clients' commands are called here.</summary>
    void StartTen()
    {
        StartMenu();
        Click("Canvas/MainMenu/Play");
        Click("Canvas/PlayPanel/LandingPage/Host");
        // Nine extra sockets plus the host make ten room players; Keep hands each one to Restart
        // for closing.
        for (int i = 0; i < 9; i++) Keep(new TcpClient("127.0.0.1", NetworkManager.port));
        var room = (NetworkManagerMafia)NetworkManager.singleton;
        RunUntil(() => room.RoomPlayers.Count == 10, "ten in the lobby");
        Click("Canvas/Lobby/Start");
        RunUntil(() => Host.AllLive<PlayerController>().Count == 10, "ten players");
        Host.Frame(); // the host's own player joins the round first; the clients' commands come later
        game = GameObject.Find("Manager").GetComponent<InGameManager>();
        // Only the nine remote players lack authority here; their commands are invoked on the
        // server's objects, and each is given a locker outfit with shirt id 9.
        foreach (PlayerController p in Host.AllLive<PlayerController>().Where(p => !p.hasAuthority))
        {
            p.CmdSetGamePlayer(p.connectionToClient.identity.GetComponent<NetworkGamePlayer>());
            p.CmdSetGameManager(game);
            p.GetComponent<AssignIngameClothing>().CmdSetOriginId(new LockerInventory { shirtID = 9 });
        }
        // game.doctor becomes non-null once roles are dealt; the host's player must then be first
        // in game.players.
        RunUntil(() => game.doctor != null, "the roles");
        host = Host.AllLive<PlayerController>().Single(p => p.hasAuthority);
        Assert.Same(host, game.players[0]);
    }

    /// <summary>Deals afresh until the host, the first player, is dealt the role.</summary>
    void StartTenWithHost(PlayerRole role)
    {
        // Each deal is a full start; after 49 misses the test fails instead of looping forever.
        for (int deal = 1; ; deal++)
        {
            StartTen();
            if (host.playerRole == role) return;
            Assert.True(deal < 50, "the first player was never dealt " + role);
            Restart();
        }
    }

    /// <summary>
    /// Of filters game.players by role and keeps list order; Villager takes the first villager who
    /// is not the host, so repeated uses return the same player while that order holds.
    /// </summary>
    PlayerController[] Of(PlayerRole role) => game.players.Where(p => p.playerRole == role).ToArray();
    PlayerController Villager => Of(PlayerRole.Villager).First(p => p != host);

    /// <summary>T ends the running turn; the next one starts within a second.</summary>
    void Next(InGameManager.Turn expected)
    {
        Key(KeyCode.T);
        // The turn is read only after the wait, so the assertion sees the turn that followed the
        // one T ended.
        Host.Run(1.1f);
        Assert.Equal(expected, game.currentTurn);
    }

    [Fact]
    public void J14_TurnsRunInOrderAndTheSkyTurnsToNightAndBack()
    {
        // alone, no one is dealt a role: the night goes from the Mafia's turn straight to the Assembly
        StartMenu();
        HostAndStart();
        game = GameObject.Find("Manager").GetComponent<InGameManager>();
        Next(Mafia);
        Next(Assembly);
        Restart();

        StartTen();
        SkyboxManager sky = game.SBM;
        // At 28 s currentTurn still reads None; by 30.5 s the Mafia turn is running with a Night
        // timer in its fifties.
        Host.Run(28);
        Assert.Equal(None, game.currentTurn);
        Host.Run(2.5f);
        Assert.Equal(Mafia, game.currentTurn);
        Assert.StartsWith("Night - 00:5", Text("HUD/GameHUD/Timer/Timer"));
        // Two seconds later the light must match the night colour and the skybox offset must be
        // 1.5 with setDay false; converting to Color32 compares bytes, so tiny float differences
        // do not count.
        Host.Run(2);
        Assert.Equal(sky.nightSceneLightColor, (Color32)sky.sceneLight.color);
        Assert.Equal(new Vector2(1.5f, 0), sky.skyboxMat.GetTextureOffset("_MainTex"));
        Assert.False(game.setDay);
        Next(Doctor);
        Next(Wizard);
        // Back at Assembly the same checks expect the day colour, offset 1 and setDay true; one
        // more Next shows the cycle restarting at Mafia.
        Next(Assembly);
        Host.Run(2);
        Assert.Equal(sky.daySceneLightColor, (Color32)sky.sceneLight.color);
        Assert.Equal(new Vector2(1, 0), sky.skyboxMat.GetTextureOffset("_MainTex"));
        Assert.True(game.setDay);
        Next(Mafia);
    }

    [Fact]
    public void J15_RolesAreDealtAndLShowsTheRoleReveal()
    {
        StartTenWithHost(PlayerRole.Mafia);
        // Ten players get 4 villagers, 3 mafia and one each of doctor, wizard and vengeful;
        // game.mafia must hold exactly the mafia players, compared after sorting by netId so that
        // list order does not matter.
        Assert.Equal(new[] { 4, 3, 1, 1, 1 }, new[] { PlayerRole.Villager, PlayerRole.Mafia, PlayerRole.Doctor, PlayerRole.Wizard, PlayerRole.Vengeful }.Select(r => Of(r).Length));
        Assert.Equal(Of(PlayerRole.Mafia).OrderBy(p => p.netIdentity.netId), game.mafia.OrderBy(p => p.netIdentity.netId));
        Assert.Equal(PlayerRole.Doctor, game.doctor.playerRole);
        Assert.Equal(PlayerRole.Wizard, game.wizard.playerRole);
        Assert.Equal(PlayerRole.Vengeful, game.vengeful.playerRole);
        Host.Run(1);

        // L opens the reveal for the host, who was dealt Mafia, so the text must be Mafia in red,
        // compared as Color32.
        Key(KeyCode.L);
        var role = Get<TextMeshProUGUI>("HUD/RoleRevealText(Clone)/Role");
        Assert.Equal("Mafia", role.text);
        Color32 colour = Color.red;
        Assert.Equal(colour, (Color32)role.color);
        Host.Frame();
        // the mafia player's own figure in the mafia set, then the nine others in their own outfits
        Transform[] lineup = Screen.Find("RoleReveal(Clone)/Lineup").transform.Cast<Transform>().ToArray();
        // The first figure wears the mafia set; the other nine must wear Hoodie and Jeans from the
        // outfit given in StartTen.
        Assert.True(lineup[0].Find("Suit Jacket(Clone)") && lineup[0].Find("Suit Pants(Clone)") && lineup[0].Find("Fedora(Clone)"));
        Assert.Equal(9, lineup.Count(c => c.Find("Hoodie(Clone)") && c.Find("Jeans(Clone)")));
        Assert.Equal(10, lineup.Length);
        // While the reveal plays, the scene lights, the player's camera and the game HUD are off
        // and the HUD canvas is an overlay; after 5 s the backdrop takes the role colour, and by
        // 6.1 s all of it is restored with the canvas back on the camera.
        Assert.False(GameObject.Find("Ambient").GetComponent<Light>().enabled);
        Assert.False(GameObject.Find("SunLight").GetComponent<Light>().enabled);
        Assert.False(host.cam.gameObject.activeSelf);
        Assert.False(Shown("HUD/GameHUD"));
        Assert.Equal(RenderMode.ScreenSpaceOverlay, Get<Canvas>("HUD").renderMode);
        Host.Run(5);
        Assert.Equal(colour, (Color32)Screen.Find("RoleReveal(Clone)/Backdrop").GetComponent<Renderer>().material.color);
        Host.Run(1.1f);
        Assert.False(Shown("RoleReveal(Clone)"));
        Assert.True(GameObject.Find("SunLight").GetComponent<Light>().enabled && host.cam.gameObject.activeSelf);
        Assert.True(Shown("HUD/GameHUD"));
        Assert.Equal(RenderMode.ScreenSpaceCamera, Get<Canvas>("HUD").renderMode);
    }

    [Fact]
    public void J16_PlayersVoteKillHealAndWatchThroughTheirButtons()
    {
        StartTen();
        // After P, each of the five action bodies must hold one button per player, with the
        // display names in game.players order.
        Key(KeyCode.P);
        foreach (GameObject body in new[] { game.voteBody, game.killBody, game.healBody, game.watchBody, game.takeDownBody })
            Assert.Equal(game.players.Select(p => p.DisplayName), body.transform.Cast<Transform>().Select(b => b.Find("Display Name").GetComponent<TextMeshProUGUI>().text));

        Next(Mafia);
        // victim is a non-host villager and kicked a non-host mafia member; one kill vote from
        // another mafia member is enough for the victim to be dead by the Wizard turn.
        PlayerController victim = Villager, kicked = Of(PlayerRole.Mafia).First(p => p != host);
        Of(PlayerRole.Mafia).First(p => p != kicked).CmdOnKill(victim);
        Next(Doctor);
        Next(Wizard);
        Assert.True(victim.isDead);
        Next(Assembly);
        // The button index is kicked's place in game.players, since the bodies list players in
        // that order as checked above.
        Click($"HUD/GameHUD/Actions/Vote/Body/PlayerButton(Clone)[{game.players.IndexOf(kicked)}]");
        Assert.Equal(new[] { host }, kicked.kickVotes);
        Host.Frame();
        Assert.False(Shown("HUD/GameHUD/Actions/Vote"));
        // Four more voters plus the host make five of ten, enough to kick: at the next Mafia turn
        // kicked must be deactivated and dead.
        foreach (PlayerController p in game.players.Where(p => p != host && p != kicked).Take(4)) p.CmdOnVote(kicked);
        Next(Mafia);
        Assert.False(kicked.gameObject.activeSelf);
        Assert.True(kicked.isDead);

        // Watching the kicked mafia player must show its name and Mafia role, and 0.1 s later a
        // figure in its own Plain Tee beside one in the Suit Jacket.
        host.CmdOnWatch(kicked);
        Assert.Equal(kicked.DisplayName, Text("HUD/WizardRevealText(Clone)/Username"));
        Assert.Equal("Mafia", Text("HUD/WizardRevealText(Clone)/Role"));
        Host.Run(0.1f);
        Assert.True(Shown("WizardWatch(Clone)/Player/Plain Tee(Clone)") && Shown("WizardWatch(Clone)/RolePlayer/Suit Jacket(Clone)"));
    }

    [Fact]
    public void J16_RulesKickNeedsHalfTheVotesHealSavesDeadDoctorAndWizardAreSkippedAndTheChoiceStillDies()
    {
        StartTen();
        // spared is a non-host villager; all three mafia target it and the doctor heals it, so it
        // survives and healedPlayer records it, and its four votes out of ten fall one short of
        // half.
        PlayerController[] mafia = Of(PlayerRole.Mafia);
        PlayerController spared = Villager;
        Next(Mafia);
        foreach (PlayerController m in mafia) m.CmdOnKill(spared);
        Next(Doctor);
        game.doctor.CmdOnHeal(spared);
        Next(Wizard);
        Assert.False(spared.isDead);
        Assert.Equal(spared, game.healedPlayer);
        Next(Assembly);
        foreach (PlayerController p in game.players.Where(p => p != spared).Take(4)) p.CmdOnVote(spared);
        Next(Mafia);
        Assert.True(spared.gameObject.activeSelf);

        // votes count in their own turn only
        mafia[0].CmdOnKill(game.wizard);
        // Two of the three mafia votes kill the wizard; with the wizard dead, Doctor is followed
        // directly by Assembly.
        mafia[1].CmdOnKill(game.wizard);
        Next(Doctor);
        Next(Assembly);
        Assert.True(game.wizard.isDead);
        Assert.False(spared.isDead);
        Next(Mafia);
        Assert.True(spared.gameObject.activeSelf);
        // With the doctor killed too, the night goes from Mafia straight to Assembly, and spared
        // is now killed since no heal is made.
        foreach (PlayerController m in mafia) m.CmdOnKill(game.doctor);
        Next(Doctor);
        Next(Assembly);
        Assert.True(game.doctor.isDead);
        Next(Mafia);
        foreach (PlayerController m in mafia) m.CmdOnKill(spared);
        Next(Assembly);
        Assert.True(spared.isDead);
    }

    [Fact]
    public void J17_VoteManagerActsOnTheTargetButNotOnThePlayerItself()
    {
        StartTen();
        // This is the host's own VoteManager: each action aimed at the host must have no effect,
        // while each aimed at the target must record one host vote, a save and a wizard reveal.
        VoteManager votes = host.GetComponent<VoteManager>();
        PlayerController target = Of(PlayerRole.Mafia).First(p => p != host);
        foreach (PlayerController p in new[] { host, target })
        {
            votes.CmdOnVote(p);
            votes.CmdOnKill(p);
            votes.CmdOnHeal(p);
            votes.CmdOnWatch(p);
            Assert.Equal(p != host, Shown("HUD/WizardRevealText(Clone)"));
        }
        Assert.Empty(host.kickVotes.Concat(host.killVotes));
        Assert.False(host.isSaved);
        Assert.Equal(new[] { host, host }, target.kickVotes.Concat(target.killVotes));
        Assert.True(target.isSaved);
        Assert.Equal("Mafia", Text("HUD/WizardRevealText(Clone)/Role"));

        // another player's vote through its VoteManager, and its kill through the manager, count as that player's
        PlayerController voter = Villager;
        voter.GetComponent<VoteManager>().CmdOnVote(target);
        // Calling game.CmdOnKill with the voter's connection records the voter, not the host.
        game.CmdOnKill(target, voter.connectionToClient);
        Assert.Equal(new[] { host, voter }, target.kickVotes);
        Assert.Equal(new[] { host, voter }, target.killVotes);
    }

    [Fact]
    public void J14_TheVengefulTurnFollowsTheWizardsOnceTheVengefulIsDeadAndOnlyOnce()
    {
        StartTen();
        Next(Mafia);
        // While the vengeful player is alive its take has no effect, and the night runs Mafia,
        // Doctor, Wizard, then Assembly.
        game.vengeful.CmdOnTake(Villager);
        Assert.False(Villager.isDead);
        Next(Doctor);
        Next(Wizard);
        Next(Assembly);
        Next(Mafia);
        // Once one mafia vote kills the vengeful player, a Vengeful turn follows the Wizard's;
        // there a take from a villager has no effect and only the vengeful player's take kills the
        // target.
        Of(PlayerRole.Mafia)[0].CmdOnKill(game.vengeful);
        Next(Doctor);
        Next(Wizard);
        Assert.True(game.vengeful.isDead);
        Next(Vengeful);
        PlayerController target = Of(PlayerRole.Mafia).First(p => p != host);
        Villager.CmdOnTake(target);
        Assert.False(target.isDead);
        game.vengeful.CmdOnTake(target);
        Assert.True(target.isDead);
        // The next night runs without a Vengeful turn, so it comes only once.
        Next(Assembly);
        Next(Mafia);
        Next(Doctor);
        Next(Wizard);
        Next(Assembly);
    }
}
