/*
 * Plays the host's part: start clears the host, registers builders for the Game and MainMenu
 * scenes and loads Game, and click, cell and wait push clicks and fixed frames through Host.
 * buildGame creates the objects that the scripts reach through public fields, and each template
 * passed to Host.MakePrefab leaves the scene as a copy source for Instantiate. status reads live
 * state each time, so start must have run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityStandIn;

/// <summary>
/// The host's part, which the Unity editor and player would do: builds the Game and MainMenu
/// scenes, loads Game and delivers the player's clicks and the passing frames.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Every frame lasts 1/60 second, about 0.0167, and wait turns seconds into frames at the same
    /// rate.
    /// </summary>
    public const float frameTime = 1.0f / 60;

    /// <summary>
    /// Kept outside the scene so that status can show the credits text's alpha while MainMenu is
    /// loaded.
    /// </summary>
    public static Text creditsText;

    /// <summary>
    /// A fresh start: every object and the manager are gone, both scenes are registered and Game
    /// is loaded and has run its first frame.
    /// </summary>
    public static void start()
    {
        Host.Reset();
        // Reset destroys objects but leaves static fields as they are, so the previous run's
        // manager is dropped here by hand.
        GameManagerScript.instance = null;
        Host.RegisterScene("Game", buildGame);
        Host.RegisterScene("MainMenu", buildMainMenu);
        // LoadScene runs buildGame, then Awake for its active objects; the Frame after it runs
        // Start and one Update for each active script.
        SceneManager.LoadScene("Game");
        Host.Frame(frameTime);
    }

    static GameObject make(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// The template leaves the roots while the scene is still being built, so the Awake pass of
    /// LoadScene, Frame and Find never reach it; only its Instantiate copies run.
    /// </summary>
    static GameObject prefab(GameObject go)
    {
        go.AddComponent<SpriteRenderer>();
        Host.MakePrefab(go);
        return go;
    }

    static void buildGame()
    {
        GameObject managerObject = make("GameManager");
        GameManagerScript manager = managerObject.AddComponent<GameManagerScript>();
        manager.clickSound = managerObject.AddComponent<AudioSource>();
        manager.deathSound = managerObject.AddComponent<AudioSource>();
        manager.winSound = managerObject.AddComponent<AudioSource>();
        manager.towerSounds = new AudioSource[8];
        for (int i = 0; i < 8; i++)
            manager.towerSounds[i] = managerObject.AddComponent<AudioSource>();

        manager.shellText = make("shells").AddComponent<Text>();
        manager.waveText = make("wave").AddComponent<Text>();
        manager.healthbar = make("healthbar");

        manager.popUp = make("popUpPanel");
        make("popUpText", manager.popUp).AddComponent<Text>();
        make("popUpImage", manager.popUp).AddComponent<Image>();
        GameObject popUpButton = make("popup", manager.popUp);
        popUpButton.AddComponent<StoryScript>().button = popUpButton.AddComponent<Button>();

        manager.sea = make("sea").AddComponent<SeaMove>();
        manager.sea.transform.position = new Vector3(-16, 0, 0);
        manager.grid = make("grid").AddComponent<GridListener>();
        GameObject speed = make("speed");
        speed.AddComponent<SpriteRenderer>();
        manager.speedUp = speed.AddComponent<SpeedUpScript>();

        manager.minion = make("minion");
        manager.minion.AddComponent<MinionScript>();
        prefab(manager.minion);

        GameObject tower = make("tower");
        make("head", tower).AddComponent<SpriteRenderer>();
        make("bottom", tower).AddComponent<SpriteRenderer>();
        FieldTower fieldTower = tower.AddComponent<FieldTower>();
        fieldTower.projectilePrefab = make("projectile");
        fieldTower.projectilePrefab.AddComponent<ProjectileScript>();
        prefab(fieldTower.projectilePrefab);
        fieldTower.aoePrefab = make("aoe");
        fieldTower.aoePrefab.AddComponent<AreaOfEffectScript>();
        fieldTower.aoePrefab.transform.localScale = new Vector3(0, 0, 0);
        prefab(fieldTower.aoePrefab);
        fieldTower.beamPrefab = make("beam");
        fieldTower.beamPrefab.AddComponent<BeamScript>();
        prefab(fieldTower.beamPrefab);
        // The tower template keeps its head and bottom children, which Instantiate copies with it.
        Host.MakePrefab(tower);
        manager.grid.towerPrefab = tower;

        // Wired as in the editor: the button's onClick calls the manager's startWave.
        make("start").AddComponent<Button>().onClick.AddListener(() => GameManagerScript.instance.startWave());
        make("trash").AddComponent<TrashButtonScript>();
        make("exit").AddComponent<ExitButtonScript>();

        // Named tower0 to tower7, so "click tower3" selects TowerType 3; the template named tower
        // is out of the scene and cannot be found by name.
        for (int i = 0; i < 8; i++)
        {
            GameObject menuTower = make("tower" + i);
            menuTower.AddComponent<SpriteRenderer>();
            menuTower.AddComponent<MenuTowerListener>().towerType = (GameManagerScript.TowerType)i;
        }
    }

    static void buildMainMenu()
    {
        GameObject credits = make("credits");
        CreditsButton creditsButton = credits.AddComponent<CreditsButton>();
        creditsButton.button = credits.AddComponent<Button>();
        creditsButton.clickSound = credits.AddComponent<AudioSource>();
        creditsButton.text = creditsText = make("creditsText").AddComponent<Text>();
        // Starts fully transparent, which status prints as credits alpha 0.00.
        creditsText.color = new Color(0, 0, 0, 0);

        GameObject exit = make("exit");
        ExitButton exitButton = exit.AddComponent<ExitButton>();
        exitButton.button = exit.AddComponent<Button>();
        exitButton.clickSound = exit.AddComponent<AudioSource>();
    }

    /// <summary>A click on the shown object of that name, then one frame; false when none shows.</summary>
    public static bool click(string name)
    {
        GameObject target = Host.Find(name);
        bool shows = target != null;
        if (shows)
            Host.Click(target, Input.mousePosition);
        Host.Frame(frameTime);
        return shows;
    }

    /// <summary>A click on the field at that cell: the tower standing there, else the grid.</summary>
    public static void cell(int column, int row)
    {
        GridListener grid = GameManagerScript.instance.grid;
        FieldTower tower = grid.towerField[column, row];
        Vector3 centre = new Vector3(column - 7.5f, row - 4.5f, 0);
        // A destroyed tower compares equal to null, so the grid gets the click. Cell (0, 0) has
        // its centre at world (-7.5, -4.5), which the camera's 100 pixels per unit put at screen
        // (50, 50); GridListener turns that back into column 0, row 0.
        Host.Click(tower != null ? tower.gameObject : grid.gameObject, Camera.main.WorldToScreenPoint(centre));
        Host.Frame(frameTime);
    }

    public static void wait(float seconds)
    {
        // Rounds to the nearest frame count: wait 1 runs 60 frames, 0.01 runs 1 (0.6 + 0.5 = 1.1),
        // and 0.005 or a negative time runs none.
        for (int i = 0; i < (int)(seconds * 60 + 0.5f); i++)
            Host.Frame(frameTime);
    }

    public static string status()
    {
        if (Host.scene != "Game")
            return Host.scene + " | credits alpha " + creditsText.color.a.ToString("0.00");

        GameManagerScript manager = GameManagerScript.instance;
        int towers = 0;
        // Visits all 160 cells; destroyed towers count as empty through the engine's null
        // comparison.
        foreach (FieldTower tower in manager.grid.towerField)
            if (tower != null)
                towers++;
        string line = "Game | " + manager.mode + " | " + manager.waveText.text + " | shells " + manager.shellText.text
            + " | base " + manager.baseHealth + "/" + manager.maxBaseHealth + " | minions " + manager.minions.Count
            + " | towers " + towers + " | sea " + manager.sea.currentRow + " | baseTime " + manager.baseTime;
        if (manager.popUp.activeSelf)
            line += " | popup: " + manager.popUp.transform.GetChild(0).GetComponent<Text>().text;
        return line;
    }
}
