using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// The stand-in's scene, time and GameManagerScript.instance are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Reads the singleton on every use, so after a scene change a test sees whichever instance is
    /// current; the exit test shows it stays the same object.
    /// </summary>
    static GameManagerScript manager { get { return GameManagerScript.instance; } }

    /// <summary>
    /// xUnit builds a new instance for each test, so Scenes.start runs before every test and each
    /// one begins at the opening pop-up.
    /// </summary>
    public GameTests() { Scenes.start(); }

    /// <summary>
    /// Keeps clicking until the pop-up is hidden, so callers need not know how many pop-ups are
    /// queued; the opening queue takes 14 clicks.
    /// </summary>
    static void closePopUp()
    {
        while (manager.popUp.activeSelf)
            Scenes.click("popup");
    }

    /// <summary>
    /// The tower button's selection outlives a placement: a later Scenes.cell alone places another
    /// tower of the same type, as several tests do.
    /// </summary>
    static void place(int towerType, int column, int row)
    {
        // Buttons are named by number, "tower0" to "tower4", and the number is the tower type used
        // throughout.
        Scenes.click("tower" + towerType);
        Scenes.cell(column, row);
    }

    /// <summary>Starts the wave with only that group in it, walking along the path of that row.</summary>
    static void startWave(int row, params MinionScript.MinionType[] types)
    {
        // All seven type slots of the current wave are cleared first, so only the listed groups
        // spawn.
        for (int i = 0; i < 7; i++)
            manager.waveCounter[manager.wave, i] = 0;
        foreach (MinionScript.MinionType type in types)
            manager.waveCounter[manager.wave, (int)type]++;
        Scenes.click("start");
        // The path is computed from the current towers after the start click. Assigning it to
        // every definition overrides whatever path the start chose, so all groups walk the given
        // row.
        Pathfinding.Path path = Pathfinding.calculateWeights(manager.grid.towerField).Find(p => p.start == row);
        foreach (GameManagerScript.MinionDefinition def in manager.minionDefs)
            def.selected_path = path;
    }

    /// <summary>Runs frames until done holds, calling each after every frame; false if it never did.</summary>
    static bool runUntil(Func<bool> done, Action each = null, float seconds = 60)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++)
        {
            Host.Frame(Scenes.frameTime);
            each?.Invoke();
        }
        return done();
    }

    /// <summary>
    /// Unity's overloaded == reports destroyed objects as null, so this also holds for a tower or
    /// minion that was destroyed but is still referenced.
    /// </summary>
    static bool gone(UnityEngine.Object obj) { return obj == null; }

    /// <summary>
    /// Any mode other than WAVE_MODE counts, including the POPUP_MODE that follows a cleared wave.
    /// </summary>
    static bool waveOver() { return manager.mode != GameManagerScript.GameMode.WAVE_MODE; }

    /// <summary>
    /// Returns a new list at the time of the call, so minions spawned or destroyed later are not
    /// reflected in it.
    /// </summary>
    static List<MinionScript> minionsOf(MinionScript.MinionType type)
    {
        return manager.minions.ConvertAll(m => m.GetComponent<MinionScript>()).FindAll(m => m.type == type);
    }

    [Fact]
    public void startShowsTheFirstIntroPopUp()
    {
        Assert.Equal(GameManagerScript.GameMode.POPUP_MODE, manager.mode);
        Assert.StartsWith("You must prevent Chtulhus creatures", manager.popUp.transform.GetChild(0).GetComponent<Text>().text);
        Assert.Equal("Wave 1 / 22", manager.waveText.text);
        Assert.Equal("100", manager.shellText.text);
    }

    [Fact]
    public void storyPopUpsShowTheirQueueThenClose()
    {
        // Child 0 of the pop-up holds the story text and child 1 the picture; the first story page
        // has no picture (alpha 0).
        Image image = manager.popUp.transform.GetChild(1).GetComponent<Image>();
        Scenes.click("popup");
        Assert.StartsWith("The Tiki Mask", manager.popUp.transform.GetChild(0).GetComponent<Text>().text);
        Assert.Equal(0, image.color.a);
        Scenes.click("popup");
        Assert.Same(manager.topSprites[0], image.sprite);
        Assert.Equal(1, image.color.a);
        // Clicks 3 to 13 leave the pop-up open; the 14th click closes it and the game enters
        // BUILD_MODE.
        for (int i = 3; i < 14; i++)
            Scenes.click("popup");
        Assert.True(manager.popUp.activeSelf);
        Scenes.click("popup");
        Assert.False(manager.popUp.activeSelf);
        Assert.Equal(GameManagerScript.GameMode.BUILD_MODE, manager.mode);
    }

    [Fact]
    public void buyAndPlaceTowers()
    {
        closePopUp();
        place(0, 3, 3);
        // A type-0 tower costs 15 shells: 100 becomes 85, and the second placement by cell click
        // alone makes it 70.
        Assert.Equal("85", manager.shellText.text);
        Scenes.cell(4, 4);
        Assert.Equal("70", manager.shellText.text);
        FieldTower tower = manager.grid.towerField[4, 4];
        // A cell's world position is (column - 7.5, row - 4.5): column 4, row 4 gives (-3.5,
        // -0.5). The tests reverse this with (int)(x + 8) and (int)(y + 5).
        Assert.Equal(new Vector3(-3.5f, -0.5f, 0), tower.transform.position);
        Assert.Equal("Tower/land_0_head", tower.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("Tower/land_0_bottom", tower.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void placementIsRefusedOnATakenCellWrongGroundTooFewShellsOrNoPathLeft()
    {
        closePopUp();
        // The ten type-3 placements bring 100 shells to exactly 0, so each costs 10, and the
        // second click on (3,3) spends nothing.
        manager.shells = 100;
        place(3, 3, 3);
        Scenes.cell(3, 3);
        place(4, 4, 4);
        for (int row = 1; row < 10; row++)
            place(3, 8, row);
        Assert.Equal(0, manager.shells);
        manager.shells = 39;
        // Column 8 is walled from row 1 to row 9, so a tower on row 0 would close the last path
        // and is refused. The type-1 tower is refused with 39 shells, so it costs more than that.
        place(3, 8, 0);
        place(1, 2, 2);
        Assert.Equal(39, manager.shells);
        Assert.True(gone(manager.grid.towerField[8, 0]));
        Assert.True(gone(manager.grid.towerField[4, 4]));
        Assert.True(gone(manager.grid.towerField[2, 2]));
    }

    [Fact]
    public void selectAndTrashATower()
    {
        closePopUp();
        place(0, 3, 3);
        SpriteRenderer head = manager.grid.towerField[3, 3].transform.GetChild(0).GetComponent<SpriteRenderer>();
        Scenes.cell(3, 3);
        // Clicking a placed tower while no button is selected selects it and tints its head green;
        // pressing a tower button deselects it again.
        Assert.Equal(Color.green, head.color);
        Scenes.click("tower0");
        Assert.Equal(Color.white, head.color);
        Scenes.cell(3, 3);
        Scenes.click("trash");
        Assert.True(gone(manager.grid.towerField[3, 3]));
        Scenes.click("tower0");
        Scenes.cell(3, 3);
        Assert.False(gone(manager.grid.towerField[3, 3]));

        // The sound is stopped first so that isPlaying shows whether this trash click made a
        // sound; with nothing selected it neither sounds nor removes the tower.
        manager.clickSound.Stop();
        Scenes.click("trash");
        Assert.False(manager.clickSound.isPlaying);
        Assert.False(gone(manager.grid.towerField[3, 3]));
    }

    [Fact]
    public void aWaveSpawnsItsGroupsThatWalkAroundTheTowersToTheBase()
    {
        closePopUp();
        // Towers on column 8, rows 1 to 9, leave row 0 as the only gap, so the row-5 path must
        // detour through it.
        for (int row = 1; row < 10; row++)
            place(3, 8, row);
        startWave(5, MinionScript.MinionType.SPIDER_FISH);
        Assert.Equal(GameManagerScript.GameMode.WAVE_MODE, manager.mode);
        Assert.True(runUntil(() => manager.minions.Count == 5));
        // Minions spawn left of the first column's centre, off the field.
        Assert.All(manager.minions, m => Assert.True(m.transform.position.x < -7.5f));

        Assert.True(runUntil(waveOver, () =>
        {
            foreach (GameObject minion in manager.minions)
            {
                Vector3 position = minion.transform.position;
                // Only positions inside the 16 columns are mapped to a cell; each such cell must
                // be free, which shows minions never walk through a tower.
                if (position.x > -8 && position.x < 8)
                    Assert.True(gone(manager.grid.towerField[(int)(position.x + 8), (int)(position.y + 5)]));
            }
        }));
        // Each of the five minions of the group takes damage[1] off the base's 50 health, so
        // SPIDER_FISH is index 1 in the damage table.
        Assert.Equal(50 - 5 * MinionScript.damage[1], manager.baseHealth);
    }

    [Fact]
    public void minionsSpawnOnEveryPathAndTheWaveLastsUntilTheLastGroupIsGone()
    {
        closePopUp();
        // Column 0 is blocked on rows 0 to 7, leaving only rows 8 and 9 as starts.
        for (int row = 0; row < 8; row++)
            place(3, 0, row);
        for (int i = 0; i < 7; i++)
            manager.waveCounter[0, i] = 0;
        // Twenty groups are counted, so the wave must still be in WAVE_MODE after the first
        // group's hits.
        manager.waveCounter[0, (int)MinionScript.MinionType.SPIDER_FISH] = 20;
        Scenes.click("start");
        Assert.Contains(manager.minionDefs, def => def.selected_path.start == 9);

        // The next group comes only after the first has reached the base.
        manager.sendDelay = 100;
        Assert.True(runUntil(() => manager.baseHealth == 45));
        Assert.Equal(GameManagerScript.GameMode.WAVE_MODE, manager.mode);
    }

    [Fact]
    public void theBaseIsHitAndAtZeroTheGameStartsOver()
    {
        closePopUp();
        place(0, 3, 9);
        Scenes.click("speed");
        // The sea is moved ahead two rows so the reset below can be seen returning currentRow to
        // 0.
        manager.sea.moveSea(true, 2);
        manager.baseHealth = 4;
        startWave(5, MinionScript.MinionType.THOUSAND_EYES);
        Assert.True(runUntil(() => manager.baseHealth < 4));
        Assert.Equal(1, manager.baseHealth);
        // The health bar's height is health / 50: at 1 health its y scale is 0.02.
        Assert.Equal(1.0f / 50, manager.healthbar.transform.localScale.y);

        // Once health reaches zero the whole game resets: wave 1, 100 shells, full health, no
        // towers or minions, dry sea and normal speed.
        Assert.True(runUntil(waveOver));
        Assert.Equal(GameManagerScript.GameMode.BUILD_MODE, manager.mode);
        Assert.Equal("Wave 1 / 22", manager.waveText.text);
        Assert.Equal("100", manager.shellText.text);
        Assert.Equal(50, manager.baseHealth);
        Assert.Equal(1, manager.healthbar.transform.localScale.y);
        Assert.True(gone(manager.grid.towerField[3, 9]));
        Assert.Empty(manager.minions);
        Assert.Equal(0, manager.sea.currentRow);
        Assert.Equal(3, manager.baseTime);
    }

    [Fact]
    public void aClearedWavePaysBringsTheSeaAndItsPopUps()
    {
        closePopUp();
        place(0, 0, 5);
        startWave(4, MinionScript.MinionType.SPIDER_FISH);
        Assert.True(runUntil(waveOver));
        Assert.Equal("Wave 2 / 22", manager.waveText.text);
        // 100 minus 15 for the tower gives 85; clearing the wave pays 50, for 135.
        Assert.Equal("" + (85 + 50), manager.shellText.text);
        Assert.Equal(1, manager.sea.currentRow);
        Assert.True(gone(manager.grid.towerField[0, 5]));
        Assert.StartsWith("The sea creatures", manager.popUp.transform.GetChild(0).GetComponent<Text>().text);
        for (int i = 0; i < 4; i++)
            Scenes.click("popup");
        Assert.Equal(GameManagerScript.GameMode.POPUP_MODE, manager.mode);
        closePopUp();

        // After one wave (currentRow 1) a type-4 tower is refused on column 1 but accepted on
        // column 0, where the land tower was removed.
        place(4, 1, 5);
        Assert.True(gone(manager.grid.towerField[1, 5]));
        Scenes.cell(0, 5);
        Assert.False(gone(manager.grid.towerField[0, 5]));
    }

    [Fact]
    public void clearingTheLastWaveWinsAndStartsOver()
    {
        closePopUp();
        Scenes.click("speed");
        // Index 21 is the last of the 22 waves, so clearing it wins.
        manager.wave = 21;
        startWave(5, MinionScript.MinionType.CTHULHU);
        Assert.True(runUntil(waveOver));
        Assert.True(manager.winSound.isPlaying);
        Assert.Equal("Wave 1 / 22", manager.waveText.text);
        Assert.Equal(50, manager.baseHealth);
        Assert.Equal(3, manager.baseTime);
    }

    [Fact]
    public void aNormalTotemShootsEverySecondOfGameTimeAndTheJellyIsImmune()
    {
        closePopUp();
        place(0, 5, 5);
        startWave(4, MinionScript.MinionType.SLIME, MinionScript.MinionType.JELLY);
        runUntil(() => manager.minions.Count == 2);
        MinionScript slime = minionsOf(MinionScript.MinionType.SLIME)[0];
        MinionScript jelly = minionsOf(MinionScript.MinionType.JELLY)[0];
        List<float> hits = new List<float>();
        float health = slime.health;

        Assert.True(runUntil(() => slime == null, () =>
        {
            if (slime.health < health)
            {
                // Each hit takes exactly 4 health, and four hits kill the slime.
                Assert.Equal(health - 4, slime.health);
                hits.Add(Time.time);
                health = slime.health;
            }
        }));
        Assert.Equal(4, hits.Count);
        // The test runs at normal speed (baseTime 3), so one second of game time is a third of a
        // second of Time.time; 0.04 allows for frame steps.
        Assert.InRange(hits[1] - hits[0], 1.0f / 3, 1.0f / 3 + 0.04f);
        Assert.True(manager.deathSound.isPlaying);
        Assert.Equal(GameManagerScript.GameMode.WAVE_MODE, manager.mode);
        // The jelly reference is destroyed once it reaches the base, so a null jelly counts as
        // passing; its health must stay at maxHealth[4] until then.
        Assert.True(runUntil(waveOver, () => Assert.True(jelly == null || jelly.health == MinionScript.maxHealth[4])));
        Assert.Equal(50 - MinionScript.damage[4], manager.baseHealth);
    }

    [Fact]
    public void aFireTotemBlastsTheCellsAroundItAndTheSharkIsImmune()
    {
        closePopUp();
        place(1, 5, 5);
        startWave(4, MinionScript.MinionType.THOUSAND_EYES, MinionScript.MinionType.SHARK);
        int blasts = 0;
        bool blasted = false;
        Assert.True(runUntil(waveOver, () =>
        {
            // The largest number of blast clones seen in one frame is kept; 8 matches the eight
            // cells around the totem.
            blasts = Math.Max(blasts, Host.FindAll("aoe(Clone)").Count);
            foreach (MinionScript minion in minionsOf(MinionScript.MinionType.THOUSAND_EYES))
                blasted |= minion.health == MinionScript.maxHealth[0] - 6;
            foreach (MinionScript shark in minionsOf(MinionScript.MinionType.SHARK))
                Assert.Equal(MinionScript.maxHealth[5], shark.health);
        }));
        Assert.True(blasted);
        Assert.Equal(8, blasts);
        Scenes.wait(1);
        Assert.Empty(Host.FindAll("aoe(Clone)"));
    }

    [Fact]
    public void aPoisonTotemHitsThenPoisonsAndTheSlimeIsImmune()
    {
        closePopUp();
        place(2, 5, 5);
        startWave(4, MinionScript.MinionType.THOUSAND_EYES, MinionScript.MinionType.SLIME);
        runUntil(() => manager.minions.Count == 3);
        MinionScript minion = minionsOf(MinionScript.MinionType.THOUSAND_EYES)[0];
        MinionScript slime = minionsOf(MinionScript.MinionType.SLIME)[0];

        Assert.True(runUntil(() => minion.health < MinionScript.maxHealth[0]));
        // The first drop is the 2-point hit, with room for up to 0.1 more in the same frame; the
        // later drop below max - 2 shows the poison keeps working.
        Assert.InRange(minion.health, MinionScript.maxHealth[0] - 2.1f, MinionScript.maxHealth[0] - 2);
        Scenes.wait(0.5f);
        Assert.True(minion.health < MinionScript.maxHealth[0] - 2);
        Assert.True(runUntil(waveOver, () => Assert.True(slime == null || slime.health == MinionScript.maxHealth[3])));
    }

    [Fact]
    public void anIceTotemSlowsTheMinionClosestToTheBaseButNotCthulhu()
    {
        closePopUp();
        place(3, 5, 5);
        startWave(4, MinionScript.MinionType.SQUID, MinionScript.MinionType.CTHULHU);
        runUntil(() => manager.minions.Count == 4);
        MinionScript first = minionsOf(MinionScript.MinionType.SQUID)[0];
        MinionScript cthulhu = minionsOf(MinionScript.MinionType.CTHULHU)[0];
        Dictionary<MinionScript, Vector3> last = new Dictionary<MinionScript, Vector3>();
        HashSet<MinionScript.MinionType> slowed = new HashSet<MinionScript.MinionType>();
        HashSet<MinionScript> held = new HashSet<MinionScript>();

        Assert.True(runUntil(waveOver, () =>
        {
            foreach (GameObject beam in Host.FindAll("beam(Clone)"))
            {
                MinionScript target = beam.GetComponent<BeamScript>().target.GetComponent<MinionScript>();
                // The totem at column 5, row 5 sits at (-2.5, 0.5), and every beam target must be
                // within 2.1 of it.
                Assert.True(Vector2.Distance(target.transform.position, new Vector3(-2.5f, 0.5f, 0)) < 2.1f);
                held.Add(target);
                // The distance a minion would cover in one frame unslowed, scaled by game speed.
                float normal = MinionScript.speed[(int)target.type] * Time.deltaTime * manager.baseTime;
                // A step that ends on a cell's centre is cut short there.
                bool onCentre = (target.transform.position.x + 7.5f) % 1 == 0;
                if (last.ContainsKey(target) && !onCentre && Vector3.Distance(last[target], target.transform.position) < normal * 0.5f)
                    slowed.Add(target.type);
            }
            foreach (GameObject minion in manager.minions)
                last[minion.GetComponent<MinionScript>()] = minion.transform.position;
        }));
        Assert.Contains(first, held);
        Assert.Contains(cthulhu, held);
        // Both the first squid and Cthulhu are targeted, but only squids move at under half their
        // normal step.
        Assert.Equal(new[] { MinionScript.MinionType.SQUID }, slowed);
        Assert.Empty(Host.FindAll("beam(Clone)"));
    }

    [Fact]
    public void aProjectileWhoseTargetDiedFirstDisappears()
    {
        closePopUp();
        // The two cell clicks place two more type-0 towers, since the selection persists.
        place(0, 4, 5);
        Scenes.cell(6, 3);
        Scenes.cell(8, 5);
        startWave(4, MinionScript.MinionType.SPIDER_FISH, MinionScript.MinionType.SPIDER_FISH);
        Assert.True(runUntil(waveOver));
        Assert.True(manager.baseHealth > 40);
        Scenes.wait(1);
        // Projectiles in flight when their target died must not remain.
        Assert.Empty(Host.FindAll("projectile(Clone)"));
    }

    [Fact]
    public void speedUpDoublesThePaceUntilClickedAgain()
    {
        closePopUp();
        startWave(4, MinionScript.MinionType.SLIME);
        runUntil(() => manager.minions.Count == 1);
        Transform slime = manager.minions[0].transform;
        Scenes.wait(0.5f);

        Scenes.click("speed");
        // Speed-up doubles baseTime from 3 to 6 and tints the button green.
        Assert.Equal(6, manager.baseTime);
        Assert.Equal(Color.green, Host.Find("speed").GetComponent<SpriteRenderer>().color);
        float x = slime.position.x;
        Scenes.wait(0.5f);
        float fast = slime.position.x - x;
        Scenes.click("speed");
        Assert.Equal(3, manager.baseTime);
        x = slime.position.x;
        Scenes.wait(0.5f);
        // The same half second at baseTime 3 covers half the distance covered at 6, to within
        // 0.05.
        Assert.Equal(fast / 2, slime.position.x - x, 0.05f);
    }

    [Fact]
    public void theExitButtonResetsTheGameAndLoadsTheMainMenu()
    {
        GameManagerScript kept = manager;
        Scenes.click("speed");
        // The manager survives the scene change, but its grid is destroyed and its speed is reset
        // to 3.
        Assert.True(Scenes.click("exit"));
        Assert.Equal("MainMenu", Host.scene);
        Assert.True(kept.clickSound.isPlaying);
        Assert.NotNull(manager);
        Assert.Same(kept, manager);
        Assert.True(gone(manager.grid));
        Assert.Null(Host.Find("tower0"));
        Assert.Equal(3, manager.baseTime);
    }

    [Fact]
    public void theCreditsFadeInAndOutAndIgnoreClicksWhileFading()
    {
        Scenes.click("exit");
        Scenes.click("credits");
        Scenes.wait(1);
        float alpha = Scenes.creditsText.color.a;
        // One second into the fade-in the text is between 0.5 and 0.7 alpha; the click made during
        // the fade does not reverse it.
        Assert.InRange(alpha, 0.5f, 0.7f);
        Scenes.click("credits");
        Assert.True(Scenes.creditsText.color.a > alpha);
        Assert.True(Host.Find("credits").GetComponent<AudioSource>().isPlaying);
        Scenes.wait(1);
        Assert.Equal(1, Scenes.creditsText.color.a);
        Scenes.click("credits");
        // A click once fully shown fades the text out to 0 within two seconds.
        Scenes.wait(2);
        Assert.Equal(0, Scenes.creditsText.color.a);
    }

    [Fact]
    public void theMenusExitButtonQuits()
    {
        Scenes.click("exit");
        bool quit = false;
        Action quitting = () => quit = true;
        // The handler is removed right after the click, so it cannot stay subscribed to the static
        // event for later tests.
        Application.quitting += quitting;
        Scenes.click("exit");
        Application.quitting -= quitting;
        Assert.True(quit);
        Assert.True(Host.Find("exit").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void pathsFollowFreeCellsFromTheFirstToTheLastColumn()
    {
        // 16 columns by 10 rows; any non-null cell blocks, so one tower object is reused in
        // several cells.
        FieldTower[,] field = new FieldTower[16, 10];
        for (int row = 1; row < 10; row++)
            field[8, row] = new GameObject("t").AddComponent<FieldTower>();
        // Row 3 starts on a tower, and row 5's first cell is walled in.
        field[0, 3] = field[0, 4] = field[1, 5] = field[0, 6] = field[8, 1];

        List<Pathfinding.Path> paths = Pathfinding.calculateWeights(field);
        // Rows 3, 4 and 6 start on towers and row 5's start is walled in, leaving starts 0, 1, 2,
        // 7, 8 and 9.
        Assert.Equal(new[] { 0, 1, 2, 7, 8, 9 }, paths.ConvertAll(p => p.start));
        foreach (Pathfinding.Path path in paths)
        {
            Assert.Equal(new Vector3(-7.5f, path.start - 4.5f, 0), path[0]);
            Assert.Equal(7.5f, path[path.Count - 1].x);
            // (0.5, -4.5) is column 8, row 0, the one gap in the wall, so every path passes
            // through it.
            Assert.Contains(new Vector3(0.5f, -4.5f, 0), path);
            for (int i = 0; i < path.Count; i++)
            {
                Assert.Null(field[(int)(path[i].x + 8), (int)(path[i].y + 5)]);
                if (i > 0)
                    Assert.Equal(1, Vector3.Distance(path[i - 1], path[i]));
            }
        }

        // Filling the gap closes every route, and the list comes back empty.
        field[8, 0] = field[8, 1];
        Assert.Empty(Pathfinding.calculateWeights(field));
    }
}
