/*
 * Routes pointer input for the 3D menu screens, both in the scene named "Menu" and on the in-game
 * GUI, where isGame is true. Update raycasts the pointer to find a MenuButton and hands it to
 * HandleButton, which picks a handler from currentMenu.menuType. If the button names an
 * activateMenu, HandleButton then calls SwitchToMenu, which sets targetMenu and either moves the
 * camera (menu scene) or starts a spring timer that Update runs (in game). OnFadeOutEnd then makes
 * targetMenu the currentMenu and turns input back on. The handleButtons and unlockSequence flags
 * gate input. The static fields carry state across scene loads, and level loads pass through a
 * black fade whose callback is one of the Delayed methods.
 */
using UnityEngine;
using System;

/// <summary>
/// PlayMusic and PauseMusic use the built-in audio property, so this attribute makes sure an
/// AudioSource is present.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MenuManager : MonoBehaviour
{
    public GameObject guiCamera;
    /// <summary>
    /// Its menuType picks the handler in HandleButton. OnFadeOutEnd replaces it with targetMenu,
    /// and the pause, shop and failed handlers set it back to previousMenu directly.
    /// </summary>
    public MenuObject currentMenu;
    public MenuObject mainMenu;
    public IDNews newsPage;
    public CameraFX cameraFX;
    public MenuObject worldSelector;
    public MenuObject levelSelector;
    /// <summary>
    /// Start shows these only while the NotificationsEnabled flag is not 1 and no remote
    /// notification types are enabled. DisableNotifyButton hides them all.
    /// </summary>
    public GameObject[] notificationsButtons;
    public CustomTextMesh collectedStars;
    public Light mainLight;
    public TouchFX touchFX;
    public CustomTextMesh scoreText;
    public CustomTextMesh scoreTextGlow;
    public CustomTextMesh scoreToBeatNick;
    public CustomTextMesh scoreToBeatValue;
    public CustomTextMesh scoreMyBest;
    /// <summary>
    /// Cached in Awake from the same object as scoreToBeatNick. The score-to-beat updates switch
    /// its forced mode on when a player nick is shown and off when the text is reset.
    /// </summary>
    LocalizationTextMesh scoreToBeatNickLocText;
    [HideInInspector]
    public string scoreToBeatPlayerId;
    public TextMesh scoreMultiplierText;
    public Renderer scoreToBeatAvatar;
    public Texture2D scoreToBeatDefaultTexture;
    public MenuObject ballSelector;
    public MenuObject congratulationsMenu;
    public GameObject settingsPrefab;
    public GameObject menuShadowProjector;
    public GameObject credits;
    public GameObject newRecord;
    public GameObject unlockAll;
    public Rigidbody logoPlate;

    public AudioClip pressedSfx;
    public AudioClip lockedSfx;
    public AudioClip swapScreenSfx;

    /// <summary>
    /// Length in seconds of the in-game spring move. Update divides the remaining timer by it to
    /// get a progress value between 0 and 1.
    /// </summary>
    public float cameraSpringAnimTime = 1.0f;
    /// <summary>
    /// Default delay passed to HandleButton from Update. It ends up in currentPressedDelay, which
    /// sets how long Classic and level loads wait and how long the menu camera waits before moving.
    /// </summary>
    public float pressedDelay = 0.2f;
    public float pressAnimSpeed = 0.2f;
    public float releaseAnimSpeed = 0.05f;
    public float pressAnimDepth = 0.25f;
    public AnimationCurve cameraSpringAnim;

    /// <summary>
    /// Last delay given to the three-argument HandleButton. Later Invoke calls and the camera move
    /// in SwitchToMenu read it.
    /// </summary>
    private float currentPressedDelay;
    /// <summary>
    /// Counts down in Update while above zero. A positive value means an in-game menu switch is
    /// animating the GUI camera's local y.
    /// </summary>
    private float springAnimTimer;
    /// <summary>
    /// Object that gets a "Detach" message once a friend challenge is confirmed in
    /// EvAlertButtonClicked. It is set just before the challenge alert is shown.
    /// </summary>
    private GameObject detachObject;
    public Color whiteFontsColor;
    /// <summary>
    /// Materials recolored by SetFontsBrightness from whiteFontsColor.
    /// </summary>
    public Material[] whiteFonts;
    public Color redFontsColor;
    public Material[] redFonts;


    // private
    private MenuButton buttonPressed;
    /// <summary>
    /// Slot for the one button waiting on button.delay. The parameterless HandleButton, called by
    /// Invoke, reads it together with delayedButtonPressed.
    /// </summary>
    private MenuButton delayedButton;
    private bool delayedButtonPressed;
    /// <summary>
    /// Screen position at the press. Letting go more than 50 pixels away cancels Released buttons.
    /// </summary>
    private Vector2 grabPosition;
    private bool grabbed;
    /// <summary>
    /// While set, Update ignores input and OnFadeOutEnd leaves input off. FinishWorld,
    /// UnlockWorldFinish and UnlockUnlock-related calls are what clear it; only FinishWorld and
    /// UnlockWorldFinish do so in this class.
    /// </summary>
    private bool unlockSequence;
    /// <summary>
    /// Destination of a pending menu switch. OnFadeOutEnd sets it back to null, which is how
    /// Update's spring check knows the swap has already happened.
    /// </summary>
    private MenuObject targetMenu;
    private bool handleButtons;
    /// <summary>
    /// Camera the pointer rays come from: the GUI camera in game and the main camera in the menu
    /// scene, as chosen in Awake.
    /// </summary>
    private Camera raycastCamera;
    private CameraAnimator cameraAnimator;
    private GuiTogglePlate starsToggle;
    private TouchFX localTouchFX;
    /// <summary>
    /// MenuWorld components under worldSelector, gathered once in Awake. GetWorldUnlocked searches
    /// them.
    /// </summary>
    private MenuWorld[] menuWorlds;
    /// <summary>
    /// Set by SetMultiplier. DelayedLoadNextLevel shows it in Classic mode only when it is above 1.
    /// </summary>
    private int scoreMultiplier = 1;

    /// <summary>
    /// Static and set in Awake: true for every scene other than "Menu".
    /// </summary>
    public static bool isGame;
    /// <summary>
    /// Set by DelayedBack. Update acts on it only in a frame that passes the input gate, and clears
    /// it at the end of that frame.
    /// </summary>
    private bool delayedBack;
    public static MenuManager instance;

    /// <summary>
    /// Layer masks built as 1 shifted left by the layer index. For example, a layer at index 8
    /// gives the mask 256.
    /// </summary>
    private int layerGUI;
    private int layerPlates;
    private int layerChains;
    /// <summary>
    /// Static so it survives a scene load. DelayedLoadNextLevel sets it to the world index plus 1
    /// when a Normal world's last level is done, and the menu scene's Start checks for a value
    /// above 0. The value -1 means no finished world.
    /// </summary>
    public static int finishedWorld = -1;
    /// <summary>
    /// Static. DelayedLoadMenu sets it when the player quits to the menu, and Start also sets it
    /// when the selected world is at or past commingSoonWorld; Start then skips the unlock sequence
    /// and clears it.
    /// </summary>
    static bool quitPressed;
    /// <summary>
    /// One-shot flag set when a Classic level moves on. The next SwitchToMenu cancels its spring
    /// animation and clears the flag.
    /// </summary>
    public static bool freezedIngameGui;
    /// <summary>
    /// Fade callback stored by ShowCongratulations. It runs when Back is pressed on the GUIUnlocked
    /// menu.
    /// </summary>
    private Callback delayedCongratulationsFinish;

    void Awake()
    {
        if (!GameSettings.instance)
        {
        }

        if (worldSelector != null)
        {
            // Done once, so GetWorldUnlocked only finds worlds under worldSelector at Awake time.
            // Without a worldSelector the array stays null.
            menuWorlds = worldSelector.gameObject.GetComponentsInChildren<MenuWorld>();
        }

        currentPressedDelay = pressedDelay;
        layerGUI = 1 << LayerMask.NameToLayer("GUI");
        layerPlates = 1 << LayerMask.NameToLayer("Plates");
        layerChains = 1 << LayerMask.NameToLayer("Chain");       
        // The static instance is set here and cleared in OnDisable.
        instance = this;
        
        // Any scene not named "Menu" counts as in-game. In game, rays come from the GUI camera
        // object's camera component.
        if (Application.loadedLevelName != "Menu")
        {
            raycastCamera = guiCamera.camera;
            isGame = true;
        }
        else
        {
            raycastCamera = Camera.main;
            isGame = false;
        }
       
        springAnimTimer = 0;
        grabbed = false;
        unlockSequence = false;

        // Empty, so the first call to UpdateToBeatPhoto with a real id is not skipped as a repeat.
        scoreToBeatPlayerId = string.Empty;

        // Passed by reference, so AudioManager can replace each clip assigned in the inspector.
        AudioManager.LoadSFX(ref pressedSfx);
        AudioManager.LoadSFX(ref lockedSfx);
        AudioManager.LoadSFX(ref swapScreenSfx);


        if (scoreToBeatNick != null)
        {
            scoreToBeatNickLocText = scoreToBeatNick.gameObject.GetComponent<LocalizationTextMesh>();
        }

        if (scoreMultiplierText)
        {
            // The multiplier label stays hidden until a Classic level moves on with a multiplier
            // above 1.
            scoreMultiplierText.gameObject.SetActive(false);
        }
        scoreMultiplier = 1;
    }

    void Start()
    {
        // Makes sure the touch effect instance exists before Update positions it or calls Emit on
        // it.
        RecreateFX();

        if (guiCamera)
        {
            cameraAnimator = guiCamera.gameObject.GetComponent<CameraAnimator>();
        }
        
        // Input stays off until OnFadeOutEnd turns it on, either through StartMenu or through the
        // camera move callback.
        EnableInput(false);

        GameObject cfxObj = GameObject.FindGameObjectWithTag("cameraFX");
        if (cfxObj)
        {
            cameraFX = cfxObj.GetComponent<CameraFX>();
        }

        // Reads the TitleScreen flag and resets it to 0 straight away, so a nonzero value affects
        // only this one Start.
        bool firstPlay = PlayerPrefs.GetInt("TitleScreen", 0) != 0;
        PlayerPrefs.SetInt("TitleScreen", 0);

        // A selected world at or past commingSoonWorld is handled like a quit, so the unlock
        // branch below is skipped.
        if (GameSettings.instance.selectedWorld >= GameSettings.instance.commingSoonWorld) {
            quitPressed = true;
        }

        // Menu scene with the flag at zero and a world selected: the selector screen is restored
        // instead of the menu set in the inspector.
        if (firstPlay == false && isGame == false && GameSettings.instance.selectedWorld >= 0)
        {
            // Pending unlock number, counted from 1; UnlockWorld later selects world unlock - 1. A
            // value of 0 means nothing is pending.
            int mustUnlockWorld = PlayerPrefs.GetInt("UnlockWorld", 0);

            if (GameStatusSingleplayer.gameMode == GameMode.Classic)
            {
                // Classic mode goes straight back to the world selector. The camera jumps to the
                // menu's x and y but keeps its own z, and the move call with zero times only
                // aligns it.
                currentMenu = targetMenu = worldSelector;
                Vector3 newPosition = worldSelector.transform.position;
                newPosition.z = guiCamera.transform.position.z;
                guiCamera.transform.position = newPosition;

                cameraAnimator.MoveCamera(worldSelector.GetTargetPosition(), worldSelector.GetOffset(), worldSelector.rotation, null, null, 0, 0, null);
                worldSelector.gameObject.BroadcastMessage("OnFadeIn", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                // A pending unlock or a world just finished: show the world selector with input
                // blocked and the screen darkened by UnlockSequence.
                if ((mustUnlockWorld > 0 || finishedWorld > 0) && !quitPressed)
                {
                    EnableInput(false);
                    UnlockSequence(true);
                    currentMenu = targetMenu = worldSelector;
                    Vector3 newPosition = worldSelector.transform.position;
                    newPosition.z = guiCamera.transform.position.z;
                    guiCamera.transform.position = newPosition;

                    cameraAnimator.MoveCamera(worldSelector.GetTargetPosition(), worldSelector.GetOffset(), worldSelector.rotation, null, null, 0, 0, null);
                    worldSelector.gameObject.BroadcastMessage("OnFadeIn", SendMessageOptions.DontRequireReceiver);

                    // Only in the finished-world case does FinishWorld run after 1.5 s to slide to
                    // that world and clear unlockSequence. With a pending unlock, the flag stays
                    // set until UnlockWorldFinish or FinishWorld clears it.
                    if (mustUnlockWorld <= 0)
                    {
                        Invoke("FinishWorld", 1.5f);
                    }
                }
                else
                {
                    // Otherwise return to the level selector, placed 15 units above the world
                    // selector's target. It is turned off and on around the move, so OnEnable runs
                    // again on its components at the new position.
                    MenuLevel.delay = 0.2f;
                    Vector3 offsetpos = new Vector3(0, 15, 0);
                    levelSelector.gameObject.SetActive(false);
                    Vector3 p = worldSelector.GetTargetPosition() + offsetpos;
                    p.z = levelSelector.transform.position.z;
                    levelSelector.transform.position = p;
                    levelSelector.gameObject.SetActive(true);

                    currentMenu = targetMenu = levelSelector;

                    p = levelSelector.transform.position;
                    p.z = guiCamera.transform.position.z;
                    guiCamera.transform.position = p;

                    cameraAnimator.MoveCamera(levelSelector.GetTargetPosition(), levelSelector.GetOffset(), levelSelector.rotation, null, null, 0, 0, null);
                    levelSelector.gameObject.BroadcastMessage("OnFadeIn", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        else
        {
            // Default path: stay on the menu set in the inspector. In the menu scene the camera is
            // aligned to it with a zero-time move.
            targetMenu = currentMenu;
            if (!isGame && targetMenu != null)
            {
                cameraAnimator.MoveCamera(targetMenu.GetTargetPosition(), targetMenu.GetOffset(), targetMenu.rotation, null, null, 0, 0, null);
            }
        }

        quitPressed = false;
        Vector3 menuPosition = targetMenu.GetTargetPosition();

        // When there is no Loader instance, the menu starts right away.
        if (Loader.instance== false)
        {
            StartMenu();
        }

        // In game this fills in the score panels. In the menu scene, if unlock-all has been
        // bought, the unlock-all button is hidden and made unclickable.
        if (isGame)
        {
            UpdateScores();
        }
        else if (GameSettings.instance.iapUnlockAll)
        {
            unlockAll.collider.enabled = false;
            unlockAll.renderer.enabled = false;
            ShowUnlockAll(false);
        }

        // Hidden once the secure flag reads 1. Also hidden if the device already has any remote
        // notification type enabled.
        bool showButtons = PlayerPrefsWrapper.GetIntSecure("NotificationsEnabled", 0) != 1;
        showButtons = showButtons && EtceteraBinding.getEnabledRemoteNotificationTypes() == P31RemoteNotificationType.None;
        foreach (var newsButtons in notificationsButtons)
        {
            if (newsButtons)
            {
                newsButtons.SetActive(showButtons);
            }
        }
    }

    void OnEnable()
    {
        // Score-to-beat updates matter only in a Classic game, and OnDisable removes the handler
        // under the same condition.
        if (isGame && GameStatusSingleplayer.gameMode == GameMode.Classic)
        {
            GameCenterWrapper.EventUpdateScoreToBeat += EvUpdateScoreToBeat;
        }

        // Registration events are subscribed only while notifications are not yet enabled. The
        // alert handler is subscribed in every case, for the reset and challenge dialogs.
        if (PlayerPrefsWrapper.GetIntSecure("NotificationsEnabled", 0) == 0)
        {
            EtceteraManager.urbanAirshipRegistrationSucceededEvent += EvUrbanAirshipRegistrationSucceeded;
            EtceteraManager.urbanAirshipRegistrationFailedEvent += EvurbanAirshipRegistrationFailed;
            EtceteraManager.remoteRegistrationSucceededEvent += EvRemoteRegistrationSucceeded;
            EtceteraManager.remoteRegistrationFailedEvent += EvRemoteRegistrationFailed;
        }
        EtceteraManager.alertButtonClickedEvent += EvAlertButtonClicked;
    }

    void OnDisable()
    {
        if (isGame && GameStatusSingleplayer.gameMode == GameMode.Classic)
        {
            GameCenterWrapper.EventUpdateScoreToBeat -= EvUpdateScoreToBeat;
        }

        // Removed whatever the flag says now: a registration may have set it after OnEnable subscribed.
        EtceteraManager.urbanAirshipRegistrationSucceededEvent -= EvUrbanAirshipRegistrationSucceeded;
        EtceteraManager.urbanAirshipRegistrationFailedEvent -= EvurbanAirshipRegistrationFailed;
        EtceteraManager.remoteRegistrationSucceededEvent -= EvRemoteRegistrationSucceeded;
        EtceteraManager.remoteRegistrationFailedEvent -= EvRemoteRegistrationFailed;
        EtceteraManager.alertButtonClickedEvent -= EvAlertButtonClicked;
        // Clears the static instance and cancels pending Invoke calls such as LoadLevelC,
        // SkipLevel, FinishWorld and the delayed HandleButton, so none of them run on a disabled
        // manager.
        instance = null;
        CancelInvoke();
        System.GC.Collect();
    }

    void OnDestroy()
    {
        // The true argument also gathers inactive children, so hidden planes get Cleanup as well.
        CustomPlane[] cps = gameObject.GetComponentsInChildren<CustomPlane>(true);
        foreach(CustomPlane cp in cps) {
            cp.Cleanup();
        }
    }

    void Update()
    {
        // Becomes true when a held pointer is over a plate or chain. It is passed to Emit at the
        // end of the frame.
        bool sphereTouch = false;

        // In-game spring: aniTimer runs from 1 down to 0, and the curve is read at 1 - aniTimer
        // and doubled to give the camera's local y. For example, with cameraSpringAnimTime 1 and
        // 0.5 s left, Evaluate(0.5) * 2 sets y.
        if (isGame && springAnimTimer > 0)
        {
            float aniTimer = Mathf.Clamp01(springAnimTimer / cameraSpringAnimTime);
            springAnimTimer -= Time.deltaTime;
            // if swapping menu, end the animation at 0.8
            if (targetMenu != null && springAnimTimer <= 0.8f)
            {
                // With cameraSpringAnimTime 1, the menu swap happens 0.2 s in. OnFadeOutEnd sets
                // targetMenu to null, so the swap runs once while the camera keeps springing until
                // the timer reaches 0.
                OnFadeOutEnd();
            }

            Vector3 cameraPosition = guiCamera.transform.localPosition;
            cameraPosition.y = cameraSpringAnim.Evaluate(1f - aniTimer) * 2f;
            guiCamera.transform.localPosition = cameraPosition;
        }

        // Input is skipped during multi-touch (two or more touches), while handleButtons is off,
        // during an unlock sequence and while the camera pivot is zooming.
        if (Input.touches.Length < 2 && handleButtons && !unlockSequence && !CameraPivotMove.isZooming)
        {

            MenuButton button = null;

            // On press, the touched button and position are recorded. A Pressed-type button fires
            // at once and the method returns, so this frame skips the plate physics and the touch
            // effect Emit.
            if (Input.GetMouseButtonDown(0))
            {
                buttonPressed = GetButtonTouched();
                grabPosition = GetTouchPosition();
                grabbed = true;
                if (buttonPressed != null && !buttonPressed.locked)
                {
                    if (buttonPressed.handleTouch == HandleTouch.Pressed)
                    {
                        HandleButton(buttonPressed, pressedDelay, true);
                        return;
                    }
                }
            }

            // While held, or while the right button is down: menu buttons play their push
            // animation (menu scene only). A random forward force up to 3000 is scaled by frame
            // time on a hit plate or chain, and the touch effect is placed there.
            if ((grabbed && Input.GetMouseButton(0)) || Input.GetMouseButton(1))
            {

                if (!isGame)
                {
                    button = GetButtonTouched();
                    if (button && !button.ignorePressAnim)
                    {
                        button.Push();
                    }
                }

                RaycastHit hit;
                if (Physics.Raycast(raycastCamera.ScreenPointToRay(GetTouchPosition()), out hit, 200, layerPlates | layerChains))
                {
                    if (hit.rigidbody)
                    {
                        hit.rigidbody.AddForceAtPosition(Vector3.forward * UnityEngine.Random.Range(0f, 3000f) * Time.deltaTime, hit.point);
                    }
                    // One unit from the hit point toward the GUI camera, so the effect sits in
                    // front of the surface.
                    Vector3 newPos = hit.point + (guiCamera.transform.position - hit.point).normalized;

                    if (!localTouchFX)
                    {
                        RecreateFX();
                    }
                    localTouchFX.transform.position = newPos;
                    localTouchFX.transform.rotation = Quaternion.LookRotation(hit.normal);

                    sphereTouch = true;
                }
            }

            // On the press frame, the touched body also gets a single forward force of 300 at the
            // hit point.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                RaycastHit hit;
                if (Physics.Raycast(raycastCamera.ScreenPointToRay(GetTouchPosition()), out hit, 200, layerPlates | layerChains))
                {
                    if (hit.rigidbody)
                    {
                        hit.rigidbody.AddForceAtPosition(Vector3.forward * 300, hit.point);
                    }
                }
            }

            // On release, a button fires if it is Released-type, is the same one that was pressed
            // and the pointer moved under 50 pixels. A ReleasedSpecial button fires whatever was
            // pressed and however far the pointer moved.
            if (grabbed && Input.GetMouseButtonUp(0))
            {
                button = GetButtonTouched();
                grabbed = false;

                float distance = Vector2.Distance(grabPosition, GetTouchPosition());

                if (button != null)
                {

                    if ((button == buttonPressed && button.handleTouch == HandleTouch.Released && distance < 50) || button.handleTouch == HandleTouch.ReleasedSpecial)
                    {
                        if (button.locked)
                        {
                            // Locked buttons only play the locked sound and are not handled.
                            AudioSource.PlayClipAtPoint(lockedSfx, Vector3.zero);
                        }
                        else
                        {
                            // delay the function if selected in the prefab
                            HandleButton(button, pressedDelay, true);
                        }
                    }

                }
            }


            // A pending DelayedBack acts only if no button was found on release this frame. It
            // unpauses, lifts the blur and returns to the ball selector's previous menu.
            if (!button && delayedBack)
            {
                if (GameStatusSingleplayer.instance.IsPaused())
                {
                    GameStatusSingleplayer.instance.Pause(false);
                    CameraControl.instance.StartBlur(-2.5f);
                }
                SwitchToMenu(ballSelector.previousMenu.GetComponent<MenuObject>());

            }

            // Cleared on every frame that passes the input gate. If input is off, the request
            // waits for the next frame that passes it.
            delayedBack = false;
        }

        // Runs every frame, even with input off, so the effect stops emitting once sphereTouch
        // stays false.
        if (localTouchFX)
        {
            localTouchFX.Emit(sphereTouch);
        }
    }

    public void StartMenu()
    {
        // Finishes any pending switch: makes targetMenu current and turns input on, unless an
        // unlock sequence is running.
        OnFadeOutEnd();

        if (GameStatusSingleplayer.gameMode == GameMode.Classic)
        {
            GameCenterWrapper.instance.RefreshScores();
        }

        // Gives the logo plate to physics by making it non-kinematic, with its collider ending as
        // a non-trigger.
        if (logoPlate)
        {
            logoPlate.collider.isTrigger = true;
            logoPlate.isKinematic = false;
            logoPlate.collider.isTrigger = false;
        }

        if (isGame)
        {
            if (GameSettings.instance.iCloudKeysChanged)
            {
                GameSettings.instance.MergeICloudData();
            }

            // The physics step comes from the selected quality preset in both modes.
            Time.fixedDeltaTime = QualityManager.selected.fixedDeltaTime;

            if (cameraFX)
            {
                // In game the screen starts black.
                cameraFX.SetColor(Color.black);
            }
        }
        else
        {
            Time.fixedDeltaTime = QualityManager.selected.fixedDeltaTime;

            // Music plays only when the EnableMusic pref is 1, and it defaults to 1.
            if (PlayerPrefs.GetInt("EnableMusic", 1) == 1)
            {
                PlayMusic();
            }
        }
    }

    public void PlayMusic()
    {
        CustomAudioSource cas = GetComponent<CustomAudioSource>();

        // The AudioSource's own clip comes first; a CustomAudioSource on the same object is used
        // only when no clip is set.
        audio.volume = 1;

        if (audio.clip) {
            audio.Play();
        } else if (cas) {
            cas.Play();
        }
    }

    public void PauseMusic()
    {
        // Only the AudioSource's clip is paused; music started through CustomAudioSource is not
        // touched here.
        if (audio.clip)
        {
            audio.Pause();
        }
    }

    MenuButton GetButtonTouched()
    {
        MenuButton button = null;
        RaycastHit hit;
        // The GUI layer is checked first and plates only if no button was found there. A disabled
        // MenuButton counts as none, so the result is null when nothing usable is hit.
        if (Physics.Raycast(raycastCamera.ScreenPointToRay(GetTouchPosition()), out hit, 200, layerGUI))
        {
            button = (MenuButton)hit.transform.gameObject.GetComponent(typeof(MenuButton));
        }
        if (!button && Physics.Raycast(raycastCamera.ScreenPointToRay(GetTouchPosition()), out hit, 200, layerPlates))
        {
            button = (MenuButton)hit.transform.gameObject.GetComponent(typeof(MenuButton));
        }

        if (button && !button.enabled)
        {
            button = null;
        }

        return button;
    }

    /// <summary>
    /// Separator buttons do nothing. The delay argument is only stored in currentPressedDelay; the
    /// wait before handling comes from button.delay.
    /// </summary>
    public void HandleButton(MenuButton button, float delay, bool pressed)
    {
        if (button.buttonType == ButtonType.Separator)
        {
            return;
        }

        currentPressedDelay = delay;
        // Press sound, unless the button opts out: the button's custom sound if it has one,
        // otherwise pressedSfx.
        if (!button.ignorePressSfx && pressed)
        {
            if (button.customSfx)
            {
                button.PlayCustomSfx();
            }
            else
            {
                AudioSource.PlayClipAtPoint(pressedSfx, Vector3.zero);
            }
        }

        // to avoid issues with wrong behaviour, delayed instructions will only delay it's first instruction, the others will be instant execution
        if (button.delay > Mathf.Epsilon)
        {
            // A delayed button blocks input and schedules the parameterless overload by name.
            // There is one slot, so scheduling again before it fires replaces the earlier button.
            delayedButton = button;
            delayedButtonPressed = pressed;
            EnableInput(false);
            Invoke("HandleButton", button.delay);
        }
        else
        {
            delayedButton = null;
            HandleButton(button, pressed);
        }
    }

    /// <summary>
    /// Target of the Invoke above. It turns input back on before dispatching, so a handler that
    /// disables input again wins.
    /// </summary>
    public void HandleButton()
    {
        if (delayedButton != null)
        {
            EnableInput(true);
            HandleButton(delayedButton, delayedButtonPressed);
            delayedButton = null;
        }
    }

    public void HandleButton(MenuButton button, bool pressed)
    {
        if (button.buttonType == ButtonType.Separator)
        {
            return;
        }

        // Set when the pause or shop handler has already closed its overlay. The activateMenu
        // switch below is then skipped and the slider is turned off instead.
        bool ignoreFadeOut = false;

        switch (currentMenu.menuType)
        {
            case MenuType.Main:
                HandleMainMenu(button);
                break;
            case MenuType.SelectWorld:
                HandleWorldSelector(button);
                break;
            case MenuType.SelectLevel:
                HandleLevelSelector(button);
                break;
            case MenuType.Options:
                HandleOptionsMenu(button);
                break;
            case MenuType.Info:
                HandleInfo(button);
                break;
            case MenuType.GUIMain:
                HandleGUIMain(button);
                break;
            case MenuType.GUIPause:
                ignoreFadeOut = HandleGUIPause(button);
                break;
            case MenuType.GUIShop:
                ignoreFadeOut = HandleGUIShop(button);
                break;
            case MenuType.GUISuccess:
                HandleGUISuccess(button);
                break;
            case MenuType.GUIFailed:
                HandleGUIFailed(button);
                break;
            case MenuType.GUIBalls:
                HandleGUIBalls(button);
                break;
            case MenuType.GUITutorial:
                HandleGUITutorial(button);
                break;
            case MenuType.GUIUnlocked:
                HandleGUIUnlocked(button);
                break;
            case MenuType.Start:
            default:
                break;
        }

        // Show and Hide buttons toggle themselves. Back buttons, and overlays closed by a handler,
        // turn off the current menu's slider.
        if (button.buttonType == ButtonType.Show)
        {
            button.Show();
        }
        else if (button.buttonType == ButtonType.Hide)
        {
            button.Hide();
        }
        else if( button.buttonType == ButtonType.Back || ignoreFadeOut ) {
            if( currentMenu.slider ) {
                currentMenu.slider.ActivateSlide( false );
            }
        }

        // Sent to the button and its children after type handling, whether or not anyone receives
        // it.
        button.BroadcastMessage("OnPressed", SendMessageOptions.DontRequireReceiver);

        // Any button with an activateMenu switches menus after its handler ran, so handlers only
        // add side effects to the switch.
        if (button.activateMenu != null && !ignoreFadeOut)
        {
            if (currentMenu.slider)
            {
                currentMenu.slider.ActivateSlide(false);
            }
            SwitchToMenu(button);
        }

    }

    void HandleMainMenu(MenuButton button)
    {
        // Play only blocks input and, if an unlock is pending, starts the unlock animation; the
        // menu change itself comes from the button's activateMenu.
        if (button.buttonType == ButtonType.Play)
        {
            EnableInput(false);

            int mustUnlockWorld = PlayerPrefs.GetInt("UnlockWorld", 0);
            if (mustUnlockWorld > 0)
            {
                UnlockWorld(mustUnlockWorld);
            }
        }

        // Options resets the credits scroll, so it starts from the top each time settings is
        // opened.
        if (button.buttonType == ButtonType.Options)
        {
            TestFlightUnity.PassCheckpoint("settings_screen", true);
            EnableInput(false);
            MenuScroll ms = credits.GetComponent<MenuScroll>();
            ms.Reset();
        }

        if (button.buttonType == ButtonType.News)
        {
            TestFlightUnity.PassCheckpoint("i_screen", true);
        }

        if (button.buttonType == ButtonType.Quit)
        {
            Application.Quit();
        }

        // Achievements open only when the leaderboard service reports the player as logged in.
        if (button.buttonType == ButtonType.Achievements && GameCenterWrapper.instance && GameCenterWrapper.instance.checkGCLogged())
        {
            TestFlightUnity.PassCheckpoint("button_achievments", true);
            GameCenterWrapper.instance.showAchievements();
        }

        if (button.buttonType == ButtonType.Leaderboards && GameCenterWrapper.instance.checkGCLogged() && GameCenterWrapper.instance)
        {
            TestFlightUnity.PassCheckpoint("button_leaderboard", true);
            GameCenterWrapper.instance.showLeaderboards("CK3_ScoreGlobal");
        }

    }

    void HandleWorldSelector(MenuButton button)
    {
        // Back, World and Classic use slider.homeIcon directly, so the world selector needs a
        // slider.
        MenuSlider slider = currentMenu.slider;

        if (button.buttonType == ButtonType.Back)
        {
            EnableInput(false);
            slider.homeIcon.Show(false);
        }

        if (button.buttonType == ButtonType.World)
        {
            // World buttons hold a world number counted from 1. For example, intValue 3 selects
            // world index 2 in Normal mode.
            GameStatusSingleplayer.gameMode = GameMode.Normal;

            EnableInput(false);
            slider.homeIcon.Show(false);

            GameSettings.instance.selectedWorld = button.intValue - 1;

            if (currentMenu.slider)
            {
                currentMenu.slider.ActivateSlide(false);
            }

            // The level selector is moved 15 units above the pressed world's parent and turned off
            // and on, the same way Start restores it.
            Vector3 offsetpos = new Vector3(0, 15, 0);
            MenuLevel.delay = 0.2f;
            levelSelector.gameObject.SetActive(false);
            Vector3 p = button.transform.parent.position + offsetpos;
            p.z = levelSelector.transform.position.z;
            levelSelector.transform.position = p;
            levelSelector.gameObject.SetActive(true);
        }

        // Dot buttons jump the slider to a slot counted from 1, but only once its dotTimeout has
        // run out.
        if (button.buttonType == ButtonType.Dot)
        {
            if (currentMenu.slider && currentMenu.slider.dotTimeout <= 0)
            {
                currentMenu.slider.SetSlot(button.intValue - 1);
            }
        }


        // Classic buttons load a level directly. The change to activateMenu persists on the
        // button, so HandleButton does not switch menus.
        if (!button.locked && button.buttonType == ButtonType.Classic)
        {
            GameStatusSingleplayer.gameMode = GameMode.Classic;

            EnableInput(false);
            slider.homeIcon.Show(false);

            GameSettings.instance.selectedWorld = button.intValue - 1;

            if (currentMenu.slider)
            {
                currentMenu.slider.ActivateSlide(false);
            }

            button.activateMenu = null;

            // Random Classic start picks 0 to 19, since the integer Range leaves out its upper
            // bound.
            if (GameSettings.instance.randomClassicLevels)
            {
                GameSettings.instance.selectedLevel = UnityEngine.Random.Range(0, 20);
            }
            else
            {
                GameSettings.instance.selectedLevel = 0;
            }

            GameSettings.instance.isNewGame = true;
            // The load waits currentPressedDelay, and LoadLevelC then fades to black before
            // loading.
            Invoke("LoadLevelC", currentPressedDelay);
        }

        // CUSTOM BUTTONS

        if (button.buttonType == ButtonType.Facebook && GameCenterWrapper.instance.checkInternetConnection()) {
            // The social web pages open only when an internet connection is reported.
            EtceteraBinding.showWebPage("https://www.facebook.com/lorlarix.fan", false);
        }

        if (button.buttonType == ButtonType.Twitter && GameCenterWrapper.instance.checkInternetConnection()) {
            EtceteraBinding.showWebPage("https://twitter.com/lorlarixgames", false);
        }


        if (button.buttonType == ButtonType.News)
        {
            // Starts push registration. The registration event handlers then hide the notification
            // buttons and set the enabled flag.
            Notifications.RegisterToUrbanAirShip();
        }

        if (button.buttonType == ButtonType.Leaderboards)
        {
            // Board name for the world number the button holds.
            string boardName = GameStatusSingleplayer.GetBoardName(button.intValue);

            if (GameCenterWrapper.instance && GameCenterWrapper.instance.checkGCLogged())
            {
                GameCenterWrapper.instance.showLeaderboards(boardName);
            }
        }
    }

    void HandleLevelSelector(MenuButton button)
    {
        if (button.buttonType == ButtonType.Back)
        {
            // Going back while an unlock is pending darkens the screen again and sets
            // unlockSequence, which blocks input.
            int mustUnlockWorld = PlayerPrefs.GetInt("UnlockWorld", 0);
            if (mustUnlockWorld > 0)
            {
                UnlockSequence(false);
            }
        }

        if (button.buttonType == ButtonType.Level)
        {
            EnableInput(false);

            // Level buttons hold a level number counted from 1, so intValue 1 selects level index
            // 0.
            GameSettings.instance.selectedLevel = button.intValue - 1;

            GameSettings.instance.isNewGame = true;
            Invoke("LoadLevelC", currentPressedDelay);
        }

        if (button.buttonType == ButtonType.Scores)
        {
            // Sent without DontRequireReceiver, so Unity logs an error if nothing under the menu
            // handles SwitchScore.
            currentMenu.gameObject.BroadcastMessage("SwitchScore");
        }

        if (button.buttonType == ButtonType.News)
        {
            Notifications.RegisterToUrbanAirShip();
        }

    }

    public void RecreateFX()
    {
        // Creates the effect only when missing, for example after a destroyed scene object. When a
        // LevelSpawner exists, the effect is parented to it.
        if (localTouchFX == null)
        {
            localTouchFX = (TouchFX)GameObject.Instantiate(touchFX);
            if (LevelSpawner.instance)
            {
                localTouchFX.transform.parent = LevelSpawner.instance.transform;
            }
        }
    }

    public void SetMultiplier(int multiplier)
    {
        scoreMultiplier = multiplier;
    }

    public void ShowNewRecord(bool show)
    {
        if (newRecord)
        {
            newRecord.SetActive(show);
        }
    }

    void LoadLevel(string level_name)
    {
        // Every scene change goes through the "Loading" scene, with the real target passed in the
        // static Loading.loadLevel.
        Loading.loadLevel = level_name;
        Application.LoadLevel("Loading");
    }

    void LoadLevelC()
    {
        EnableInput(false);
        // Fades to black, and DelayedLoadLevel runs once the fade ends.
        cameraFX.FadeOut_Color(new Callback(DelayedLoadLevel), Color.black);
    }


    void HandleOptionsMenu(MenuButton button)
    {
        if (button.buttonType == ButtonType.Restart)
        {
            TestFlightUnity.PassCheckpoint("button_reset", true);
            // Only shows a confirmation alert. The reset happens in EvAlertButtonClicked when the
            // tapped label matches the first button's localized text.
            string[] buttons = { LocalizationManager.singleton.GetText("ID_SYS_021"), LocalizationManager.singleton.GetText("ID_SYS_020") };
            EtceteraBinding.showAlertWithTitleMessageAndButtons(string.Empty, LocalizationManager.singleton.GetText("ID_SYS_019"), buttons);
        }

        if (button.buttonType == ButtonType.SwitchLanguage)
        {
            LocalizationManager.singleton.SwitchLanguage();
        }

        if (button.buttonType == ButtonType.Gift && GameCenterWrapper.instance.checkInternetConnection())
        {
            Application.OpenURL(SocialManager.singleton.giftLink);
        }
    }

    void HandleInfo(MenuButton button)
    {
        // Global board category, used for both the challenge check and the leaderboard button.
        string gcCategory = "CK3_ScoreGlobal";

        if (button.buttonType == ButtonType.ChallengeFriends && GameCenterWrapper.instance.checkGCLogged())
        {
            int currentScore = GameSettings.instance.totalScore;

            // A challenge is offered only if the button is unlocked and none was sent yet for this
            // score. The button is remembered so it can be told to Detach after the player
            // confirms.
            if (!button.locked && !GameCenterWrapper.instance.isChallengeSent(currentScore, gcCategory))
            {
                TestFlightUnity.PassCheckpoint("button_challange", true);
                string[] buttons = { LocalizationManager.singleton.GetText("ID_SYS_004"), LocalizationManager.singleton.GetText("ID_SYS_005") };
                detachObject = button.gameObject;
                EtceteraBinding.showAlertWithTitleMessageAndButtons(string.Empty, LocalizationManager.singleton.GetText("ID_SYS_022"), buttons);
            }
        }

        if (button.buttonType == ButtonType.Leaderboards && GameCenterWrapper.instance.checkGCLogged() && GameCenterWrapper.instance)
        {
            GameCenterWrapper.instance.showLeaderboards(gcCategory);
        }

        if (button.buttonType == ButtonType.News)
        {
            TestFlightUnity.PassCheckpoint("button_news", true);
            if (newsPage != null)
            {
                newsPage.OpenNewsPage();
            }
        }
    }

    void HandleGUIMain(MenuButton button)
    {
        // Pause stops the game and shows the button's own target. The overlay menu itself comes
        // from activateMenu.
        if (button.buttonType == ButtonType.Pause)
        {
            EnableInput(false);
            GameStatusSingleplayer.instance.Pause(true);
            button.Show();
        }

        // Restart from the main game GUI is handled only in Normal mode. Raising the GUI camera's
        // depth to 10 makes it render after cameras with lower depth during the fade.
        if (button.buttonType == ButtonType.Restart && GameStatusSingleplayer.gameMode == GameMode.Normal)
        {
            EnableInput(false);
            instance.guiCamera.camera.depth = 10;
            cameraFX.FadeOut_Color(new Callback(DelayedRestartLevel), Color.black);
        }
    }

    bool HandleGUIPause(MenuButton button)
    {
        // Back closes the pause overlay by hand: fade it out, go back to previousMenu and lift the
        // blur. Returning true stops HandleButton from also switching to activateMenu.
        if (button.buttonType == ButtonType.Back)
        {
            EnableInput(false);
            currentMenu.gameObject.BroadcastMessage("OnFadeOut", SendMessageOptions.DontRequireReceiver);
            currentMenu = currentMenu.previousMenu.GetComponent<MenuObject>();
            button.Hide();
            CameraControl.instance.StartBlur(-2f);

            return true;
        }

        if (button.buttonType == ButtonType.Restart)
        {
            EnableInput(false);
            currentMenu.gameObject.BroadcastMessage("OnFadeOut", SendMessageOptions.DontRequireReceiver);
            currentMenu = currentMenu.previousMenu.GetComponent<MenuObject>();
            button.Hide();
            instance.guiCamera.camera.depth = 10;
            // Restart and Quit also go back to previousMenu first, then fade to black; their
            // callbacks end the level and either restart it or load the menu. Both return false.
            cameraFX.FadeOut_Color(new Callback(DelayedRestartLevel), Color.black);
        }

        if (button.buttonType == ButtonType.Quit)
        {
            EnableInput(false);
            currentMenu.gameObject.BroadcastMessage("OnFadeOut", SendMessageOptions.DontRequireReceiver);
            currentMenu = currentMenu.previousMenu.GetComponent<MenuObject>();
            button.Hide();
            instance.guiCamera.camera.depth = 10;
            cameraFX.EnableAudioFade(true);
            cameraFX.FadeOut_Color(new Callback(DelayedLoadMenu), Color.black);
        }

        return false;

    }

    bool HandleGUIShop(MenuButton button)
    {
        // Back or Pause closes the shop the same way pause Back does.
        if (button.buttonType == ButtonType.Back || button.buttonType == ButtonType.Pause)
        {
            EnableInput(false);
            currentMenu.gameObject.BroadcastMessage("OnFadeOut", SendMessageOptions.DontRequireReceiver);
            currentMenu = currentMenu.previousMenu.GetComponent<MenuObject>();
            button.Hide();
            CameraControl.instance.StartBlur(-2f);

            return true;
        }

        // Buying some cans
        if (button.buttonType == ButtonType.BuyCans)
        {
            // Pack sizes by intValue: 1 gives 1000, 2 gives 6000, 3 gives 15000 and 4 gives 50000.
            // Any other value adds 0.
            int newCans = 0;

            if (button.intValue == 1)
            {
                newCans = 1000;
            }
            else if (button.intValue == 2)
            {
                newCans = 6000;
            }
            else if (button.intValue == 3)
            {
                newCans = 15000;
            }
            else if (button.intValue == 4)
            {
                newCans = 50000;
            }


            GameSettings.instance.cansTotal += newCans;
            // The same amount is also added to the cans-knocked achievement counter.
            Achievements.instance.CansKnocked += newCans;
        }

        return false;
    }

    void ShowCongratulations(Callback callback)
    {
        // The callback waits until Back is pressed on the congratulations screen, which is a
        // GUIUnlocked menu, and then runs after the fade.
        delayedCongratulationsFinish = callback;
        currentMenu.gameObject.BroadcastMessage("EndSequence", SendMessageOptions.DontRequireReceiver);
        SwitchToMenu(congratulationsMenu);
    }

    int GetWorldScore()
    {
        // Saved best score of the selected world: the Classic table in Classic mode, the normal
        // table otherwise.
        int worldIndex = GameSettings.instance.selectedWorld;
        int currentScore = 0;

        if (GameStatusSingleplayer.gameMode == GameMode.Classic)
        {
            currentScore = GameSettings.instance.GetWorldScoreClassic(worldIndex);
        }
        else
        {
            currentScore = GameSettings.instance.GetWorldScore(worldIndex);
        }
        return currentScore;
    }


    void HandleGUISuccess(MenuButton button)
    {
        // After an unlock, leaving the success screen goes through the congratulations screen
        // first, and the chosen action runs as its stored callback.
        if (GuiSuccess.unlocked)
        {
            if (button.buttonType == ButtonType.Next)
            {
                EnableInput(false);
                ShowCongratulations(new Callback(DelayedLoadNextLevel));
            }

            if (button.buttonType == ButtonType.Restart)
            {
                EnableInput(false);

                // Restart from the last active world skips congratulations and fades straight to a
                // restart.
                if (GameSettings.instance.selectedWorld < GameSettings.instance.GetActiveWorldsNum())
                {
                    ShowCongratulations(new Callback(DelayedRestartLevel));
                }
                else // it's the last world, there is no congratulations because there is no unlock
                {
                    currentMenu.gameObject.BroadcastMessage("EndSequence", SendMessageOptions.DontRequireReceiver);
                    cameraFX.FadeOut_Color(new Callback(DelayedRestartLevel), Color.black);
                }


            }

            if (button.buttonType == ButtonType.Quit)
            {
                EnableInput(false);
                ShowCongratulations(new Callback(DelayedLoadMenu));
            }
        }
        else
        {
            if (button.buttonType == ButtonType.Next)
            {
                EnableInput(false);
                currentMenu.gameObject.BroadcastMessage("EndSequence", SendMessageOptions.DontRequireReceiver);
                cameraFX.FadeOut_Color(new Callback(DelayedLoadNextLevel), Color.black);
            }

            if (button.buttonType == ButtonType.Restart)
            {
                EnableInput(false);
                instance.guiCamera.camera.depth = 10;
                currentMenu.gameObject.BroadcastMessage("EndSequence", SendMessageOptions.DontRequireReceiver);
                cameraFX.FadeOut_Color(new Callback(DelayedRestartLevel), Color.black);
            }

            if (button.buttonType == ButtonType.Quit)
            {
                EnableInput(false);
                instance.guiCamera.camera.depth = 10;
                currentMenu.gameObject.BroadcastMessage("EndSequence", SendMessageOptions.DontRequireReceiver);
                cameraFX.EnableAudioFade(true);    //fade out
                cameraFX.FadeOut_Color(new Callback(DelayedLoadMenu), Color.black);

            }
        }

        // Board name for the selected world, counted from 1.
        string gc_cat = GameStatusSingleplayer.GetBoardName(GameSettings.instance.selectedWorld + 1);

        if (button.buttonType == ButtonType.ChallengeFriends && GameCenterWrapper.instance.checkGCLogged())
        {
            // Unlike HandleInfo, the object that receives Detach is the Classic results GUI, not
            // the button.
            GuiClassicFinished gcf = GameStatusSingleplayer.instance.guiClassic.gameObject.GetComponent<GuiClassicFinished>();
            int currentScore = GetWorldScore();

            if (!button.locked && !GameCenterWrapper.instance.isChallengeSent(currentScore, gc_cat))
            {
                TestFlightUnity.PassCheckpoint("button_challange_endless", true);
                string[] buttons = { LocalizationManager.singleton.GetText("ID_SYS_004"), LocalizationManager.singleton.GetText("ID_SYS_005") };
                detachObject = gcf.gameObject;
                EtceteraBinding.showAlertWithTitleMessageAndButtons(string.Empty, LocalizationManager.singleton.GetText("ID_SYS_022"), buttons);
            }
        }

        if (button.buttonType == ButtonType.Facebook)
        {
            // The localized text is formatted with the world score as its {0} argument.
            string textToPublish = LocalizationManager.singleton.GetText("ID_SYS_009");
            textToPublish = string.Format(textToPublish, GetWorldScore());

            if( SocialManager.singleton ) {
                SocialManager.singleton.LaunchFacebook(textToPublish);
            }
        }

        if (button.buttonType == ButtonType.Twitter)
        {
            string textToPublish = LocalizationManager.singleton.GetText("ID_SYS_009");
            textToPublish = string.Format(textToPublish, GetWorldScore());

            if (SocialManager.singleton)
            {
                SocialManager.singleton.LaunchTwitter(textToPublish);
            }
        }

        if (button.buttonType == ButtonType.News)
        {
            Notifications.RegisterToUrbanAirShip();
        }

    }

    void HandleGUIFailed(MenuButton button)
    {
        if (button.buttonType == ButtonType.Restart)
        {
            EnableInput(false);
            currentMenu.gameObject.BroadcastMessage("OnFadeOut", SendMessageOptions.DontRequireReceiver);
            currentMenu = currentMenu.previousMenu.GetComponent<MenuObject>();
            button.Hide();
            cameraFX.FadeOut_Color(new Callback(DelayedRestartLevel), Color.black);
        }

        if (button.buttonType == ButtonType.Quit)
        {
            EnableInput(false);
            currentMenu.gameObject.BroadcastMessage("OnFadeOut", SendMessageOptions.DontRequireReceiver);
            currentMenu = currentMenu.previousMenu.GetComponent<MenuObject>();
            button.Hide();
            instance.guiCamera.camera.depth = 10;
            cameraFX.EnableAudioFade(true);    //fade out
            cameraFX.FadeOut_Color(new Callback(DelayedLoadMenu), Color.black);
        }
    }

    void HandleGUIBalls(MenuButton button)
    {
        bool closeMenu = false;

        if (button.buttonType == ButtonType.UpgradeBall)
        {
            // Upgrading costs 500 cans, and ballsLevel goes up only from below 4, so it tops out
            // at 4. The menu closes even when the player cannot afford it.
            int cost = 500;
            
            if (GameSettings.instance.cansTotal >= cost && GameSettings.instance.ballsLevel < 4)
            {
                GameSettings.instance.ballsLevel++;
                GameSettings.instance.cansTotal -= cost;
            }

            closeMenu = true;
        }

        if (button.buttonType == ButtonType.SkipLevel)
        {
            // Skipping costs 50 cans. SkipLevel then runs after 2 s, and the menu stays open for
            // that time.
            int cost = 50;
            if (GameSettings.instance.cansTotal >= cost)
            {
                GameSettings.instance.cansTotal -= cost;
                EnableInput(false);

                Invoke("SkipLevel", 2f);
            }
        }

        if (button.buttonType == ButtonType.Powerup)
        {
            // intValue counts from 1 and is clamped into the array. For example, 0 maps to index 0
            // and a value past the end maps to the last powerup.
            int index = Mathf.Clamp(button.intValue - 1, 0, GameStatusSingleplayer.instance.ballPowerups.Length - 1);
            ShopItem powerup = GameStatusSingleplayer.instance.ballPowerups[ index ];

            if (GameSettings.instance.cansTotal >= powerup.cost) {
                GameStatusSingleplayer.instance.UpgradeBall(GameStatusSingleplayer.instance.selectedBall, index);
                GameSettings.instance.cansTotal -= powerup.cost;
            }

            closeMenu = true;
        }
        
        // Closing unpauses, lifts the blur and returns to the menu that was open before the ball
        // selector.
        if (closeMenu) 
		{
            EnableInput(false);
            GameStatusSingleplayer.instance.Pause(false);
            CameraControl.instance.StartBlur(-2.5f);
            SwitchToMenu(ballSelector.previousMenu.GetComponent<MenuObject>());
		}

    }

    void HandleGUITutorial(MenuButton button)
    {
        if (button.buttonType == ButtonType.Back)
        {
            button.Hide();
            EnableInput(false);
            // Balls are created only after the blur finishes, since CreateBalls is passed as the
            // blur's callback.
            CameraControl.instance.StartBlur(-2.5f, new Callback(GameStatusSingleplayer.instance.CreateBalls));
        }
    }

    void HandleGUIUnlocked(MenuButton button)
    {
        if (button.buttonType == ButtonType.Back)
        {
            EnableInput(false);
            // Fades out and then runs whatever ShowCongratulations stored.
            cameraFX.FadeOut_Color(delayedCongratulationsFinish, Color.black);
        }

        if (button.buttonType == ButtonType.Facebook  && GameCenterWrapper.instance.checkInternetConnection())
        {
            EtceteraBinding.showWebPage("https://www.facebook.com/lorlarix.fan", false);
        }

        if (button.buttonType == ButtonType.Twitter  && GameCenterWrapper.instance.checkInternetConnection())
        {
            EtceteraBinding.showWebPage("https://twitter.com/lorlarixgames", false);
        }
    }

    public void SwitchToMenu(MenuObject menu)
    {
        EnableInput(false);
        targetMenu = menu;

        // Distance is measured in x and y only. Menus more than 2 units apart use the spring
        // animation; for example, menus at (0,0) and (0,1.5) switch at once through OnFadeOutEnd.
        Vector3 currPos = currentMenu.transform.position;
        Vector3 targetPos = targetMenu.transform.position;
        currPos.z = targetPos.z = 0;
        
        if (Vector3.Distance(currPos, targetPos) > 2)
        {
            if (localTouchFX)
            {
                // Clears live particles so the touch effect does not hang in place while the
                // camera moves.
                localTouchFX.particleSystem.SetParticles(null, 0);
            }

            springAnimTimer = cameraSpringAnimTime;
        }
        else
        {
            OnFadeOutEnd();
        }

        // With the timer at zero, Update no longer moves the camera or calls OnFadeOutEnd for this
        // switch.
        if (freezedIngameGui)
        {
            springAnimTimer = 0;
            freezedIngameGui = false;
        }
    }

    public void SwitchToMenu(MenuButton button)
    {
        EnableInput(false);
        targetMenu = button.activateMenu;

        // Stars are hidden during the move, and OnFadeOutEnd shows them again if the new menu has
        // showStars set.
        ShowStars(false);

        if (isGame)
        {
            Vector3 currPos = currentMenu.transform.position;
            Vector3 targetPos = targetMenu.transform.position;

            currPos.z = targetPos.z = 0;

            if (Vector3.Distance(currPos, targetPos) > 2)
            {
                if (localTouchFX)
                {
                    localTouchFX.particleSystem.SetParticles(null, 0);
                }

                springAnimTimer = cameraSpringAnimTime;
            }
            else
            {
                OnFadeOutEnd();
            }
        }
        else
        {
            AudioSource.PlayClipAtPoint(swapScreenSfx, Vector3.zero);

            // The camera move finishes by calling OnFadeOutEnd, which completes the switch and
            // turns input back on. The target is activated and told to fade in at the same time.
            cameraAnimator.MoveCamera(targetMenu.GetTargetPosition(), targetMenu.GetOffset(), targetMenu.rotation, null, button.animationTimeModifier, 0.4f, currentPressedDelay, new Callback(OnFadeOutEnd));

            if (!targetMenu.gameObject.activeSelf)
            {
                targetMenu.gameObject.SetActive(true);
            }

            targetMenu.gameObject.BroadcastMessage("OnFadeIn", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void EnableInput(bool enable)
    {
        handleButtons = enable;
    }

    public bool IsInputEnabled()
    {
        // Input counts as enabled only if it is turned on and no unlock sequence is running,
        // matching the gate in Update.
        return handleButtons && !unlockSequence;
    }

    Vector2 GetTouchPosition()
    {
        // The first touch, when there is one, takes the place of the mouse position.
        Vector2 pos = (Vector2)Input.mousePosition;
        if (Input.touches.Length > 0)
        {
            pos = Input.GetTouch(0).position;
        }

        return pos;
    }

    public void DelayedBack()
    {
        // Only records the request; Update carries it out on the next frame that handles input.
        delayedBack = true;
    }

    private void DelayedLoadLevel()
    {
        if (isGame && GameStatusSingleplayer.instance)
        {
            GameStatusSingleplayer.instance.LevelEnd();
        }

        string level_name = GameSettings.instance.GetSelectedWorldName();

        AudioManager.Clear();

        // The debug console can force a world: forceWorldIdx 4 loads "W05", padded to two digits.
        if (DebugConsole.forceWorldIdx >= 0)
        {
            LoadLevel("W" + String.Format("{0:d2}", DebugConsole.forceWorldIdx + 1));     //Force world select with debug console
        }
        else
        {
            LoadLevel(level_name);      //Normal behaviour
        }
    }

    private void DelayedRestartLevel()
    {
        if (isGame && GameStatusSingleplayer.instance)
        {
            GameStatusSingleplayer.instance.LevelEnd();
        }

        // Classic restarts pick a new level: random from 0 to GetLevelsNum() - 1, or 0 when not
        // random.
        if (GameStatusSingleplayer.gameMode == GameMode.Classic)
        {
            if (GameSettings.instance.randomClassicLevels)
            {
                GameSettings.instance.selectedLevel = UnityEngine.Random.Range(0, GameSettings.instance.GetLevelsNum());
            }
            else
            {
                GameSettings.instance.selectedLevel = 0;
            }
        }

        GameStatusSingleplayer.instance.RestartLevel(true);
    }

    private void DelayedLoadNextLevel()
    {
        EnableInput(false);

        if (isGame && GameStatusSingleplayer.instance)
        {
            GameStatusSingleplayer.instance.LevelEnd();
        }

        // s_level is the index of the next level. If it reaches levelsNum in Normal mode, the
        // world is done.
        int s_world = GameSettings.instance.selectedWorld;
        int s_level = GameSettings.instance.selectedLevel + 1;
        int levelsNum = GameSettings.instance.GetLevelsNum();

        UpdateScores();

        //RANDOMIZE LEVEL SELECTION
        if (GameStatusSingleplayer.gameMode == GameMode.Classic)
        {
            // Classic sets the freeze flag, so the next SwitchToMenu skips its spring animation.
            freezedIngameGui = true;
            if (scoreMultiplierText)
            {
                if (scoreMultiplier <= 1)
                {
                    scoreMultiplierText.gameObject.SetActive(false);
                }
                else
                {
                    if (!scoreMultiplierText.gameObject.activeSelf)
                    {
                        scoreMultiplierText.gameObject.SetActive(true);
                    }
                    scoreMultiplierText.text = scoreMultiplier.ToString();
                }
            }
            
            if (GameSettings.instance.randomClassicLevels)
            {
                // Random picks from -1 to levelsNum - 2, because the increment below adds one,
                // giving 0 to levelsNum - 1.
                GameSettings.instance.selectedLevel = UnityEngine.Random.Range(0, levelsNum) - 1;
            }
            else
            {
                // Without custom levels, Classic wraps past the end. For example, with 10 levels
                // and level 9 done, selectedLevel becomes -1 and then 0.
                if (s_level >= levelsNum && !GameSettings.instance.customClassicLevels)
                {
                    GameSettings.instance.selectedLevel = -1;
                }
            }

            // Classic forces s_level to 1, so it keeps going below instead of returning to the
            // menu when there is more than one level.
            s_level = 1;
        }

        if (s_level >= levelsNum)
        {
            // For example, finishing world index 0 stores 1. The menu scene's Start then sees a
            // value above 0 and FinishWorld selects world index 1.
            finishedWorld = s_world + 1;
            Achievements.instance.Save();
            AudioManager.Clear();
            LoadLevel("Menu");
        }
        else
        {
            GameSettings.instance.selectedLevel++;
            GameStatusSingleplayer.instance.RestartLevel(false);
        }
    }

    private void DelayedLoadMenu()
    {
        if (isGame && GameStatusSingleplayer.instance)
        {
            GameStatusSingleplayer.instance.LevelEnd();
        }
        // Tells the menu scene's Start to skip the unlock sequence after a quit.
        quitPressed = true;
        Achievements.instance.Save();
        AudioManager.Clear();
        LoadLevel("Menu");
    }

    public void SkipLevel()
    {
        EnableInput(false);
        // Fades to black and then moves on exactly like Next.
        cameraFX.FadeOut_Color(new Callback(DelayedLoadNextLevel), Color.black);
    }

    void OnFadeOutEnd()
    {
        if (mainLight)
        {
            // The main light's animation restarts from the beginning on every menu switch.
            mainLight.animation.Rewind();
        }

        if (!isGame)
        {
            // In the menu scene, a different target means the old menu is faded out and
            // deactivated.
            if (currentMenu != targetMenu)
            {
                currentMenu.gameObject.BroadcastMessage("OnFadeOut", SendMessageOptions.DontRequireReceiver);
                currentMenu.gameObject.SetActive(false);
            }
            else if (currentMenu != null) // we are using the same menu , get all other menus a put them to sleep.
            {
                Vector3 oldPos = guiCamera.transform.position;
                foreach (Transform child in currentMenu.transform.parent)
                {
                    if (child.gameObject != currentMenu.gameObject && child.gameObject.GetComponent<MenuObject>())
                    {
                        Vector3 newPos = child.position;
                        newPos.z = guiCamera.transform.position.z;
                        guiCamera.transform.position = newPos;
                        Camera.mainCamera.Render();
                        child.gameObject.SetActive(false);
                    }
                }
                guiCamera.transform.position = oldPos;
            }
        }

        // The switch is complete here. Leaving targetMenu null is how Update knows no swap is
        // pending.
        currentMenu = targetMenu;
        targetMenu = null;

        if (isGame)
        {
            // In game the camera snaps to the new menu's startPosition, keeping its own z.
            Vector3 newPosition = currentMenu.startPosition;
            newPosition.z = guiCamera.transform.position.z;
            guiCamera.transform.position = newPosition;
        }

        if (currentMenu.slider)
        {
            currentMenu.slider.ActivateSlide(true);
        }

        ShowStars(currentMenu.showStars);

        // During an unlock sequence input stays off, even though the menu changed.
        if (!unlockSequence)
        {
            EnableInput(true);
        }

        // In game the new menu is told to fade in. In the menu scene the screen fade is reversed
        // instead.
        if (isGame)
        {
            currentMenu.gameObject.BroadcastMessage("OnFadeIn", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            cameraFX.FadeIn(null);
        }
    }

    void ShowStars(bool show)
    {
        // Does nothing unless both the star label and starsToggle are set.
        if (collectedStars && starsToggle != null)
        {
            if (show)
            {
                starsToggle.Show();
            }
            else
            {
                starsToggle.Hide();
            }
        }
    }

    void FinishWorld()
    {
        // finishedWorld holds the finished world's index plus 1, so this selects and slides to the
        // world after the finished one. It then resets to -1 and clears the unlock block.
        GameSettings.instance.selectedWorld = finishedWorld;
        worldSelector.slider.SetSlot(finishedWorld);
        worldSelector.slider.GetTargetPosition(false);
        finishedWorld = -1;
        EnableInput(true);
        unlockSequence = false;
    }

    public void UnlockSequence(bool force_ambient)
    {
        // Darkens the padlock of the pending world when one is found. unlockSequence is set either
        // way, so input stays blocked.
        int mustUnlockWorld = PlayerPrefs.GetInt("UnlockWorld", 0);
        if (mustUnlockWorld > 0)
        {
            MenuWorld world = GetWorldUnlocked(mustUnlockWorld);
            if (world != null)
            {
                world.padlockDest.ScreenDarken(force_ambient);
            }
        }
        unlockSequence = true;
    }

    public void UnlockWorld()
    {
        // Clears any finished world and moves the slider to the unlocked world's slot, unlock - 1.
        finishedWorld = -1;
        int mustUnlockWorld = PlayerPrefs.GetInt("UnlockWorld", 0);
        UnlockWorld(mustUnlockWorld);
        worldSelector.slider.SetSlot(mustUnlockWorld - 1);
    }

    void UnlockWorld(int unlock)
    {
        MenuWorld world = GetWorldUnlocked(unlock);

        // The pending unlock is cleared before the animation, so it is used only once. The
        // selected world becomes unlock - 1.
        PlayerPrefs.SetInt("UnlockWorld", 0);
        GameSettings.instance.selectedWorld = unlock - 1;
        worldSelector.gameObject.SetActive(true);

        if (world != null)
        {
            ShowUnlockAll(false);

            // Input stays blocked until UnlockWorldFinish clears the flag, once the world's unlock
            // animation is done.
            unlockSequence = true;

            world.Unlock();

            worldSelector.slider.GetTargetPosition(false);

        }

    }

    MenuWorld GetWorldUnlocked(int unlock)
    {
        MenuWorld world = null;

        // Worlds are matched by their first button's intValue, the world number counted from 1.
        // The result is null when none matches.
        for (int i = 0; i < menuWorlds.Length; ++i)
        {
            if (menuWorlds[i].buttons[0].intValue == unlock)
            {
                world = menuWorlds[i];
                break;
            }
        }
        return world;
    }

    public void UnlockWorldFinish()
    {
        unlockSequence = false;
    }

    public void ShowUnlockAll(bool show)
    {
        unlockAll.SetActive(false);
    }

    void UnlockAllSequence()
    {
        // Unlocks everything, then plays the unlock animation for the selected world, since
        // UnlockWorld takes the number counted from 1.
        cameraFX.Flash(Color.black, 0.4f);
        UnlockAll();
        UnlockWorld(GameSettings.instance.selectedWorld + 1);
    }

    public void UnlockAll()
    {
        GameSettings.instance.UnlockAll();
        if (unlockAll)
        {
            // When the world selector is open, OnFadeIn is sent again so the worlds refresh their
            // unlocked look.
            if (currentMenu.menuType == MenuType.SelectWorld)
            {
                worldSelector.gameObject.BroadcastMessage("OnFadeIn", SendMessageOptions.DontRequireReceiver);
            }

            unlockAll.renderer.enabled = false;
            unlockAll.collider.enabled = false;
            ShowUnlockAll(false);
        }
    }

    /*Control the brightness of white texts of the menu*/
    public void SetFontsBrightness(float brightness)
    {
        foreach (Material m in whiteFonts)
        {
            // Color times brightness scales all four channels, alpha included. For example,
            // brightness 0.5 halves the color's red, green, blue and alpha.
            m.color = whiteFontsColor * brightness;
        }
    }

    public void UpdateToBeatPhoto(string id)
    {
        // A repeated id does nothing. An empty id skips the fetch and falls back to the default
        // texture.
        if (id == scoreToBeatPlayerId)
        {
            return;
        }
        scoreToBeatPlayerId = id;
        Texture2D oldTexture = (Texture2D)scoreToBeatAvatar.material.mainTexture;
        Texture2D avatar = null;
        if (id != string.Empty)
        {
            avatar = GameCenterWrapper.instance.GetPlayerPhoto(id);
        }

        if (avatar)
        {
            scoreToBeatAvatar.material.mainTexture = avatar;
        }
        else
        {
            scoreToBeatAvatar.material.mainTexture = scoreToBeatDefaultTexture;
        }

        // The avatar animation plays only when the texture changed. The replaced texture is
        // destroyed unless it is the default, since fetched photos are not used anywhere else.
        if (scoreToBeatAvatar.material.mainTexture != oldTexture)
        {
            if (scoreToBeatAvatar.animation)
            {
                scoreToBeatAvatar.animation.Play();
            }

            if (oldTexture != null && oldTexture != scoreToBeatDefaultTexture)
            {
                Destroy(oldTexture);
            }
        }
    }

    void EvUpdateScoreToBeat(string category)
    {
        // Works out the same world score as GetWorldScore and passes it on as the score to
        // compare.
        int worldIndex = GameSettings.instance.selectedWorld;
        int currentScore = 0;

        if (GameStatusSingleplayer.gameMode == GameMode.Classic)
        {
            currentScore = GameSettings.instance.GetWorldScoreClassic(worldIndex);
        }
        else
        {
            currentScore = GameSettings.instance.GetWorldScore(worldIndex);
        }

        UpdateScoreToBeat(category, currentScore);
    }

    public void UpdateScoreToBeat(string category, int score)
    {
        int worldIndex = GameSettings.instance.selectedWorld;

        // Acts only while this object is active and the event's category is the selected world's
        // board. Unlike UpdateScores, it leaves the labels as they are when no score to beat is
        // found.
        if (gameObject.activeSelf && category == GameStatusSingleplayer.GetBoardName(worldIndex + 1))
        {
            HighScore hs = GameCenterWrapper.instance.GetHiscoreToBeat(GameStatusSingleplayer.GetBoardName(worldIndex + 1), score);
            if (hs != null)
            {
                UpdateToBeatPhoto(hs.playerId);
                scoreToBeatNick.text = hs.alias;
                scoreToBeatValue.text = hs.score.ToString();

                if (scoreToBeatNickLocText != null)
                {
                    scoreToBeatNickLocText.SetForced(true);
                    scoreToBeatNickLocText.UpdateCharacterSize();
                }
            }
        }
    }

    public void UpdateScores()
    {
        int currentScore = 0;
        int worldIndex = GameSettings.instance.selectedWorld;

		// Classic best is the larger of the saved score and, in game, the live score of the
		// current run.
		if( GameStatusSingleplayer.gameMode == GameMode.Classic ) {
			currentScore = GameSettings.instance.GetWorldScoreClassic( worldIndex );
			if( isGame && GameStatusSingleplayer.instance ) {
				currentScore = Mathf.Max( currentScore, GameStatusSingleplayer.instance.GetScore() );
			}
			scoreMyBest.text = currentScore.ToString();
		}
		
		// IF MATCHING SCORE TO BEAT EXIST INSERT NICKNAME AND PHOTO
		if( GameStatusSingleplayer.gameMode == GameMode.Classic ) {
			
            // With a score to beat, its nick, value and photo are shown and the nick localization
            // is forced. Without one, the localized nick comes back and the value and photo are
            // cleared.
            HighScore hs = GameCenterWrapper.instance.GetHiscoreToBeat(GameStatusSingleplayer.GetBoardName(worldIndex + 1), currentScore);
            if (hs != null)
            {
                UpdateToBeatPhoto(hs.playerId);
                scoreToBeatNick.text = hs.alias;
                scoreToBeatValue.text = hs.score.ToString();

                if (scoreToBeatNickLocText != null)
                {
                    scoreToBeatNickLocText.SetForced(true);
                    scoreToBeatNickLocText.UpdateCharacterSize();
                }
            }
            else
            {
                if (scoreToBeatNickLocText != null)
                {
                    scoreToBeatNickLocText.SetForced(false);
                    scoreToBeatNickLocText.ResetText();
                }

                LocalizationTextMesh nickloc = scoreToBeatNick.gameObject.GetComponent<LocalizationTextMesh>();
                if (nickloc != null)
                {
                    nickloc.ResetText();
                }

                scoreToBeatValue.text = string.Empty;
                scoreToBeatAvatar.material.mainTexture = scoreToBeatDefaultTexture;
            }

        }
        else
        {
            // Outside Classic, both score panels are hidden by turning off the object two levels
            // above each label.
            scoreText.transform.parent.parent.gameObject.SetActive(false);
            scoreToBeatNick.transform.parent.parent.gameObject.SetActive(false);
        }
    }

    void EvAlertButtonClicked(string strTextButton)
    {
        print("EvAlertButtonClicked: " + strTextButton);
        // Alert answers are told apart by their localized button text, so they must match the
        // labels used when each alert was built.
        if (strTextButton == LocalizationManager.singleton.GetText("ID_SYS_021"))
        {
            TestFlightUnity.PassCheckpoint("reset_save", true);
            // iCloud options are switched off before the save reset, and the unlock-all button
            // becomes visible and clickable again.
            MenuOption[] mOptions = currentMenu.GetComponentsInChildren<MenuOption>();

            foreach (MenuOption opt in mOptions)
            {
                if (opt.type == OptionType.iCloud)
                {
                    opt.ToggleOption(false);
                }
            }

            GameSettings.instance.ResetSave();
            unlockAll.renderer.enabled = true;
            unlockAll.collider.enabled = true;
            ShowUnlockAll(true);
        }
        else if (strTextButton == LocalizationManager.singleton.GetText("ID_SYS_004"))
        {
            int worldIndex = GameSettings.instance.selectedWorld;
            int totalScore = 0;
            string gcCategory = "CK3_ScoreGlobal";

            // In game the challenge uses the world's board and, in Classic mode, the Classic world
            // score, leaving 0 otherwise. In the menu it uses the global board and the total
            // score.
            if (isGame)
            {
                gcCategory = GameStatusSingleplayer.GetBoardName(worldIndex + 1);

                if (GameStatusSingleplayer.gameMode == GameMode.Classic)
                {
                    totalScore = GameSettings.instance.GetWorldScoreClassic(worldIndex);
                }

                TestFlightUnity.PassCheckpoint("send_challange_endless", true);
            }
            else
            {
                totalScore = GameSettings.instance.totalScore;
                TestFlightUnity.PassCheckpoint("send_challange", true);
            }
            GameCenterWrapper.instance.challengeFriends(totalScore, 0, gcCategory, string.Empty);

            // A one-button alert follows, and the remembered object is told to Detach. SendMessage
            // without options logs an error if no receiver exists.
            string[] button = new string[1] { LocalizationManager.singleton.GetText("ID_SYS_003") };
            string title = LocalizationManager.singleton.GetText("ID_SYS_028");
            EtceteraBinding.showAlertWithTitleMessageAndButtons(title, LocalizationManager.singleton.GetText("ID_SYS_023"), button);

            if (detachObject)
            {
                detachObject.SendMessage("Detach");
            }
        }
    }

    /// <summary>
    /// Appears in the component's inspector context menu, so the flash can be tried while editing.
    /// </summary>
    [ContextMenu("FlashTest")]
    void FlashTest()
    {
        cameraFX.Flash(Color.black, 0.8f);
    }

    void DisableNotifyButton()
    {
        // The flash plays only in the menu scene and only if a notification button was visible
        // before being hidden.
        bool enablingButton = false;
        foreach (var newsButtons in notificationsButtons)
        {
            if (newsButtons)
            {
                if (!isGame && newsButtons.activeSelf)
                {
                    enablingButton = true;
                }
                newsButtons.SetActive(false);
            }
        }
        if (enablingButton)
        {
            cameraFX.Flash(Color.black, 0.8f);
        }
        // Saving 1 means that, on later runs, Start keeps the buttons hidden and OnEnable skips
        // subscribing to registration events.
        PlayerPrefsWrapper.SetIntSecure("NotificationsEnabled", 1);
    }

    void EvUrbanAirshipRegistrationSucceeded()
    {
        // Success and failure both close the activity view and hide the buttons, so the player is
        // not offered registration again.
        EtceteraBinding.hideActivityView();
        DisableNotifyButton();
    }

    void EvurbanAirshipRegistrationFailed(string error)
    {
        EtceteraBinding.hideActivityView();
        DisableNotifyButton();
    }

    void EvRemoteRegistrationSucceeded(string token)
    {
        EtceteraBinding.hideActivityView();
        // The device token is stored under the UA_TOK key through the secure prefs wrapper.
        PlayerPrefsWrapper.SetStringSecure("UA_TOK", token);
        DisableNotifyButton();
    }

    void EvRemoteRegistrationFailed(string error)
    {
        EtceteraBinding.hideActivityView();
        DisableNotifyButton();
    }


}
