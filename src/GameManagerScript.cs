/*
 * Holds the game's shared state and runs the wave cycle. Awake keeps one instance across scenes,
 * loads the sprites and rolls how many minions of each type every wave gets. startWave turns the
 * current wave's counts into a queue of definitions, and Update spawns them with a delay that
 * shortens each wave. killMinion and hitBase take minions off the list; when list and queue are
 * both empty, waveCleared pays shells, advances the wave and may show a story popup, or wins after
 * the last wave. Winning and losing both call cleanUp, which returns the game to build mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManagerScript : MonoBehaviour
{
    public enum TowerType
    {
        LAND_TOWER_0,
        LAND_TOWER_1,
        LAND_TOWER_2,
        LAND_TOWER_3,
        WATER_TOWER_0,
        WATER_TOWER_1,
        WATER_TOWER_2,
        WATER_TOWER_3
    }

    public enum GameMode
    {
        BUILD_MODE,
        WAVE_MODE,
        POPUP_MODE
    }

    /// <summary>
    /// One queued spawn: a path from Pathfinding and a minion type; some types spawn as a group
    /// (see Update).
    /// </summary>
    public class MinionDefinition
    {
        public Pathfinding.Path selected_path;
        public MinionScript.MinionType type;
    }

    /// <summary>
    /// Set by the first Awake; other scripts reach the manager through this field.
    /// </summary>
    public static GameManagerScript instance = null;

    // Immutable
    public Sprite[] topSprites;
    public Sprite[] bottomSprites;
    public Sprite[,] minionSprites;
    public Sprite[] shotSprites;

    public MenuTowerListener selectedMenuTower = null;
    public FieldTower selectedFieldTower = null;
    public Sprite previewTower = null;

    public SeaMove sea = null;
    public GridListener grid = null;

    public GameObject minion = null;
    /// <summary>
    /// Minions now on the field; towers read it for targeting, and a wave ends only once it is
    /// empty.
    /// </summary>
    public List<GameObject> minions = new List<GameObject>();
    public Queue<MinionDefinition> minionDefs = new Queue<MinionDefinition>();
    public float sendDelay = 0.3f;
    public bool sendMinions = false;
    public float lastSendTime = 0;

    public GameMode mode;

    /// <summary>
    /// Game speed factor: towers multiply elapsed time by it and spawning divides its delay by it,
    /// so raising it speeds both up.
    /// </summary>
    [SerializeField]
    public float baseTime = 3.0f;

    public int maxBaseHealth = 50;
    public int baseHealth = 50;
    public GameObject healthbar = null;

    public int startShells = 100;
    public int shells = 100;
    public int wave = 0;

    public AudioSource deathSound;
    public AudioSource winSound;
    public AudioSource[] towerSounds;
    public AudioSource clickSound;

    /// <summary>
    /// Rows are the 22 waves and columns the 7 minion types; each cell is how many definitions of
    /// that type the wave queues.
    /// </summary>
    public int[,] waveCounter;

    public Text shellText;
    public Text waveText;

    public SpeedUpScript speedUp;

    public GameObject popUp;

    private void Awake()
    {
        // Only the first manager initialises; a later duplicate destroys its own object, so the
        // first one's sprites and rolled waves persist.
        if (instance == null)
        {
            instance = this;

            shellText.text = "" + shells;
            waveText.text = "Wave " + (wave + 1) + " / 22";

            topSprites = new Sprite[8];
            bottomSprites = new Sprite[8];
            minionSprites = new Sprite[7, 2];
            shotSprites = new Sprite[8];

            bottomSprites[0] = Resources.Load<Sprite>("Tower/land_0_bottom");
            topSprites[0] = Resources.Load<Sprite>("Tower/land_0_head");
            bottomSprites[1] = Resources.Load<Sprite>("Tower/land_1_bottom");
            topSprites[1] = Resources.Load<Sprite>("Tower/land_1_head");
            bottomSprites[2] = Resources.Load<Sprite>("Tower/land_2_bottom");
            topSprites[2] = Resources.Load<Sprite>("Tower/land_2_head");
            bottomSprites[3] = Resources.Load<Sprite>("Tower/land_3_bottom");
            topSprites[3] = Resources.Load<Sprite>("Tower/land_3_head");

            bottomSprites[4] = Resources.Load<Sprite>("Tower/water_0_bottom");
            topSprites[4] = Resources.Load<Sprite>("Tower/water_0_head");
            bottomSprites[5] = Resources.Load<Sprite>("Tower/water_1_bottom");
            topSprites[5] = Resources.Load<Sprite>("Tower/water_1_head");
            bottomSprites[6] = Resources.Load<Sprite>("Tower/water_2_bottom");
            topSprites[6] = Resources.Load<Sprite>("Tower/water_2_head");
            bottomSprites[7] = Resources.Load<Sprite>("Tower/water_3_bottom");
            topSprites[7] = Resources.Load<Sprite>("Tower/water_3_head");

            shotSprites[0] = Resources.Load<Sprite>("Tower/Shots/land_0_shot");
            shotSprites[1] = Resources.Load<Sprite>("Tower/Shots/land_1_shot");
            shotSprites[2] = Resources.Load<Sprite>("Tower/Shots/land_2_shot");
            shotSprites[3] = Resources.Load<Sprite>("Tower/Shots/land_3_shot");

            shotSprites[4] = Resources.Load<Sprite>("Tower/Shots/water_0_shot");
            shotSprites[5] = Resources.Load<Sprite>("Tower/Shots/water_1_shot");
            shotSprites[6] = Resources.Load<Sprite>("Tower/Shots/water_2_shot");
            shotSprites[7] = Resources.Load<Sprite>("Tower/Shots/water_3_shot");

            minionSprites[0, 0] = Resources.Load<Sprite>("Minions/thousand_eyes");
            minionSprites[0, 1] = Resources.Load<Sprite>("Minions/thousand_eyes2");
            minionSprites[1, 0] = Resources.Load<Sprite>("Minions/spider_fish");
            minionSprites[1, 1] = Resources.Load<Sprite>("Minions/spider_fish2");
            minionSprites[2, 0] = Resources.Load<Sprite>("Minions/squid");
            minionSprites[2, 1] = Resources.Load<Sprite>("Minions/squid2");
            minionSprites[3, 0] = Resources.Load<Sprite>("Minions/slime");
            minionSprites[3, 1] = Resources.Load<Sprite>("Minions/slime2");
            minionSprites[4, 0] = Resources.Load<Sprite>("Minions/jelly");
            minionSprites[4, 1] = Resources.Load<Sprite>("Minions/jelly2");
            minionSprites[5, 0] = Resources.Load<Sprite>("Minions/shark");
            minionSprites[5, 1] = Resources.Load<Sprite>("Minions/shark2");
            minionSprites[6, 0] = Resources.Load<Sprite>("Minions/cthulhu");
            minionSprites[6, 1] = Resources.Load<Sprite>("Minions/cthulhu2");

            popUp.SetActive(false);
            StoryScript.fillLists();

            // If the story has an entry for the first wave, the game starts in POPUP_MODE showing
            // its first item, which is then removed. A null image is hidden by making it fully
            // transparent.
            if (StoryScript.popUps[0] != null)
            {
                mode = GameMode.POPUP_MODE;

                popUp.SetActive(true);
                popUp.transform.GetChild(0).GetComponent<Text>().text = StoryScript.popUps[0][0].text;
                popUp.transform.GetChild(1).GetComponent<Image>().sprite = StoryScript.popUps[0][0].image;

                if (popUp.transform.GetChild(1).GetComponent<Image>().sprite == null)
                {
                    popUp.transform.GetChild(1).GetComponent<Image>().color = new Color(1, 1, 1, 0);
                }
                else
                {
                    popUp.transform.GetChild(1).GetComponent<Image>().color = new Color(1, 1, 1, 1);
                }

                StoryScript.popUps[0].RemoveAt(0);
            }

            waveCounter = new int[22, 7];
            for (int i = 0; i < 22; i++) 
            {
                for (int j = 0; j < 7; j++)
                {
                    waveCounter[i, j] = 0;
                }
            }

            // Waves 11 and 21 hold only one minion of type 6; the loop below skips 11 and stops
            // before 21.
            waveCounter[11, 6] = 1;
            waveCounter[21, 6] = 1;

            for (int i = 0; i < 21; i++)
            {
                if (i == 11)
                    continue;

                // The count grows quadratically: wave 0 gets 12, wave 1 gets 12 + 18 + 2 = 32,
                // wave 2 gets 56 and wave 20 gets 12 + 360 + 800 = 1172.
                int perWave = 12 + (18 * i) + 2 * (int)Mathf.Pow(i, 2);

                for (int j = 0; j < perWave; j++)
                {
                    // The int Random.Range excludes its upper bound, so each definition goes to
                    // one of types 0 to 5; type 6 never appears in normal waves.
                    waveCounter[i, Random.Range(0, 6)]++;
                }
            }
        }
        else if (instance != this)
            Destroy(this.gameObject);

        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Only removes the minion from the list; unlike hitBase it does not destroy it. Definitions
    /// still queued keep the wave running.
    /// </summary>
    public void killMinion(GameObject killedMinion)
    {
        minions.Remove(killedMinion);

        if(minions.Count == 0 && minionDefs.Count == 0)
        {
            waveCleared();
        }
    }

    /// <summary>
    /// A minion that reaches the base costs its type's damage and is removed and destroyed here. At
    /// zero or lower health the game is lost and the wave-cleared check is skipped.
    /// </summary>
    public void hitBase(GameObject hitMinion)
    {
        int damage = MinionScript.damage[(int)hitMinion.GetComponent<MinionScript>().type];
        minions.Remove(hitMinion);
        Destroy(hitMinion);

        baseHealth -= damage;
        // The bar is scaled vertically by the health fraction; 1.0f forces float division, e.g. 40
        // of 50 gives 0.8.
        healthbar.transform.localScale = new Vector3(1, baseHealth * 1.0f / maxBaseHealth, 1);

        if (baseHealth <= 0)
        {
            loseGame();
        }
        else if (minions.Count == 0 && minionDefs.Count == 0)
        {
            waveCleared();
        }
    }

    public void loseGame()
    {
        cleanUp();
    }

    public void clearFieldFromInvalid()
    {
        if (grid != null)
        {
            grid.clearFieldFromInvalid();
        }
    }

    /// <summary>
    /// Resets grid, minions, queue, health, shells, wave and labels, then returns to build mode.
    /// waveCounter is not rolled again, so a new run repeats the same wave sizes.
    /// </summary>
    public void cleanUp()
    {
        grid.clearGrid();

        foreach (GameObject minion in minions)
        {
            Destroy(minion);
        }
        minions.Clear();
        minionDefs.Clear();

        baseHealth = maxBaseHealth;
        healthbar.transform.localScale = new Vector3(1, baseHealth * 1.0f / maxBaseHealth, 1);

        shells = startShells;

        wave = 0;
        waveText.text = "Wave " + (wave + 1) + " / 22";
        shellText.text = "" + shells;

        sea.moveSea(false, sea.currentRow);
        mode = GameMode.BUILD_MODE;
        speedUp.unselect();
    }

    /// <summary>
    /// Both overloads unselect the previous selection before storing the new one, so at most one of
    /// the two fields is set afterwards.
    /// </summary>
    public void selectTower(MenuTowerListener tower)
    {
        if (selectedMenuTower != null)
            selectedMenuTower.unselectTower();
        else if (selectedFieldTower != null)
            selectedFieldTower.unselectTower();

        selectedMenuTower = tower;
        selectedFieldTower = null;
    }

    public void selectTower(FieldTower tower)
    {
        if (selectedMenuTower != null)
            selectedMenuTower.unselectTower();
        else if (selectedFieldTower != null)
            selectedFieldTower.unselectTower();

        selectedFieldTower = tower;
        selectedMenuTower = null;
    }

    public void unselectTower()
    {
        if (selectedFieldTower != null)
            selectedFieldTower.unselectTower();

        if (selectedMenuTower != null)
            selectedMenuTower.unselectTower();

        selectedFieldTower = null;
        selectedMenuTower = null;
    }

    public void waveCleared()
    {
        mode = GameMode.BUILD_MODE;
        sea.moveSea(wave < 11, 1);
        // The reward uses the wave just finished, before the increment: wave 0 pays 50, wave 1
        // pays 50 + (int)(ln 2 * 20) = 63, wave 9 pays 50 + 46 = 96.
        shells += 50 + (int)(Mathf.Log(wave + 1) * 20);
        shellText.text = "" + shells;
        
        // Index 21 is the 22nd and last wave, so finishing it wins the game instead of advancing.
        if (wave == 21)
        {
            gameWon();
        }
        else
        {
            wave++;
            waveText.text = "Wave " + (wave + 1) + " / 22";

            // Shows the first remaining story item for the new wave, if there is one, and removes
            // it so it is shown only once.
            if (StoryScript.popUps.Count > wave && StoryScript.popUps[wave].Count > 0)
            {
                mode = GameMode.POPUP_MODE;
                popUp.transform.GetChild(0).GetComponent<Text>().text = StoryScript.popUps[wave][0].text;
                popUp.transform.GetChild(1).GetComponent<Image>().sprite = StoryScript.popUps[wave][0].image;

                if (popUp.transform.GetChild(1).GetComponent<Image>().sprite == null)
                {
                    popUp.transform.GetChild(1).GetComponent<Image>().color = new Color(1, 1, 1, 0);
                }
                else
                {
                    popUp.transform.GetChild(1).GetComponent<Image>().color = new Color(1, 1, 1, 1);
                }

                StoryScript.popUps[wave].RemoveAt(0);

                popUp.SetActive(true);
            }
        }
    }

    public void gameWon()
    {
        winSound.Play();
        cleanUp();
    }

    public bool buyValid()
    {
        return shells >= FieldTower.prices[(int)selectedMenuTower.towerType];
    }

    public void buyTower()
    {
        shells -= FieldTower.prices[(int)selectedMenuTower.towerType];
        shellText.text = "" + shells;
    }

    // Update is called once per frame
    void Update()
    {
        if (sendMinions)
        {
            if (minionDefs.Count > 0)
            {
                // The delay shrinks with wave and baseTime: with sendDelay 0.3 and baseTime 3,
                // wave 0 waits 0.1 s and wave 10 waits 0.3 / 1.5 / 3, about 0.067 s.
                if ((Time.time - lastSendTime) > (sendDelay * (1 / (1 + 0.05f * (wave)))) / baseTime)
                {
                    MinionDefinition def = minionDefs.Dequeue();

                    // One definition can spawn a group: spider fish five, squid three, thousand
                    // eyes two, other types one.
                    int spawnNum = 1;
                    switch(def.type)
                    {
                        case MinionScript.MinionType.SPIDER_FISH:
                            spawnNum = 5;
                            break;
                        case MinionScript.MinionType.SQUID:
                            spawnNum = 3;
                            break;
                        case MinionScript.MinionType.THOUSAND_EYES:
                            spawnNum = 2;
                            break;
                    }

                    for (int i = 0; i < spawnNum; i++)
                    {
                        // Group members start one unit apart, further left along x, on the path's
                        // start row shifted by 4.5, and first head for x = -7.5 on that row.
                        GameObject newMinion = Instantiate(minion, new Vector3(-10.0f - i, def.selected_path.start - 4.5f, 0), Quaternion.identity);
                        newMinion.GetComponent<MinionScript>().path = def.selected_path;
                        newMinion.GetComponent<MinionScript>().setType(def.type);
                        newMinion.GetComponent<MinionScript>().targetPosition = new Vector3(-7.5f, def.selected_path.start - 4.5f, 0);

                        minions.Add(newMinion);
                    }

                    lastSendTime = Time.time;
                }
            }
            else
            {
                // Sending stops once the queue is empty; the wave itself ends through killMinion
                // or hitBase.
                sendMinions = false;
            }
        }
    }

    public void startWave()
    {
        // The selection is dropped before WAVE_MODE begins, and placed towers ignore clicks from
        // then on.
        unselectTower();
        mode = GameMode.WAVE_MODE;

        if (minions != null)
            minions.Clear();
        else
            minions = new List<GameObject>();

        if (minionDefs != null)
            minionDefs.Clear();
        else
            minionDefs = new Queue<MinionDefinition>();

        // Paths are computed once per wave from the current tower layout, and each definition
        // picks one of them at random.
        List<Pathfinding.Path> path = Pathfinding.calculateWeights(grid.towerField);

        // Enemies of each type, each on a random path
        for (int i = 0; i < 7; i++)
        {
            // Definitions are queued type by type, so every type 0 spawn comes before any of type
            // 1, and so on.
            for (int j = 0; j < waveCounter[wave, i]; j++)
            {
                MinionDefinition def = new MinionDefinition();
                // The int form of Random.Range leaves out the upper bound, so every path in the
                // list can be picked.
                def.selected_path = path[Random.Range(0, path.Count)];
                def.type = (MinionScript.MinionType)i;

                minionDefs.Enqueue(def);
            }
        }

        // Starting the clock here makes the first spawn wait one full delay.
        lastSendTime = Time.time;
        sendMinions = true;
    }
}
