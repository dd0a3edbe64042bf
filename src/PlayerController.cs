/*
 * Networked player component (Mirror) that runs local movement, animation and HUD for the owning
 * client and sends that player's day and night actions to the server as commands. When the client
 * starts, the owning instance asks the server to link it to its NetworkGamePlayer and to the
 * scene's InGameManager. The SyncVar hooks then copy the display name across and register the
 * player in the manager's players list. On the owner, Update drives HUD panels from the manager's
 * turn and timer, and FixedUpdate moves the rigidbody. Buttons built by AddButtons send CmdOnVote,
 * CmdOnKill, CmdOnHeal, CmdOnTake or CmdOnWatch, and the server's hasVoted flag then makes
 * HandleUI hide every action panel.
 */
using System.Security.Cryptography.X509Certificates;
using System;
using System.Threading;
using System.Diagnostics.Contracts;
using TMPro;
using UnityEngine;
using Mirror;
using UnityEngine.Rendering;
using UnityEngine.UI;

/// <summary>
/// One instance exists per player object on every peer; most per-frame work runs only where
/// hasAuthority is true, so remote copies only mirror synced state.
/// </summary>
public class PlayerController : NetworkBehaviour
{
    /// <summary>
    /// Assigned on the server by CmdSetGamePlayer; its hook runs on clients and asks the server to
    /// copy that NetworkGamePlayer's displayName into DisplayName.
    /// </summary>
    [Header("Refrences")]
    [SyncVar(hook = nameof(OnGamePlayerChanged))]
    public NetworkGamePlayer gamePlayer = null;

    [SerializeField] private Animator playerAnimator = null;
    /// <summary>
    /// Owner copies are dynamic, and Move switches them to kinematic while idle; remote copies are
    /// kinematic, so this client's physics never pushes them.
    /// </summary>
    [SerializeField] private Rigidbody rb = null;

    [Header("Ground Detection")]
    [SerializeField] private Transform groundCheck = null;
    /// <summary>
    /// Only colliders on these layers count as ground for the sphere check in Update.
    /// </summary>
    [SerializeField] private LayerMask groundLayer;

    [Header("Camera")]
    [SerializeField] public Transform cam = null;

    [Header("Spawn")]
    [SerializeField] private Transform homePos = null;

    [Header("Collision Blocker")]
    public CapsuleCollider characterCollision;
    public CapsuleCollider characterCollisionBlocker;

    [Header("Other")]
    public GameObject vote = null;
    public GameObject kill = null;
    public GameObject watch = null;
    public GameObject heal = null;
    public GameObject take = null;

    /// <summary>
    /// Read to pick this player's night panel in HandleUI, to colour Mafia names red in AddButtons,
    /// and by CmdOnKill to refuse Mafia targets.
    /// </summary>
    [SyncVar]
    public PlayerRole playerRole;

    /// <summary>
    /// Written through CmdSetDisplayName; the hook also renames the GameObject so it shows the same
    /// name.
    /// </summary>
    [SyncVar(hook = nameof(OnDisplayNameChanged))]
    public string DisplayName;

    /// <summary>
    /// speed is the current speed, eased each physics step toward walkSpeed or walkSpeed *
    /// runSpeedMultiplyer (400 * 1.8 = 720 while sprinting).
    /// </summary>
    [Header("Movement")]
    [SerializeField] private float speed = 400.0f;
    [SerializeField] private float walkSpeed = 400.0f; //Players Speed
    [SerializeField] private float runSpeedMultiplyer = 1.8f; //Players sprint Multiplyer For walkSpeed
    /// <summary>
    /// Lerp factor per physics step is acceleration * fixedDeltaTime; with the default 0.02 s step
    /// that is 0.3, so the first sprint step goes 400 + 0.3 * (720 - 400) = 496.
    /// </summary>
    [SerializeField] private float acceleration = 15f;
    [SerializeField] private float jumpForce = 300.0f;
    /// <summary>
    /// Radius of the sphere tested at groundCheck; a larger value reports ground from further away.
    /// </summary>
    [SerializeField] private float groundDistance = 0.2f;
    private Vector2 inputAxis;

    /// <summary>
    /// Each accepted CmdOnVote or CmdOnKill appends the caller to the target's list on the server;
    /// nothing in this class removes entries.
    /// </summary>
    public SyncList<PlayerController> kickVotes = new SyncList<PlayerController>();
    public SyncList<PlayerController> killVotes = new SyncList<PlayerController>();

    /// <summary>
    /// Set to true by RpcKill on every client that receives it.
    /// </summary>
    [SyncVar]
    public bool isDead = false;
    [SyncVar]
    public bool isChoosen = false;
    /// <summary>
    /// Set by CmdOnHeal on the chosen target.
    /// </summary>
    [SyncVar]
    public bool isSaved = false;
    [SyncVar]
    public bool wasHealed = false;
    [SyncVar]
    public bool isAsleep = false;
    /// <summary>
    /// Recomputed every frame on the owning client from the ground sphere; gates jumping, sprinting
    /// and the landing effect.
    /// </summary>
    [SyncVar]
    public bool isGrounded = true;
    /// <summary>
    /// Set by every accepted action command; while true, HandleUI hides all action panels and locks
    /// the cursor.
    /// </summary>
    [SyncVar]
    public bool hasVoted = false;
    private bool isRunning = false;
    private bool isLanding = false;
    /// <summary>
    /// Cleared whenever airborne, so Update plays the landing effects once on the first grounded
    /// frame after a fall.
    /// </summary>
    private bool landed = false;

    public bool IsRunning
    {
        get => isRunning;
        set => isRunning = value;
    }

    public bool IsLanding
    {
        get => isLanding;
        set => isLanding = value;
    }
    /// <summary>
    /// Raw axes from the last physics step, each in -1..1.
    /// </summary>
    public Vector2 InputAxis => inputAxis;

    private Transform houseSpawnPoint;

    private Vector3 velocity;

    /// <summary>
    /// Both are looked up by name in Start only on the owner, so HandleUI, ShowRole and RpcTellRole
    /// need the owning instance.
    /// </summary>
    public GameObject gameHud = null;
    public GameObject hud = null;

    /// <summary>
    /// Toggled by Pause; HandleUI mirrors it onto the pause panel and Rotate stops following the
    /// camera while it is true.
    /// </summary>
    public bool isPaused = false;

    private bool buttonsAdded = false;

    [Header("UI Prefabs")]
    public GameObject roleRevealText = null;
    public GameObject mafiaTextKill = null;
    public GameObject vengencetakentext = null;
    public GameObject assemblyKickText = null;
    public GameObject doctorHealedText = null;
    public GameObject wizardRevealText = null;

    [Header("Cutscenes")]
    [SerializeField] private GameObject mafiaReveal = null;
    [SerializeField] private GameObject doctorReveal = null;
    [SerializeField] private GameObject wizardReveal = null;
    [SerializeField] private GameObject roleReveal = null;
    [SerializeField] private GameObject vengefulReveal = null;
    [SerializeField] private GameObject villagerReveal = null;
    [SerializeField] private GameObject wizardWatchCutscene = null;

    /// <summary>
    /// Set on the server by CmdSetGameManager; the hook adds this player to the manager's players
    /// list on each client.
    /// </summary>
    [SyncVar(hook = nameof(OnGameManagerSet))]
    public InGameManager gameManager = null;

    [SyncVar]
    private PlayerController myPlayer;
    /// <summary>
    /// Set by Jump and cleared on the next landing.
    /// </summary>
    public bool isJumping = false;

    public override void OnStartAuthority()
    {
        // Turns off contacts between this character's own two capsules, so physics never resolves
        // a collision between them.
        Physics.IgnoreCollision(characterCollision, characterCollisionBlocker, true);

    }
    public override void OnStartClient()
    {
        // The owner's model goes on layer 10 and every remote copy on layer 6, including all child
        // objects.
        if (hasAuthority)
            SetLayerRecursively(playerAnimator.gameObject, 10);
        else
            SetLayerRecursively(playerAnimator.gameObject, 6);

        // Only the owner continues, since the commands below are sent from the object the client
        // has authority over.
        if (!hasAuthority) { return; }

        // The connection's identity is this client's player object; its NetworkGamePlayer is sent
        // to the server, which sets gamePlayer and starts the display name chain through the hook.
        CmdSetGamePlayer(NetworkClient.connection.identity.gameObject.GetComponent<NetworkGamePlayer>());
        // Needs a scene object named Manager with an InGameManager; without it this line throws
        // and the manager is never linked.
        CmdSetGameManager(GameObject.Find("Manager").GetComponent<InGameManager>());
        myPlayer = this;
    }

    /// <summary>
    /// Repeats the layer split from OnStartClient and also sets body physics and HUD references
    /// once the object is live.
    /// </summary>
    void Start()
    {
        if (hasAuthority)
        {
            SetLayerRecursively(playerAnimator.gameObject, 10);
            rb.isKinematic = false;
            // These paths must exist in the scene; HandleUI reads gameHud every frame and would
            // throw if it were null.
            hud = GameObject.Find("HUD");
            gameHud = GameObject.Find("HUD/GameHUD");
            // Hands this player back to the pause menu and the manager so they can reach the local
            // player directly.
            hud.GetComponentInChildren<PauseMenuHandler>().myPlayer = this;
            GameObject.Find("Manager").GetComponent<InGameManager>().myPlayer = this;
        }
        else
        {
            SetLayerRecursively(playerAnimator.gameObject, 6);
            rb.isKinematic = true;
        }
    }

    /// <summary>
    /// Shows this client's own role: a text overlay under the HUD, the game HUD hidden, a fade, and
    /// a cutscene object tied back to this player.
    /// </summary>
    public void ShowRole()
    {

        TextMeshProUGUI roleRevealTextComp = Instantiate(roleRevealText, GameObject.Find("HUD").transform).transform.Find("Role").GetComponent<TextMeshProUGUI>();
        gameHud.SetActive(false);
        GameObject.Find("HUD/Fade").GetComponent<Animator>().Play("Fade In");
        // The cutscene is spawned at a fixed far-off point, 10000 on each axis.
        GameObject instanceReveal = Instantiate(roleReveal, new Vector3(10000.0f, 10000.0f, 10000.0f), Quaternion.identity);
        instanceReveal.GetComponent<RevealScenes>().myPlayer = this;
        instanceReveal.GetComponent<RoleRevealScene>().myPlayer = this;
        // Text and cutscene backdrop get the same colour per role; a role outside these five keeps
        // the prefab's defaults.
        roleRevealTextComp.text = playerRole.ToString();
        if (playerRole == PlayerRole.Mafia)
        {
            roleRevealTextComp.color = Color.red;
            instanceReveal.GetComponent<RevealScenes>().targetBackdropColor = Color.red;

        }
        else if (playerRole == PlayerRole.Doctor)
        {
            roleRevealTextComp.color = new Color32(138, 202, 231, 255);
            instanceReveal.GetComponent<RevealScenes>().targetBackdropColor = new Color32(138, 202, 231, 255);
        }
        else if (playerRole == PlayerRole.Vengeful)
        {
            roleRevealTextComp.color = new Color32(9, 79, 28, 255);
            instanceReveal.GetComponent<RevealScenes>().targetBackdropColor = new Color32(9, 79, 28, 255);
        }
        else if (playerRole == PlayerRole.Wizard)
        {
            roleRevealTextComp.color = new Color32(162, 70, 227, 255);
            instanceReveal.GetComponent<RevealScenes>().targetBackdropColor = new Color32(162, 70, 227, 255);
        }
        else if (playerRole == PlayerRole.Villager)
        {
            roleRevealTextComp.color = new Color32(152, 235, 96, 255);
            instanceReveal.GetComponent<RevealScenes>().targetBackdropColor = new Color32(152, 235, 96, 255);
        }
    }
    /// <summary>
    /// Depth-first walk that sets the layer on the object and every descendant; recursion depth
    /// equals the hierarchy depth.
    /// </summary>
    public static void SetLayerRecursively(GameObject obj, int layer)
    {
        obj.layer = layer;
        foreach (Transform child in obj.transform)
            SetLayerRecursively(child.gameObject, layer);
    }

    /// <summary>
    /// Runs on the server; it sets both the synced link and the NetworkGamePlayer's back-reference
    /// to this controller.
    /// </summary>
    [Command]
    public void CmdSetGamePlayer(NetworkGamePlayer player)
    {
        gamePlayer = player;
        gamePlayer.player = this;
    }

    /// <summary>
    /// SyncVar hook on clients. A null newPlayer would throw at the displayName read.
    /// </summary>
    public void OnGamePlayerChanged(NetworkGamePlayer oldPlayer, NetworkGamePlayer newPlayer)
    {

        gamePlayer = newPlayer;
        CmdSetDisplayName(newPlayer.displayName);
    }

    [Command]
    public void CmdSetGameManager(InGameManager manager)
    {
        gameManager = manager;
    }

    /// <summary>
    /// Builds one button per entry in manager.players in each of the five panels, so five buttons
    /// per player. Each call adds a new set without clearing earlier ones, so a second call lists
    /// every player twice.
    /// </summary>
    public void AddButtons()
    {
        InGameManager manager = GameObject.Find("Manager").GetComponent<InGameManager>();
        VoteManager voteManager = GetComponent<VoteManager>();

        for (int i = 0; i < manager.players.Count; i++)
        {

            GameObject voteButton = Instantiate(manager.playerUIButton, manager.voteBody.transform);
            GameObject killButton = Instantiate(manager.playerUIButton, manager.killBody.transform);
            GameObject watchButton = Instantiate(manager.playerUIButton, manager.watchBody.transform);
            GameObject healButton = Instantiate(manager.playerUIButton, manager.healBody.transform);
            GameObject takeDownButton = Instantiate(manager.playerUIButton, manager.takeDownBody.transform);


            // Declared inside the loop, so each click handler captures its own player rather than
            // the last value of i.
            PlayerController player = manager.players[i];

            // worldPositionStays false keeps the prefab's local layout values relative to the
            // panel body instead of preserving world position.
            voteButton.transform.SetParent(manager.voteBody.transform, false);
            killButton.transform.SetParent(manager.killBody.transform, false);
            watchButton.transform.SetParent(manager.watchBody.transform, false);
            healButton.transform.SetParent(manager.healBody.transform, false);
            takeDownButton.transform.SetParent(manager.takeDownBody.transform, false);

            // The button prefab must have a child named "Display Name" with a TextMeshProUGUI, or
            // this line throws.
            voteButton.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().text = player.DisplayName;
            killButton.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().text = player.DisplayName;
            watchButton.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().text = player.DisplayName; ;
            healButton.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().text = player.DisplayName;
            takeDownButton.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().text = player.DisplayName;
            // Mafia names are shown in red on every panel, whatever the local player's own role.
            if (manager.players[i].playerRole == PlayerRole.Mafia)
            {
                voteButton.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().color = Color.red;
                killButton.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().color = Color.red;
                watchButton.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().color = Color.red;
                healButton.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().color = Color.red;
                takeDownButton.transform.Find("Display Name").GetComponent<TextMeshProUGUI>().color = Color.red;
            }
            // Clicks only send commands; the server-side command methods decide whether the action
            // counts.
            voteButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                CmdOnVote(player);
            });
            killButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                CmdOnKill(player);
            });

            healButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                CmdOnHeal(player);
            });

            takeDownButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                CmdOnTake(player);
            });

            watchButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                CmdOnWatch(player);
            });


        }
    }

    /// <summary>
    /// Runs on each client for every player object, so each client's players list fills in the
    /// order the hooks fire.
    /// </summary>
    public void OnGameManagerSet(InGameManager oldManager, InGameManager newManager)
    {
        gameManager = newManager;

        // The Contains check keeps a player from being listed twice if the hook fires again for
        // the same object.
        if (!gameManager.players.Contains(this))
            gameManager.players.Add(this);
        Debug.Log("SetManager");
    }

    [Command]
    public void CmdSetDisplayName(string displayName)
    {
        DisplayName = displayName;
    }

    /// <summary>
    /// Hook on clients; renaming the GameObject keeps the hierarchy name equal to the display name.
    /// </summary>
    public void OnDisplayNameChanged(string oldName, string newName)
    {

        DisplayName = newName;
        gameObject.name = newName;
    }

    /// <summary>
    /// [Client] makes Mirror skip this on a server-only instance, and the authority check limits it
    /// to the owner.
    /// </summary>
    [Client]
    void Update()
    {
        if (!hasAuthority) { return; }
        HandleUI();
        HandleAnims();
        Rotate();

        // Grounding is refreshed before MyInput, so the Space check below sees this frame's
        // result.
        isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundLayer);

        MyInput();

        // Because landed starts false, the first grounded frame after spawning also plays the
        // landing bob and animation.
        if (isGrounded)
            if (!landed)
            {
                cam.GetComponent<CameraHeadBob>().StartCoroutine(cam.GetComponent<CameraHeadBob>().LandingBob());
                playerAnimator.Play("Landed");
                landed = true;
                isJumping = false;

            }
        if (!isGrounded)
        {
            landed = false;
        }
    }

    /// <summary>
    /// Animator x and y ease toward input with t = deltaTime * 15; at 60 fps t = 0.25, so a step
    /// from 0 to 1 reads 0.25, then 0.4375.
    /// </summary>
    private void HandleAnims()
    {
        playerAnimator.SetBool("isRunning", isRunning);
        playerAnimator.SetFloat("x", Mathf.Lerp(playerAnimator.GetFloat("x"), inputAxis.x, Time.deltaTime * 15));
        playerAnimator.SetFloat("y", Mathf.Lerp(playerAnimator.GetFloat("y"), inputAxis.y, Time.deltaTime * 15));
        playerAnimator.SetBool("isGrounded", isGrounded);
    }

    /// <summary>
    /// Looks up the four HUD texts by path each frame, so these children must stay under gameHud.
    /// </summary>
    private void HandleUI()
    {
        TextMeshProUGUI infoName = gameHud.transform.Find("Info/Username").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI infoRole = gameHud.transform.Find("Info/Role").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI timer = gameHud.transform.Find("Timer/Timer").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI timerInfo = gameHud.transform.Find("Timer/Info").GetComponent<TextMeshProUGUI>();

        infoName.text = DisplayName;
        infoRole.text = playerRole.ToString();

        // Example: a roundTimer of 75.4 gives TotalMinutes 1.26, cast to 1, and Seconds 15, shown
        // as "01:15"; minutes are not capped, so 3725 s shows "62:05".
        TimeSpan timeSpan = TimeSpan.FromSeconds(gameManager.roundTimer);
        // Assembly and None count as day; every other turn shows Night.
        if (gameManager.currentTurn == InGameManager.Turn.Assembly || gameManager.currentTurn == InGameManager.Turn.None)
        {
            timerInfo.text = "Day";
            timer.text = "Assembly - " + string.Format("{0:00}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
        }
        else
        {
            timerInfo.text = "Night";
            timer.text = "Night - " + string.Format("{0:00}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
        }

        gameManager.pausePanel.SetActive(isPaused);

        // Before voting, at most one action panel is open: the vote panel for everyone during
        // Assembly, or the night panel whose turn matches this player's role. The cursor is free
        // only while a panel is open.
        if (!hasVoted)
        {
            if (gameManager.currentTurn == InGameManager.Turn.Assembly)
            {
                LockCursor(false);
                gameManager.votePanel.SetActive(true);
                gameManager.killPanel.SetActive(false);
                gameManager.watchPanel.SetActive(false);
                gameManager.healPanel.SetActive(false);
                gameManager.takeDownPanel.SetActive(false);
            }
            else
            if (gameManager.currentTurn == InGameManager.Turn.Mafia && playerRole == PlayerRole.Mafia)
            {
                LockCursor(false);
                gameManager.votePanel.SetActive(false);
                gameManager.killPanel.SetActive(true);
                gameManager.watchPanel.SetActive(false);
                gameManager.healPanel.SetActive(false);
                gameManager.takeDownPanel.SetActive(false);
            }
            else if (gameManager.currentTurn == InGameManager.Turn.Wizard && playerRole == PlayerRole.Wizard)
            {
                LockCursor(false);
                gameManager.votePanel.SetActive(false);
                gameManager.killPanel.SetActive(false);
                gameManager.watchPanel.SetActive(true);
                gameManager.healPanel.SetActive(false);
                gameManager.takeDownPanel.SetActive(false);
            }
            else if (gameManager.currentTurn == InGameManager.Turn.Doctor && playerRole == PlayerRole.Doctor)
            {
                LockCursor(false);
                gameManager.votePanel.SetActive(false);
                gameManager.killPanel.SetActive(false);
                gameManager.watchPanel.SetActive(false);
                gameManager.healPanel.SetActive(true);
                gameManager.takeDownPanel.SetActive(false);
            }
            else if (gameManager.currentTurn == InGameManager.Turn.Vengeful && playerRole == PlayerRole.Vengeful)
            {
                LockCursor(false);
                gameManager.votePanel.SetActive(false);
                gameManager.killPanel.SetActive(false);
                gameManager.watchPanel.SetActive(false);
                gameManager.healPanel.SetActive(false);
                gameManager.takeDownPanel.SetActive(true);
            }
            else if (gameManager.currentTurn == InGameManager.Turn.None)
            {
                LockCursor(true);
                gameManager.votePanel.SetActive(false);
                gameManager.killPanel.SetActive(false);
                gameManager.watchPanel.SetActive(false);
                gameManager.healPanel.SetActive(false);
                gameManager.takeDownPanel.SetActive(false);
            }
            else
            {
                LockCursor(true);
                gameManager.votePanel.SetActive(false);
                gameManager.killPanel.SetActive(false);
                gameManager.watchPanel.SetActive(false);
                gameManager.healPanel.SetActive(false);
                gameManager.takeDownPanel.SetActive(false);
            }
        }
        else
        {
            // After any accepted action every panel closes and the cursor locks until hasVoted
            // becomes false again.
            LockCursor(true);
            gameManager.votePanel.SetActive(false);
            gameManager.killPanel.SetActive(false);
            gameManager.watchPanel.SetActive(false);
            gameManager.healPanel.SetActive(false);
            gameManager.takeDownPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Movement runs at the physics rate, but only on the owning client.
    /// </summary>
    [Client]
    void FixedUpdate()
    {
        if (!hasAuthority) { return; }

        Move();
    }

    /// <summary>
    /// Escape toggles pause, Space jumps when grounded, R watches this player, P builds the player
    /// buttons, F plays the HUD fade and L shows the role reveal.
    /// </summary>
    private void MyInput()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Pause();
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            CmdOnWatch(this);
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (isGrounded)
            {
                Jump();
            }
        }
        if (Input.GetKeyDown(KeyCode.P))
        {
            AddButtons();
        }

        if (Input.GetKeyDown(KeyCode.F))
        {
            GameObject.Find("HUD/Fade").GetComponent<Animator>().Play("Fade In");
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            ShowRole();
        }


    }

    /// <summary>
    /// HandleUI picks up the new value on the next frame.
    /// </summary>
    public void Pause()
    {
        isPaused = !isPaused;
    }

    private void ToggleSprint(bool value)
    {
        if (value && inputAxis.y > 1)
        {
            speed = Mathf.Lerp(speed, walkSpeed * runSpeedMultiplyer, Time.deltaTime * acceleration);
            IsRunning = true;
        }
        else if (!value)
        {
            speed = Mathf.Lerp(speed, walkSpeed, Time.deltaTime * acceleration);
            IsRunning = false;
        }
    }

    private void Move()
    {
        // GetAxisRaw gives unsmoothed values of -1, 0 or 1 for keys.
        inputAxis = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));

        // An idle, grounded body is made kinematic so gravity and contacts cannot move it while
        // standing. Holding Space counts as movement, so a standing player becomes non-kinematic
        // while jumping.
        if (inputAxis.magnitude == 0 && isGrounded && !Input.GetKey(KeyCode.Space))
        {
            rb.isKinematic = true;
        }
        else
        {
            rb.isKinematic = false;
        }
        Vector3 targetVelocity = new Vector3(inputAxis.x, 0, inputAxis.y);
        // Turns the input into world space using the body's yaw, which Rotate copies from the
        // camera.
        targetVelocity = transform.TransformDirection(targetVelocity);
        // Normalising keeps diagonals from being faster: (1, 0, 1) has length 1.414 and becomes
        // length 1; zero input stays zero.
        targetVelocity.Normalize();

        // Sprinting needs Shift held and the player grounded, so pressing Shift in the air eases
        // back toward walking speed.
        IsRunning = (Input.GetKey(KeyCode.LeftShift) && isGrounded);

        if (IsRunning)
        {
            speed = Mathf.Lerp(speed, walkSpeed * runSpeedMultiplyer, Time.fixedDeltaTime * acceleration);
        }
        else
        {
            speed = Mathf.Lerp(speed, walkSpeed, Time.fixedDeltaTime * acceleration);
        }

        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so walking gives 400 * 0.02 =
        // 8 units per second horizontally.
        Vector3 moveDir = targetVelocity * speed * Time.deltaTime;
        // Keeping the current vertical velocity lets gravity and jump impulses carry on while
        // horizontal speed is replaced.
        moveDir.y = rb.velocity.y;
        rb.velocity = moveDir;
    }

    private void Rotate()
    {
        if (isPaused)
        {
            return;
        }

        // Only the camera's yaw is copied, so looking up or down never tilts the body.
        transform.rotation = Quaternion.Euler(0, cam.rotation.eulerAngles.y, 0);
    }

    private void Jump()
    {
        isJumping = true;
        // Clearing vertical velocity first makes every jump start from zero, so a jump taken while
        // falling is not weakened.
        rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
        // An impulse of jumpForce changes upward velocity by jumpForce divided by the body's mass.
        rb.AddForce(transform.up * jumpForce, ForceMode.Impulse);

    }

    /// <summary>
    /// Runs on every client for this player object.
    /// </summary>
    [ClientRpc]
    public void RpcKill()
    {
        isDead = true;
    }

    public void SetCamActiveState(bool state)
    {
        cam.gameObject.SetActive(state);
    }

    /// <summary>
    /// Broadcast to all clients, but only the client that owns this object builds the reveal.
    /// Because CmdOnWatch calls it on the watcher's own object, only the watcher sees the watched
    /// player's name and role.
    /// </summary>
    [ClientRpc]
    public void RpcTellRole(PlayerRole role, string displayName)
    {
        if (hasAuthority)
        {
            GameObject instanceRevealText = Instantiate(wizardRevealText, GameObject.Find("HUD").transform);
            TextMeshProUGUI instanceUsernameText = instanceRevealText.transform.Find("Username").GetComponent<TextMeshProUGUI>();
            TextMeshProUGUI instanceRoleText = instanceRevealText.transform.Find("Role").GetComponent<TextMeshProUGUI>();


            gameHud.SetActive(false);
            GameObject.Find("HUD/Fade").GetComponent<Animator>().Play("Fade In");
            // Spawned at the same far-off point as the role reveal; the watched role is passed on
            // so the cutscene can show it.
            GameObject instanceReveal = Instantiate(wizardWatchCutscene, new Vector3(10000.0f, 10000.0f, 10000.0f), Quaternion.identity);
            instanceReveal.GetComponent<RevealScenes>().myPlayer = this;
            instanceReveal.GetComponent<WizardRevealScene>().myPlayer = this;
            instanceReveal.GetComponent<WizardRevealScene>().role = role;
            instanceUsernameText.text = displayName;
            instanceRoleText.text = role.ToString();
            // Uses the same per-role colours as ShowRole for text and backdrop.
            if (role == PlayerRole.Mafia)
            {
                instanceRoleText.color = Color.red;
                instanceReveal.GetComponent<RevealScenes>().targetBackdropColor = Color.red;
            }
            else if (role == PlayerRole.Doctor)
            {
                instanceRoleText.color = new Color32(138, 202, 231, 255);
                instanceReveal.GetComponent<RevealScenes>().targetBackdropColor = new Color32(138, 202, 231, 255);
            }
            else if (role == PlayerRole.Vengeful)
            {
                instanceRoleText.color = new Color32(9, 79, 28, 255);
                instanceReveal.GetComponent<RevealScenes>().targetBackdropColor = new Color32(9, 79, 28, 255);
            }
            else if (role == PlayerRole.Wizard)
            {
                instanceRoleText.color = new Color32(162, 70, 227, 255);
                instanceReveal.GetComponent<RevealScenes>().targetBackdropColor = new Color32(162, 70, 227, 255);
            }
            else if (role == PlayerRole.Villager)
            {
                instanceRoleText.color = new Color32(152, 235, 96, 255);
                instanceReveal.GetComponent<RevealScenes>().targetBackdropColor = new Color32(152, 235, 96, 255);
            }
        }
    }

    /// <summary>
    /// Voting for oneself returns before hasVoted is set, so the vote panel stays open.
    /// </summary>
    [Command]
    public void CmdOnVote(PlayerController player)
    {
        if (player == this)
        {
            return;
        }
        hasVoted = true;
        player.kickVotes.Add(this);
    }

    /// <summary>
    /// Targets that are the caller or Mafia are refused and hasVoted stays false.
    /// </summary>
    [Command]
    public void CmdOnKill(PlayerController player)
    {
        if (player == this || player.playerRole == PlayerRole.Mafia)
        {
            return;
        }
        hasVoted = true;
        player.killVotes.Add(this);
    }

    /// <summary>
    /// The only refusal is the player already stored as the manager's healedPlayer; healing oneself
    /// passes this check.
    /// </summary>
    [Command]
    public void CmdOnHeal(PlayerController player)
    {
        if (player == gameManager.healedPlayer)
        {
            return;
        }

        hasVoted = true;

        player.isSaved = true;
    }

    /// <summary>
    /// The caller must be Vengeful, it must be the Vengeful turn, and the target must not be the
    /// caller.
    /// </summary>
    [Command]
    public void CmdOnTake(PlayerController player)
    {
        if (player == this || playerRole != PlayerRole.Vengeful || gameManager.currentTurn != InGameManager.Turn.Vengeful)
        {
            return;
        }
        hasVoted = true;

        // The kill reaches clients through RpcKill, so isDead changes on each client that runs it.
        player.RpcKill();
    }


    /// <summary>
    /// No role or turn check; the role reveal goes out from the caller's own object, so it reaches
    /// only the caller's screen.
    /// </summary>
    [Command]
    public void CmdOnWatch(PlayerController player)
    {
        RpcTellRole(player.playerRole, player.DisplayName);
        hasVoted = true;
    }

    /// <summary>
    /// Locking also hides the cursor, and unlocking shows it, so visibility always matches the lock
    /// state.
    /// </summary>
    private void LockCursor(bool value)
    {
        if (value)
        {
            Cursor.lockState = CursorLockMode.Locked;
        }
        else
        if (!value)
        {
            Cursor.lockState = CursorLockMode.None;
        }
        Cursor.visible = !value;
    }
}
