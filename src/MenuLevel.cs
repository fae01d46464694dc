/*
 * Drives one level button in the level-select menu. On fade-in it reads the lock state, stars,
 * speedy flag and score from GameSettings, then replays newly earned stars and the speedy sticker
 * through staggered Invoke calls. SwitchScore flips the panel between stars and score, and Update
 * animates that flip by running angle down to zero. Disabling the object resets pending reveals,
 * the audio source and the sticker animation.
 */
using UnityEngine;

public class MenuLevel : MonoBehaviour {

    public GuiStar[] stars;
    public CustomTextMesh score;
    public GameObject levelName;
    public GameObject speedySticker;
    public LocalizationTextMesh worldNameText, worldNumText;
    public GameObject[] worldNumStickers;
    public AudioClip collectedStarAudio, collectedSpeedyAudio;

    [HideInInspector]
    public int levelNum;
    bool showStars, switchMode;
    float angle;
    int starsNum, prevStarsNum;

    /// <summary>
    /// Static, so every level button adds to one shared delay and reveals across the grid play one
    /// after another.
    /// </summary>
    public static float delay = 0f;

    MenuButton button;

    void Awake() {

        // The button must sit on the same object; its intValue is the one-based level number used
        // throughout.
        button = GetComponent(typeof(MenuButton)) as MenuButton;

        levelNum = button.intValue;

        DisableAllStars();

        showStars = true;
        switchMode = false;

        for (int i = 0; i < worldNumStickers.Length; i++) {
            worldNumStickers[i].SetActive(false);
        }

        AudioManager.LoadSFX(ref collectedStarAudio);
        AudioManager.LoadSFX(ref collectedSpeedyAudio);

    }
    
    /// <summary>
    /// Turning the audio source off here lets PlayAudio and ShowSpeedy restart it on the next
    /// reveal.
    /// </summary>
    void OnDisable() {
        if(audio) {
            audio.enabled = false;
        }
        speedySticker.animation.Rewind();
        speedySticker.animation.Stop();
        CancelInvoke();
    }

    void Update() {
        // Example: a flip starting at 180 loses 800 degrees per second, reaching 90 after about
        // 0.11 s and 0 after about 0.23 s.
        if(angle > 0f) {

            angle -= Time.deltaTime * 800f;
            angle = Mathf.Max(0f, angle);

            Quaternion rotation;

            // Past the midpoint the x rotation changes from -angle-180 to -angle, and the stars or
            // score are swapped to match showStars.
            if(angle <= 90f) {
                if(switchMode) {
                    ShowStars(showStars);
                }
                rotation = Quaternion.Euler(-angle, 180f, 0f);
            }
            else {
                rotation = Quaternion.Euler(-angle - 180f, 180f, 0f);
            }

            score.transform.parent.localRotation = rotation;

        }
    }

    void OnFadeIn() {

        // Settings store levels zero-based, so level 1 reads index 0.
        int levelToGet = button.intValue - 1;

        int normalUnlockedLevels = GameSettings.instance.GetUnlockedLevel();
        
        // Locked when fewer levels are unlocked than this button's number, unless all are bought;
        // in the coming-soon world only level 1 stays open.
        bool forceLock = normalUnlockedLevels < button.intValue && !GameSettings.instance.iapUnlockAll;
        if(GameSettings.instance.selectedWorld == GameSettings.instance.commingSoonWorld && button.intValue > 1) {
            forceLock = true;
        }
        
        if(forceLock) {
            button.Lock(true);
            levelName.renderer.enabled = false;
        } else {
            button.Lock(false);
            levelName.renderer.enabled = true;
        }

        starsNum = GameSettings.instance.GetLevelStars(levelToGet);
        prevStarsNum = GameSettings.instance.GetPrevLevelStars(levelToGet);

        // Cleared after reading, so each newly earned star or speedy badge animates only once.
        GameSettings.instance.ResetPrevLevelStars(levelToGet);

        bool levelSpeedy = GameSettings.instance.GetLevelSpeedy(levelToGet);
        bool prevLevelSpeedy = GameSettings.instance.GetPrevLevelSpeedy(levelToGet);

        GameSettings.instance.ResetPrevLevelSpeedy(levelToGet);

        DisableAllStars();
        for(int i = 0; i < prevStarsNum; i++) {
            stars[i].Toggle(true);
        }

        if(prevStarsNum != starsNum) {

            // Example: with prevStarsNum 1 and starsNum 3, star 2 appears at the current delay and
            // star 3 between 0.05 and 0.13 s later.
            for(int i = prevStarsNum; i < starsNum; i++) {

                if(i == 0) Invoke("ShowNewStar1", delay);
                else if(i == 1) Invoke("ShowNewStar2", delay);
                else if(i == 2) Invoke("ShowNewStar3", delay);

                delay += Random.Range(0.05f, 0.13f);
            }
        }

        if(!prevLevelSpeedy && levelSpeedy) {
            speedySticker.renderer.enabled = false;
            Invoke("ShowSpeedy", delay);
            delay += Random.Range(0.05f, 0.13f);
        } else {
            speedySticker.renderer.enabled = prevLevelSpeedy;
        }

        int finalScore = GameSettings.instance.GetLevelScore(button.intValue - 1);
        // A level with no stars shows 0 whatever score is stored.
        if(starsNum > 0) {
            score.text = finalScore.ToString();
        } else {
            score.text = "0";
        }
        
        ShowStars(showStars);
        if(GameSettings.instance.selectedWorld < worldNumStickers.Length)
            worldNumStickers[GameSettings.instance.selectedWorld].SetActive(true);
    }

    void OnFadeOut() {

        DisableAllStars();

        for(int i = 0; i < worldNumStickers.Length; i++) {
            worldNumStickers[i].SetActive(false);
        }
    }

    void ShowNewStar1() {
        PlayAudio();
        stars[0].Toggle(true, null, Vector3.zero);
    }

    void ShowNewStar2() {
        PlayAudio();
        stars[1].Toggle(true, null, Vector3.zero);
    }

    void ShowNewStar3() {
        PlayAudio();
        stars[2].Toggle(true, null, Vector3.zero);
    }

    void ShowSpeedy() {

        speedySticker.renderer.enabled = true;

        if(audio) {
            if(!audio.enabled) {
                audio.enabled = true;
                audio.clip = null;
            }
            audio.PlayOneShot(collectedSpeedyAudio);
        }

        speedySticker.animation.Play();
    }

    void PlayAudio() {
        // Sound starts only while the source is disabled; it then stays enabled until OnDisable
        // turns it off.
        if(audio && !audio.enabled) {
            audio.enabled = true;
            audio.clip = collectedStarAudio;
            audio.Play();
        }
    }

    void DisableAllStars() {
        for(int i = 0; i < 3; i++) {
            stars[i].Toggle(false);
        }
    }

    void SwitchScore() {

        // Cancels pending reveals and shows all earned stars and the speedy badge at once.
        CancelInvoke();
        DisableAllStars();
        for(int i = 0; i < starsNum; i++) {
            stars[i].Toggle(true);
        }
        speedySticker.renderer.enabled = GameSettings.instance.GetLevelSpeedy(button.intValue - 1);

        // Locked buttons only toggle the flag, with no flip; unlocked ones ignore the call while a
        // flip is still running.
        if(button.locked) {
            showStars = !showStars;
        }
        else {
            if(angle <= 0f) {
                showStars = !showStars;
                // Integer Random.Range excludes its maximum, so the flip starts between 100 and
                // 259 degrees.
                angle = 180 + Random.Range(-80, 80);
                switchMode = true;
            }
        }
    }

    void ShowStars(bool show) {

        // Locked buttons hide both the stars and the score.
        bool showStarsRender = show && !button.locked;
        bool showScoreRender = !show && !button.locked;

        for(int i = 0; i < 3; i++) {
            stars[i].gameObject.SetActive(showStarsRender);
        }

        score.renderer.enabled = showScoreRender;
    }

}
