/*
 * Runs a networked mafia-style match on the server. Once ten players are listed, it splits them
 * into four plain villagers, three mafia and one each of wizard, doctor and vengeful. Timed phases
 * then chain as coroutines: a 30-second lobby countdown, then mafia, doctor, wizard, vengeful and
 * a morning assembly, then back to mafia. Each phase sets currentTurn, resets hasVoted and counts
 * roundTimer down once per second. Client commands broadcast vote, kill and heal marks onto the
 * target PlayerController, and each phase reads those marks when its timer hits zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.PlayerLoop;

public class InGameManager : NetworkBehaviour
{
    [Header("Refrences")]
    private DiscordScript Discord;
    private NetworkManagerMafia NM;

    [SerializeField] public SkyboxManager SBM;

    [Header ("Singleton")]
    public static InGameManager instance;

    [Header("Turns")]
    [SyncVar]
    public Turn currentTurn = Turn.None;
    [SyncVar]
    public bool vengenceServed = false;
    [SyncVar]
    public bool gameStarted = false;

    [Header("Skybox")]
    [SyncVar(hook = nameof(OnSetDayChanged))]
    public bool setDay = true;

    [Header("Data")]
    [SyncVar]
    public float meetingTime = 120;

    [Header("Players")]
    [SyncVar (hook = nameof(OnPlayerAdded))]
    public List<PlayerController> players = new List<PlayerController>();
    /// <summary>
    /// Update adds and removes players here to match their isDead flags; StartMorning uses its
    /// count for the kick threshold.
    /// </summary>
    public SyncList<PlayerController> remainingPlayers = new SyncList<PlayerController>();
    /// <summary>
    /// Living mafia only; StartMafia uses its count to decide how many kill votes a target needs.
    /// </summary>
    public SyncList<PlayerController> remainingMafia = new SyncList<PlayerController>();

    [Header("Roles")]
    [SyncVar(hook = nameof(OnVengefulChanged))]
    public PlayerController vengeful;
    [SyncVar(hook = nameof(OnDoctorChanged))]
    public PlayerController doctor;
    [SyncVar(hook = nameof(OnWizardChanged))]
    public PlayerController wizard;
    /// <summary>
    /// Starts with all ten players; after AssignRoles it holds only the four who stay plain
    /// villagers.
    /// </summary>
    public SyncList<PlayerController> villgers = new SyncList<PlayerController>();
    /// <summary>
    /// AssignRoles fills this with six drawn players, moves three of them on to mafia, and gives
    /// the last three the special roles.
    /// </summary>
    public SyncList<PlayerController> selected = new SyncList<PlayerController>();
    public SyncList<PlayerController> mafia = new SyncList<PlayerController>();

    [Header ("UI")]
    [SerializeField] public GameObject pausePanel;
    [SerializeField] public GameObject votePanel;
    [SerializeField] public GameObject killPanel;
    [SerializeField] public GameObject watchPanel;
    [SerializeField] public GameObject healPanel;
    [SerializeField] public GameObject takeDownPanel;
    [SerializeField] public GameObject voteBody;
    [SerializeField] public GameObject killBody;
    [SerializeField] public GameObject watchBody;
    [SerializeField] public GameObject healBody;
    [SerializeField] public GameObject takeDownBody;
    [SerializeField] public GameObject playerUIButton;


    [SyncVar]
    public float roundTimer = 30;
    [SyncVar]
    public int turnTimeElapsed = 0;

    public PlayerController myPlayer;

    [SyncVar]
    public PlayerController healedPlayer;


    private void Awake()
    {
        instance = this;
    }

    private void LateUpdate()
    {
        // Pressing T skips the rest of the current phase, because the countdown loops exit as soon
        // as roundTimer is no longer above zero.
        if (Input.GetKeyDown("t"))
        {
            roundTimer = 0;
        }
    }

    [Server]
    IEnumerator Start()
    {
        StartCoroutine(turnTimer());

        CmdStartRounds();

        yield return new WaitUntil(() => players.Count == 10);

        if (isServer)
        {
            // The Contains checks stop a player from being listed twice if it is already present.
            for (int i = 0; i < players.Count; i++)
            {
                if (!villgers.Contains(players[i]))
                {
                    villgers.Add(players[i]);
                }
                if (!remainingPlayers.Contains(players[i]))
                {
                    remainingPlayers.Add(players[i]);
                }
            }

            // This must run after the loop, because AssignRoles draws its picks from villgers.
            AssignRoles();
        }
    }

    [Server]
    private void Update()
    {
        if (isServer)
        {
            // For example, four connections and four listed players start the game; while the
            // counts differ, the method returns before changing either list.
            if (players.Count == NetworkServer.connections.Count)
            {
                gameStarted = true;
            }

            if (!gameStarted)
            {
                return;
            }

            for (int i = 0; i < players.Count; i++)
            {
                // Both directions are handled: a dead player is removed, and a player whose isDead
                // turns false again is re-added.
                if (remainingPlayers.Contains(players[i]) && players[i].isDead)
                {
                    remainingPlayers.Remove(players[i]);
                }
                else if (!remainingPlayers.Contains(players[i]) && !players[i].isDead)
                {
                    remainingPlayers.Add(players[i]);
                }
            }

            // Only members of mafia are checked, so this loop does nothing before AssignRoles
            // fills that list.
            for (int i = 0; i < mafia.Count; i++)
            {
                if (remainingMafia.Contains(mafia[i]) && mafia[i].isDead)
                {
                    remainingMafia.Remove(mafia[i]);
                }
                else if (!remainingMafia.Contains(mafia[i]) && !mafia[i].isDead)
                {
                    remainingMafia.Add(mafia[i]);
                }
            }
        }

        // This logs on every frame, on any instance, whether or not the game has started.
        Debug.Log(remainingPlayers.Count);
    }

    IEnumerator turnTimer()
    {
        while (true)
        {
                turnTimeElapsed = turnTimeElapsed + 1;

            yield return new WaitForSeconds(1);
        }
    }

    [Server]
    public void AssignRoles()
    {        
        for (int i = 0; i < 6; i++)
        {
            // Each draw repeats until it finds a villager not yet in selected. Picked players are
            // also removed from villgers, so the first draw normally stands.
            int randIndex1 = -1;
            while (randIndex1 == -1)
            {
                randIndex1 = Random.Range(0, villgers.Count);
                if (selected.Contains(villgers[randIndex1]))
                {
                    randIndex1 = -1;
                }
            }
            if (!selected.Contains(villgers[randIndex1]))
            {
                selected.Add(villgers[randIndex1]);
                villgers.Remove(villgers[randIndex1]);
            }
        }

        // Same draw-and-move pattern, taking three players out of selected and into mafia.
        for (int i = 0; i < 3; i++)
        {
            int randIndex1 = -1;
            while (randIndex1 == -1)
            {
                randIndex1 = Random.Range(0, selected.Count);

                if (mafia.Contains(selected[randIndex1]))
                {
                    randIndex1 = -1;
                }
            }
            if (!mafia.Contains(selected[randIndex1]))
            {
                mafia.Add(selected[randIndex1]);
                selected.Remove(selected[randIndex1]);
            }
        }

        int wizardIndex = Random.Range(0, selected.Count);
        wizard = selected[wizardIndex];

        int doctorIndex = 0;
        // With three left in selected, wizardIndex is at most 2, so the "<= 3" test is always
        // true. The loop only redraws while the doctor would share the wizard's index; for
        // example, wizardIndex 0 forces redraws until 1 or 2 comes up.
        while (doctorIndex == wizardIndex && wizardIndex <= 3)
        {
            doctorIndex = Random.Range(0, selected.Count);
        }

        doctor = selected[doctorIndex];

        int vengefulIndex = 0;
        // This loop redraws until the index differs from both the doctor's and the wizard's, so
        // the three special roles land on three different players.
        while ((vengefulIndex == doctorIndex && wizardIndex <= 3) || (vengefulIndex == wizardIndex && wizardIndex <= 3))
        {
            vengefulIndex = Random.Range(0, selected.Count);
        }

        vengeful = selected[vengefulIndex];


        for (int i = 0; i < villgers.Count; i++)
        {
            villgers[i].playerRole = PlayerRole.Villager;
        }
        for (int i = 0; i < mafia.Count; i++)
        {
            mafia[i].playerRole = PlayerRole.Mafia;
        }

        // The special roles are set after the group loops, so these three keep their own role
        // rather than being marked as villagers.
        doctor.playerRole = PlayerRole.Doctor;
        wizard.playerRole = PlayerRole.Wizard;
        vengeful.playerRole = PlayerRole.Vengeful;

        // Seeds the living-mafia list so the first mafia vote threshold counts all three, even
        // before Update runs.
        for (int i = 0; i < mafia.Count; i++)
        {
            if (!remainingMafia.Contains(mafia[i]))
            {
                remainingMafia.Add(mafia[i]);
            }
        }
    }

    [ClientRpc]
    void RpcSetButtonParent(GameObject obj, GameObject parent)
    {
        obj.transform.parent = parent.transform;
    }

    public void OnEnable()
    {
        // Without a network manager, the scene switches to the main menu and the presence update
        // below is skipped.
        NM = FindObjectOfType<NetworkManagerMafia>();

        if (NM == null)
        {
            SceneManager.LoadScene("MainMenu");
            return;
        }

        Discord = FindObjectOfType<DiscordScript>();

        if (Discord.EnabledDiscord)
        {
            // Remove(0, 10) drops the first ten characters of the scene name, so a name shorter
            // than ten characters throws ArgumentOutOfRangeException.
            Discord.State = "Map: " + SceneManager.GetActiveScene().name.Remove(0, 10);
            Discord.Details = "In a match";
            Discord.TimestampsType = DiscordScript.StampType.Elapsed;
            Discord.UpdateRPC();
        }
    }

    /// <summary>
    /// For each player, makes five copies of the button prefab, one in each action panel body, and
    /// labels them with that player's name. It then spawns them and sends their identities to every
    /// client.
    /// </summary>
    public void AddButtons()
    {
        for (int i = 0; i < players.Count; i++)
        {
            // The manager is found by the object name "Manager" on every pass, instead of using
            // this instance.
            InGameManager manager = GameObject.Find("Manager").GetComponent<InGameManager>();
            GameObject vote = Instantiate(manager.playerUIButton, manager.voteBody.transform);
            GameObject kill = Instantiate(manager.playerUIButton, manager.killBody.transform);
            GameObject watch = Instantiate(manager.playerUIButton, manager.watchBody.transform);
            GameObject heal = Instantiate(manager.playerUIButton, manager.healBody.transform);
            GameObject take = Instantiate(manager.playerUIButton, manager.takeDownBody.transform);
            PlayerController player = players[i];

            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // panel body, instead of keeping its world placement.
            vote.transform.SetParent(manager.voteBody.transform, false);
            kill.transform.SetParent(manager.killBody.transform, false);
            watch.transform.SetParent(manager.watchBody.transform, false);
            heal.transform.SetParent(manager.healBody.transform, false);
            take.transform.SetParent(manager.takeDownBody.transform, false);

            vote.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().text = players[i].DisplayName;
            kill.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().text = players[i].DisplayName;
            watch.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().text = players[i].DisplayName;
            heal.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().text = players[i].DisplayName;
            take.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().text = players[i].DisplayName;


            // Spawning creates each button on the clients. The RPC then places and labels those
            // copies using the same panel bodies.
            NetworkServer.Spawn(vote);
            NetworkServer.Spawn(kill);
            NetworkServer.Spawn(watch);
            NetworkServer.Spawn(heal);
            NetworkServer.Spawn(take);

            RpcAddButtons(player.netIdentity, vote.GetComponent<NetworkIdentity>(), kill.GetComponent<NetworkIdentity>(), watch.GetComponent<NetworkIdentity>(), heal.GetComponent<NetworkIdentity>(), take.GetComponent<NetworkIdentity>());
        }
    }

    [ClientRpc]
    void RpcAddButtons(NetworkIdentity player, NetworkIdentity _vote, NetworkIdentity _kill, NetworkIdentity _watch, NetworkIdentity _heal, NetworkIdentity _take)
    {
        InGameManager manager = GameObject.Find("Manager").GetComponent<InGameManager>();

        _vote.transform.SetParent(manager.voteBody.transform, false);
        _kill.transform.SetParent(manager.killBody.transform, false);
        _watch.transform.SetParent(manager.watchBody.transform, false);
        _heal.transform.SetParent(manager.healBody.transform, false);
        _take.transform.SetParent(manager.takeDownBody.transform, false);

        _vote.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().text = player.GetComponent<PlayerController>().DisplayName;
        _kill.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().text = player.GetComponent<PlayerController>().DisplayName;
        _watch.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().text = player.GetComponent<PlayerController>().DisplayName;
        _heal.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().text = player.GetComponent<PlayerController>().DisplayName;
        _take.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().text = player.GetComponent<PlayerController>().DisplayName;
    }

    public void OnPlayerAdded(List<PlayerController> oldPlayers, List<PlayerController> newPlayers)
    {
        // RemoveAll uses Unity's object-to-bool conversion, so both null entries and controllers
        // whose objects were destroyed are dropped.
        players = newPlayers;

        players.RemoveAll(x => !x);
    }

    public void OnVengefulChanged(PlayerController oldPlayer, PlayerController newPlayer)
    {
        vengeful = newPlayer;
    }

    public void OnDoctorChanged(PlayerController oldPlayer, PlayerController newPlayer)
    {
        doctor = newPlayer;
    }

    public void OnWizardChanged(PlayerController oldPlayer, PlayerController newPlayer)
    {
        wizard = newPlayer;
    }

    public void OnSetDayChanged(bool oldValue, bool newValue)
    {
        SBM.setDay = newValue;
    }

    [Command(requiresAuthority = false)]
    public void CmdOnVote(PlayerController player, NetworkConnectionToClient sender = null)
    {
        PlayerController myPlayer = sender.identity.GetComponent<NetworkGamePlayer>().player;
        if (player == myPlayer) { return; }
        RpcOnVote(player.netIdentity, myPlayer.netIdentity);
    }

    [ClientRpc]
    public void RpcOnVote(NetworkIdentity playerIdentity, NetworkIdentity myIdentity)
    {
        // Adds the voter to the target's kickVotes on each client; StartMorning counts these
        // entries.
        playerIdentity.GetComponent<PlayerController>().kickVotes.Add(myIdentity.GetComponent<PlayerController>());

        Debug.Log("Stark ass red");
    }

    [Command(requiresAuthority = false)]
    public void CmdOnKill(PlayerController player, NetworkConnectionToClient sender = null)
    {
        PlayerController myPlayer = sender.identity.GetComponent<NetworkGamePlayer>().player;
        if (player == myPlayer) { return; }
        RpcOnKill(player.netIdentity, myPlayer.netIdentity);
    }

    [ClientRpc]
    public void RpcOnKill(NetworkIdentity playerIdentity, NetworkIdentity myIdentity)
    {
        playerIdentity.GetComponent<PlayerController>().killVotes.Add(myIdentity.GetComponent<PlayerController>());
    }

    [Command(requiresAuthority = false)]
    public void CmdOnHeal(PlayerController player, NetworkConnectionToClient sender = null)
    {
        PlayerController myPlayer = sender.identity.GetComponent<NetworkGamePlayer>().player;
        if (player == myPlayer) { return; }
        RpcOnHeal(player.netIdentity, myPlayer.netIdentity);
    }

    [ClientRpc]
    public void RpcOnHeal(NetworkIdentity playerIdentity, NetworkIdentity myIdentity)
    {
        playerIdentity.GetComponent<PlayerController>().isSaved = true;
    }

    [Command(requiresAuthority = false)]
    public void CmdOnWatch(PlayerController player, NetworkConnectionToClient sender = null)
    {
        PlayerController myPlayer = sender.identity.GetComponent<NetworkGamePlayer>().player;
        if (player == myPlayer) { return; }
        myPlayer.RpcTellRole(player.playerRole, player.DisplayName);
    }

    [ClientRpc]
    public void RpcOnWatch(NetworkIdentity playerIdentity, NetworkIdentity myIdentity)
    {
        myIdentity.GetComponent<PlayerController>().RpcTellRole(playerIdentity.GetComponent<PlayerController>().playerRole,
            playerIdentity.GetComponent<PlayerController>().DisplayName);
    }

    /// <summary>
    /// A plain method despite its name; it only starts the lobby countdown coroutine on this
    /// object.
    /// </summary>
    void CmdStartRounds()
    {
        StartCoroutine(StartGame());
    }

    /// <summary>
    /// A 30-second countdown with no active turn, then it hands off to the mafia phase, so the
    /// first cycle skips the morning assembly.
    /// </summary>
    IEnumerator StartGame()
    {
        foreach (PlayerController player in players)
        {
            player.hasVoted = false;
        }

        roundTimer = 30;

        currentTurn = Turn.None;

        while (roundTimer > 0)
        {
            roundTimer = roundTimer - 1;
            yield return new WaitForSeconds(1);
        }

        setDay = true;

        StartCoroutine(StartMafia());
    }

    /// <summary>
    /// Clears everyone's kick votes, runs a 60-second assembly, then kicks the most-voted player if
    /// enough living players voted.
    /// </summary>
    IEnumerator StartMorning()
    {
        foreach (PlayerController player in players)
        {
            player.hasVoted = false;
            player.kickVotes.Clear();
        }

        currentTurn = Turn.Assembly;

        setDay = true;

        yield return new WaitForSeconds(0);

        roundTimer = 60;

        while (roundTimer > 0)
        {
            roundTimer = roundTimer - 1;
            yield return new WaitForSeconds(1);
        }

        PlayerController playerKicked = null;
        int MostVotes = 0;

        // The strict greater-than means ties keep the earlier player in list order; for example,
        // with two players at three votes, the first is the candidate.
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].kickVotes.Count > MostVotes)
            {
                MostVotes = players[i].kickVotes.Count;
                playerKicked = players[i];
            }
        }
        

        // Integer division sets the bar: ten living players need 5 votes and seven need 3 (7 / 2 =
        // 3). A candidate always has at least one vote.
        if (playerKicked != null && MostVotes >= remainingPlayers.Count / 2)
        {
            // The kill is broadcast before the object is deactivated here.
            playerKicked.RpcKill();
            playerKicked.gameObject.SetActive(false);
        }

        StartCoroutine(StartMafia());
    }

    /// <summary>
    /// Clears kill votes, sets night, and gives the mafia 60 seconds to vote.
    /// </summary>
    IEnumerator StartMafia()
    {
        foreach (PlayerController player in players)
        {
            player.hasVoted = false;
            player.killVotes.Clear();
        }

        currentTurn = Turn.Mafia;

        setDay = false;

        yield return new WaitForSeconds(0);

        roundTimer = 60;

        while (roundTimer > 0)
        {
            roundTimer = roundTimer - 1;
            yield return new WaitForSeconds(1);
        }

        PlayerController playerKilled = null;
        int MostKillVotes = 0;

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].killVotes.Count > MostKillVotes)
            {
                MostKillVotes = players[i].killVotes.Count;
                playerKilled = players[i];
            }
        }

        // With three living mafia, 3 / 2 = 1, so one vote is enough, and two mafia also need just
        // one. The target is only marked as chosen, so the doctor phase can still save it.
        if (playerKilled != null && MostKillVotes >= remainingMafia.Count / 2)
        {
            playerKilled.isChoosen = true;
        }

        StartCoroutine(StartDoctor());
    }

    IEnumerator StartDoctor()
    {
        foreach (PlayerController player in players)
        {
            player.hasVoted = false;
        }

        // With no living doctor, every chosen player is killed at once, and the doctor turn and
        // its timer are skipped.
        if (doctor == null || doctor.isDead)
        {
            foreach (PlayerController player in players)
            {
                if (player.isChoosen)
                {
                    player.RpcKill();
                }
            }
            StartCoroutine(StartWizard());
        }
        else
        {
            currentTurn = Turn.Doctor;

            yield return new WaitForSeconds(0);

            roundTimer = 60;

            while (roundTimer > 0)
            {
                roundTimer = roundTimer - 1;
                yield return new WaitForSeconds(1);
            }

            // A chosen and saved player survives and is recorded as healed. A chosen and unsaved
            // player is killed. A saved but unchosen player is only recorded. isSaved is cleared
            // in the first and last cases.
            foreach (PlayerController player in players)
            {
                if (player.isChoosen && player.isSaved)
                {
                    player.isChoosen = false;
                    healedPlayer = player;
                    player.isSaved = false;
                }
                else if (player.isChoosen && !player.isSaved)
                {
                    player.RpcKill();
                }
                else if (player.isSaved)
                {
                    healedPlayer = player;
                    player.isSaved = false;
                }
            }

            StartCoroutine(StartWizard());
        }
    }

    /// <summary>
    /// The wizard turn is only a timed window; this coroutine reads no result from it before moving
    /// on.
    /// </summary>
    IEnumerator StartWizard()
    {
        foreach (PlayerController player in players)
        {
            player.hasVoted = false;
        }

        if (wizard == null || wizard.isDead)
        {
            StartCoroutine(StartVengeful());
        }
        else
        {
            currentTurn = Turn.Wizard;

            yield return new WaitForSeconds(0);

            roundTimer = 60;

            while (roundTimer > 0)
            {
                roundTimer = roundTimer - 1;
                yield return new WaitForSeconds(1);
            }

            StartCoroutine(StartVengeful());
        }
    }

    IEnumerator StartVengeful()
    {
        foreach (PlayerController player in players)
        {
            player.hasVoted = false;
        }

        // The vengeful turn runs only when that player exists, is already dead, and has not had
        // the turn yet; otherwise the chain goes straight to morning.
        if (vengeful == null || !vengeful.isDead || vengenceServed)
        {
            StartCoroutine(StartMorning());
        }
        else
        {
            currentTurn = Turn.Vengeful;

            yield return new WaitForSeconds(0);

            roundTimer = 60;

            while (roundTimer > 0)
            {
                roundTimer = roundTimer - 1;
                yield return new WaitForSeconds(1);
            }

            // This is set only after the full countdown, so skipping the vengeful turn for any
            // reason leaves it unserved.
            vengenceServed = true;

            StartCoroutine(StartMorning());
        }

    }

    /// <summary>
    /// The order of values matters only for defaults: Assembly is zero, and None is listed last.
    /// </summary>
    public enum Turn
    {
        Assembly,
        Mafia,
        Doctor,
        Wizard,
        Vengeful,
        None
    }
}
