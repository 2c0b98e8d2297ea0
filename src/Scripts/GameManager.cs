/*
 * Runs a swipe-the-arrows rhythm game from one static instance. It keeps a state machine, spawns
 * arrows at a rate set by the selected party scene's BPM and the difficulty, scores swipes by
 * their distance from a bar, and stores scores, party and skins in PlayerPrefs. SetState only
 * records the state and fires the fade animator's "Go" trigger. The matching GUI panel appears
 * later, when SwitchGUI is called. Each frame, Update eases the shown score, advances timers,
 * drops missed arrows and refreshes text placeholders. Swipes arrive through
 * MiniGestureRecognizer's static event.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Each name must equal a child object's name under GameParent, because SwitchGUI compares the
/// children with state.ToString().
/// </summary>
public enum GameState
{
    MENU,
    GAME,
    GAMEOVER,
    SHOP,
    SETTINGS,
    SPLASH
}

/// <summary>
/// Listed from easiest to hardest. ChangeDiff steps through the underlying ints and clamps them,
/// and StartGame maps each value to a spawn-rate multiplier.
/// </summary>
public enum GameDifficulty
{
    EASY,
    MEDIUM,
    HARD,
    INSANE,
    ANOTHER
}

public class GameManager : MonoBehaviour 
{
    /// <summary>
    /// Assigned in Start, so other scripts can reach the manager through it only after Start has
    /// run.
    /// </summary>
    public static GameManager instance;

	public GameObject ShopCanvas;
	public GameObject GameParent;
	[HideInInspector]
	public GameObject Background;
	public GameObject Pal;
	public AudioSource Music;

	public GameObject ArrowPrefab;

	public Animator PalAnim;

	public Transform Bar;
	public Transform BarDistance;
	public Animator FadeAnim;

    GameState state;
    bool reset_triggers = false;
    /// <summary>
    /// Ordered by sortID and indexed by selectedParty.
    /// </summary>
    PartyScene[] partyScenes;

    // Serialized Values
    int selectedParty;
    int highScore;
    int lastScore;

    // Game Values
    float Game_StartTimer;
    float Game_Speed;
    float Game_SpawnTimer;
    /// <summary>
    /// Game_Score is the score shown on screen. Game_Score_Target holds the real score, and Update
    /// moves the shown value toward it.
    /// </summary>
    int Game_Score;
    int Game_Score_Target;
    int Game_Combo = 0;
    /// <summary>
    /// Arrows that still wait for a swipe, oldest first. Swipes and misses are judged only against
    /// index 0.
    /// </summary>
    List<Arrow> Game_CurrentArrows;
    float Game_SongTimeLeft;
    bool Game_spawnArrows;
    GameDifficulty Game_difficulty;

    // Use this for initialization
    void Start () 
	{
        instance = this;

        // Must run before LoadValues, which writes each scene's SelectedSkin and, on first run,
        // saves through SaveValues, which loops over this array.
        partyScenes = buildPartySceneArray();
        LoadValues();

        state = GameState.SPLASH;
        Game_difficulty = GameDifficulty.EASY;

        // selectedParty and the skin index come from PlayerPrefs, so stored values must still be
        // valid indexes into the scene arrays.
        Background = Instantiate(partyScenes[selectedParty].Backgrounds[partyScenes[selectedParty].SelectedSkin]);
        


		MiniGestureRecognizer.Swipe += MiniGestureRecognizer_Swipe;

        Music.clip = partyScenes[selectedParty].Music[partyScenes[selectedParty].SelectedSkin];
        Music.loop = true;
        Music.Play();

        // Fires the fade so SwitchGUI can show the SPLASH panel.
        FadeAnim.SetTrigger("Go");

    }
    
    // Update is called once per frame
    void Update () 
	{
        // Closes a tenth of the gap, rounded up by the +9. With a gap of 250 it adds 25. With a
        // gap of 1 it adds (1+9)/10 = 1, so the shown score reaches the target exactly.
        Game_Score += (Game_Score_Target - Game_Score + 9) / 10;

        Touch[] touches = Input.touches;

        if (state == GameState.SPLASH)
        {
            // The splash screen ends when the first touch lifts.
            if (touches.Length > 0 && touches[0].phase == TouchPhase.Ended)
                SetState(GameState.MENU);
        }
        if (state == GameState.GAME)
        {
            Game_SongTimeLeft -= Time.deltaTime;
            // Once the song time runs out, spawning stops. The game-over state waits until every
            // remaining arrow has been hit or has fallen past the miss line.
            if (Game_SongTimeLeft < 0)
            {
                if (Game_CurrentArrows.Count <= 0)
                {
                    SetState(GameState.GAMEOVER);
                    reset_triggers = true;
                }
                Game_spawnArrows = false;
            }
            else
            {
                Game_spawnArrows = true;
            }

            // A 3-second lead-in comes first. After it, each spawn resets the timer to Game_Speed
            // seconds.
            if (Game_StartTimer > 0)
                Game_StartTimer -= Time.deltaTime;
            else
            {
                if (Game_SpawnTimer > 0)
                    Game_SpawnTimer -= Time.deltaTime;
                else if (Game_spawnArrows)
                {
                    Game_SpawnTimer = Game_Speed;
                    SpawnArrow(null, MiniGestureRecognizer.SwipeDirection.Random);
                }
            }

            // Checks the front of the list up to twice per frame, so two arrows crossing the miss
            // line at y -4.21 in one frame are both dropped. Each miss resets the combo.
            for (int i = 0; i < 2; i++)
            {
                if (Game_CurrentArrows.Count > 0)
                {
                    if (Game_CurrentArrows[0].transform.position.y < -4.21f)
                    {
                        Game_Combo = 0;
                        Game_CurrentArrows[0].StartOutro();
                        Game_CurrentArrows.RemoveAt(0);
                    }
                }
            }
        }
        // This runs on every frame while in GAMEOVER. It records the target score, not the eased
        // one, and writes PlayerPrefs each time.
        if(state == GameState.GAMEOVER)
        {
            lastScore = Game_Score_Target;
            if (lastScore > highScore)
                highScore = lastScore;
            SaveValues();
        }

        // Refreshes placeholder texts in every state.
        UpdateAllTexts(GameParent);
    }
    private void MiniGestureRecognizer_Swipe(MiniGestureRecognizer.SwipeDirection direction)
    {
        if(state == GameState.GAME)
            if (Game_CurrentArrows.Count > 0)
            {
                bool hit = false;
                float posY = Game_CurrentArrows[0].transform.position.y;
                // barDiff is the arrow's distance from the bar. barDist is the width of the hit
                // window, taken from the two marker transforms.
                float barDiff = Mathf.Abs(Bar.position.y - posY);
                float barDist = Mathf.Abs(Bar.position.y - BarDistance.position.y);
                if (barDiff < barDist)
                {
                    if (Game_CurrentArrows[0].twin != null)
                    {
                        if (Game_CurrentArrows[0].twin.GetDirection() == direction)
                        {
                            // Accuracy is 1 at the bar and 0 at the window edge. With barDist 1,
                            // barDiff 0.25 and combo 4, accuracy is 0.75 and the score gain is
                            // floor(4 × 0.75 × 100) = 300. The combo is read before it is raised,
                            // so the first hit of a streak scores 0.
                            float acc2 = Mathf.InverseLerp(barDist, 0, barDiff);
                            Game_Score_Target += (int)Mathf.Floor(Game_Combo * acc2 * 100);
                            Game_Combo += 1;
                            PalAnim.SetTrigger(direction.ToString());
                            reset_triggers = true;
                            // The twin is marked green and faded, both twin links are cleared, and
                            // the list's front entry is removed.
                            Game_CurrentArrows[0].twin.SetColor(new Color(0.25f, 1, 0.25f, 1));
                            Game_CurrentArrows[0].twin.StartOutro();
                            Game_CurrentArrows[0].twin.twin = null;
                            Game_CurrentArrows[0].twin = null;

                            Game_CurrentArrows.RemoveAt(0);
                            hit = true;
                        }
                    }
                    if (Game_CurrentArrows[0].GetDirection() == direction)
                    {
                        float acc= Mathf.InverseLerp(barDist, 0, barDiff);
                        Game_Score_Target += (int)Mathf.Floor(Game_Combo * acc * 100);
                        Game_Combo += 1;
                        PalAnim.SetTrigger(direction.ToString());
                        reset_triggers = true;
                        Game_CurrentArrows[0].SetColor(new Color(0.25f, 1, 0.25f, 1));
                        Game_CurrentArrows[0].StartOutro();
                        Game_CurrentArrows.RemoveAt(0);
                        hit = true;
                    }
                    // A swipe in the window that matches neither arrow is a miss. The front arrow
                    // turns red, fades out and is removed, and the combo resets.
                    if (hit == false)
                    {
                        Game_Combo = 0;
                        Game_CurrentArrows[0].SetColor(new Color(1, 0.25f, 0.25f, 1));
                        Game_CurrentArrows[0].StartOutro();
                        Game_CurrentArrows.RemoveAt(0);
                    }
                }
                else
                {
                    // A swipe while the front arrow is outside the hit window also uses up that
                    // arrow as a miss.
                    Game_Combo = 0;
                    Game_CurrentArrows[0].SetColor(new Color(1, 0.25f, 0.25f, 1));
                    Game_CurrentArrows[0].StartOutro();
                    Game_CurrentArrows.RemoveAt(0);
                }
            }
    }
    public void SwitchGUI()
    {
        Debug.Log("Switching GUI to: "+state.ToString());
        int childCount = GameParent.transform.childCount;
        // Shows only the child named after the current state. The child named "Fade" is never
        // toggled, so the fade overlay keeps running.
        for (int i = 0; i < childCount; i++)
        {
            if (GameParent.transform.GetChild(i).name != "Fade")
                GameParent.transform.GetChild(i).gameObject.SetActive(GameParent.transform.GetChild(i).name == state.ToString());
        }
    }

    public void UpdateAllTexts(GameObject obj)
    {
        TextUpdater[] childs = obj.GetComponentsInChildren<TextUpdater>();
        for (int i = 0; i < childs.Length; i++)
        {
            // Builds each text from originalText, not the current text, so the placeholder tokens
            // survive for the next frame's values.
            childs[i].text.text = childs[i].originalText.Replace("<score>", Game_Score.ToString()).Replace("<combo>", Game_Combo.ToString()).Replace("<highscore>", highScore.ToString()).Replace("<difficulty>", Game_difficulty.ToString()).Replace("<music_legal>",partyScenes[selectedParty].LegalBullshit);
        }

    }
    /// <summary>
    /// Enables every Text on all descendants of obj, recursing into children, but not on obj
    /// itself.
    /// </summary>
    public void ActivateAllTexts(GameObject obj)
    {
        int childCount = obj.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            if (obj.transform.GetChild(i).childCount > 0)
                ActivateAllTexts(obj.transform.GetChild(i).gameObject);
            Text[] childs = obj.transform.GetChild(i).GetComponents<Text>();
            for (int j = 0; j < childs.Length; j++)
            {
                childs[j].enabled = true;
            }
        }
    }

    PartyScene[] buildPartySceneArray()
    {
        // Places each scene at the index equal to its sortID, so sortIDs are expected to be 0 to
        // n-1. An unused ID leaves a null slot, an ID of n or more is dropped, and with a repeated
        // ID the last component found wins.
        PartyScene[] foundArray = gameObject.GetComponents<PartyScene>();
        PartyScene[] newArray = new PartyScene[foundArray.Length];
        for (int j = 0; j < foundArray.Length; j++)
        {
            for (int i = 0; i < foundArray.Length; i++)
            {
                if (foundArray[i].sortID == j)
                    newArray[j] = foundArray[i];
            }
        }
        return newArray;
    }

    void LoadValues()
    {
        // On first run, writes the current values so the keys exist. Skins are still read with a
        // fallback of 0.
        if (!PlayerPrefs.HasKey("SelectedParty")) SaveValues();

        for (int i = 0; i < partyScenes.Length; i++)
        {
            partyScenes[i].SelectedSkin = PlayerPrefs.GetInt("Skin[" + i + "]", 0);
        }

        selectedParty = PlayerPrefs.GetInt("SelectedParty");
        highScore = PlayerPrefs.GetInt("LocalHighScore");
        lastScore = PlayerPrefs.GetInt("LastScore");
    }

    void SaveValues()
    {
        PlayerPrefs.SetInt("SelectedParty", selectedParty);
        PlayerPrefs.SetInt("LocalHighScore", highScore);
        PlayerPrefs.SetInt("LastScore", lastScore);

        for (int i = 0; i < partyScenes.Length; i++)
        {
            // The skin keys use the sorted index, so changing sortIDs changes which scene gets
            // which saved skin.
            PlayerPrefs.SetInt("Skin[" + i + "]", partyScenes[i].SelectedSkin);
        }

        PlayerPrefs.Save();
    }

    public void SetState(GameState newState)
    {
        state = newState;
        FadeAnim.SetTrigger("Go");
    }
    public void SetState(string newState)
    {
        // SPLASH is not accepted here. An unknown name logs an error but still fires the fade
        // trigger.
        switch (newState) {
            case "MENU": state = GameState.MENU;
                break;
            case "GAME": state = GameState.GAME;
                break;
            case "GAMEOVER": state = GameState.GAMEOVER;
                break;
            case "SHOP": state = GameState.SHOP;
                break;
            case "SETTINGS": state = GameState.SETTINGS;
                break;
            default: Debug.LogError("State doesnt exist!!!");
                break;
        }
        FadeAnim.SetTrigger("Go");
    }

    public void StartGame()
    {
        print("Lets party!");
        Game_Score_Target = 0;
        Game_Score = 0;
        Game_Combo = 0;

        // Seconds between spawns equal 60 / (bpm × multiplier). At 120 BPM, EASY gives 60/30 = 2 s
        // and HARD gives 0.5 s.
        Game_Speed = 60f /
            ((partyScenes[selectedParty].bpm *
            (Game_difficulty == GameDifficulty.EASY ? 0.25f :
            Game_difficulty == GameDifficulty.MEDIUM ? 0.5f :
            Game_difficulty == GameDifficulty.HARD ? 1f :
            Game_difficulty == GameDifficulty.INSANE ? 1.5f :
            Game_difficulty == GameDifficulty.ANOTHER ? 2f :
            1)));

        Game_StartTimer = 3f;
        Game_CurrentArrows = new List<Arrow>();
        // The round lasts one play of the clip, and the music restarts from its beginning.
        Game_SongTimeLeft = Music.clip.length;
        Music.Stop();
        Music.Play();
        Music.loop = true;
        SetState(GameState.GAME);
        reset_triggers = true;
    }

    public void ChangeParty(int dir)
    {
        // Clamps at the ends instead of wrapping, then swaps in the new party's background and
        // music.
        selectedParty+=dir;
        if (selectedParty < 0)
            selectedParty = 0;
        if (selectedParty > partyScenes.Length - 1)
            selectedParty = partyScenes.Length - 1;
        
        Destroy(Background);
        Background = Instantiate(partyScenes[selectedParty].Backgrounds[partyScenes[selectedParty].SelectedSkin]);

        Music.clip = partyScenes[selectedParty].Music[partyScenes[selectedParty].SelectedSkin];
        Music.loop = true;
        Music.Stop();
        Music.Play();
    }

    public void ChangeDiff(int dir)
    {
        // Casts first and clamps afterward, keeping the value between EASY and ANOTHER.
        Game_difficulty = (GameDifficulty)((int)Game_difficulty+dir);
        if ((int)Game_difficulty < 0)
            Game_difficulty = GameDifficulty.EASY;
        if ((int)Game_difficulty > (int)GameDifficulty.ANOTHER)
            Game_difficulty = GameDifficulty.ANOTHER;
    }

    public void CloseShop()
    {
        state = GameState.MENU;
        FadeAnim.SetTrigger("Go");
    }
    public void OpenShop()
    {
        state = GameState.SHOP;
        FadeAnim.SetTrigger("Go");
    }



    public void GoBackToMenu()
    {
        // Expects StartGame to have created the list. Each pending arrow fades out before the menu
        // is shown.
        while (Game_CurrentArrows.Count > 0)
        {
            Game_CurrentArrows[0].StartOutro();
            Game_CurrentArrows.RemoveAt(0);
        }
        state = GameState.MENU;
        FadeAnim.SetTrigger("Go");
    }

    public Arrow SpawnArrow(Arrow parent, MiniGestureRecognizer.SwipeDirection direction)
	{
        GameObject go = Instantiate(ArrowPrefab);
        go.GetComponent<SpriteRenderer>().sprite = partyScenes[selectedParty].Arrow[partyScenes[selectedParty].SelectedSkin];
        // Arrows spawn at the music source's position, then move to a lane along x.
        go.transform.position = Music.transform.position;
        Arrow comp = go.GetComponent<Arrow>();
        if (parent != null)
        {
            // Links the two arrows in both directions, so either one can reach the other.
            comp.twin = parent;
            parent.twin = comp;
        }

        comp.speed = partyScenes[selectedParty].arrowSpeed;

        if (direction == MiniGestureRecognizer.SwipeDirection.Random)
        {
            // Random.value is split into four quarters, one per direction. Lane offsets are Right
            // +2, Down +0.75, Left -2 and Up -0.75.
            float r = Random.value;
            if (r < 0.25f)
            {
                comp.SetDirection(MiniGestureRecognizer.SwipeDirection.Right);
                go.transform.position = go.transform.position + new Vector3(2, 0, 0);
            }
            else if (r < 0.5f)
            {
                comp.SetDirection(MiniGestureRecognizer.SwipeDirection.Down);
                go.transform.position = go.transform.position + new Vector3(0.75f, 0, 0);
            }
            else if (r < 0.75f)
            {
                comp.SetDirection(MiniGestureRecognizer.SwipeDirection.Left);
                go.transform.position = go.transform.position + new Vector3(-2, 0, 0);
            }
            else
            {
                comp.SetDirection(MiniGestureRecognizer.SwipeDirection.Up);
                go.transform.position = go.transform.position + new Vector3(-0.75f, 0, 0);
            }
        }
        else
        {
            comp.SetDirection(direction);
            // Uses the same lane offsets as the random case. Any other value gets offset 0.
            go.transform.position = go.transform.position + new Vector3((direction == MiniGestureRecognizer.SwipeDirection.Right ? 2 : direction == MiniGestureRecognizer.SwipeDirection.Down ? 0.75f : direction == MiniGestureRecognizer.SwipeDirection.Left ? -2 : direction == MiniGestureRecognizer.SwipeDirection.Up ? -0.75f : 0), 0, 0);
        }

        // Appending keeps the list in spawn order, which the front-of-list judging depends on.
        Game_CurrentArrows.Add(comp);
        return comp;
    }
}
