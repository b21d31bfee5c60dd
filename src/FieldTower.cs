/*
 * Drives one placed tower: during waves it picks targets and fires one of three attack styles, and
 * in build mode it handles clicks for selection. Behaviour follows towerType % 4, so land and
 * water towers with the same index attack alike, while prices and sprites use the full type.
 * Targets come from GameManagerScript.instance.minions, and projectiles and beams get this tower
 * as origin. The beam clears this tower's beam field itself, which lets the tower aim anew.
 */
using UnityEngine;

public class FieldTower : MonoBehaviour
{
    /// <summary>
    /// Indexed by the full TowerType (eight entries), unlike power and shootDelay, which are
    /// indexed by towerType % 4.
    /// </summary>
    public static int[] prices = new int[] { 15, 40, 25, 10, 20, 50, 30, 15 };
    public static int[] power = new int[] { 4, 6, 2, 0 };
    public static float[] shootDelay = new float[] { 1.0f, 6.0f, 3.0f, 0.0f };

    public GameManagerScript.TowerType towerType;
    private bool isSelected = false;

    public float lastShot = 0.0f;

    public GameObject aoePrefab = null;
    public GameObject projectilePrefab = null;
    public GameObject beamPrefab = null;
    /// <summary>
    /// The live beam of a type-3 tower, or null; while it is set, no new beam is fired.
    /// </summary>
    public GameObject beam = null;

    void Update()
    {
        if (GameManagerScript.instance.mode != GameManagerScript.GameMode.WAVE_MODE)
        {
            return;
        }

        // Elapsed time is multiplied by baseTime, so shootDelay counts game time: with baseTime 3
        // and a delay of 1.0, a shot needs about 0.33 real seconds.
        float time = (Time.time - lastShot) * GameManagerScript.instance.baseTime;
        switch ((int)towerType % 4)
        {
            case 0: // normal
            case 2: // fast
                if (time > FieldTower.shootDelay[(int)towerType % 4])
                {
                    GameObject target = null;
                    // Among minions in range, the one with the fewest path steps left (path.Count
                    // - pathState) wins, so the tower aims at the one furthest along. A minion
                    // with 500 or more steps left is never picked.
                    int foundPathState = 500;

                    foreach (GameObject minion in GameManagerScript.instance.minions)
                    {
                        float minionDistance = Vector3.Distance(minion.transform.position, transform.position);
                        if (minionDistance < 3.0f)
                        {
                            int leftover = minion.GetComponent<MinionScript>().path.Count - minion.GetComponent<MinionScript>().pathState;

                            if (leftover < foundPathState)
                            {
                                target = minion;
                                foundPathState = leftover;
                            }
                        }
                    }

                    if (target != null)
                    {
                        GameObject proj = Instantiate(projectilePrefab, transform.position, Quaternion.identity);

                        proj.GetComponent<ProjectileScript>().origin = this;
                        proj.GetComponent<ProjectileScript>().target = target;
                        proj.GetComponent<SpriteRenderer>().sprite = GameManagerScript.instance.shotSprites[(int)towerType];
                        GameManagerScript.instance.towerSounds[(int)towerType].Play();

                        // lastShot is reset only when a shot is fired, so a tower with no target
                        // fires as soon as a minion comes in range.
                        lastShot = Time.time;
                    }
                }
                break;

            case 1: // multi
                if (time > FieldTower.shootDelay[(int)towerType % 4])
                {
                    // Visual AOE objects are placed on the eight offsets of a 3x3 grid around the
                    // tower, from (-1,-1) to (1,1).
                    for (int i = -1; i < 2; i++)
                    {
                        for (int j = -1; j < 2; j++)
                        {
                            if (i == 0 && j == 0)
                                continue; // skip placing an AOE on the tower itself

                            GameObject aoe = Instantiate(aoePrefab, transform.position + new Vector3(i, j, 0), Quaternion.identity);
                            aoe.GetComponent<SpriteRenderer>().sprite = GameManagerScript.instance.shotSprites[(int)towerType];
                        }
                    }

                    foreach(GameObject minion in GameManagerScript.instance.minions)
                    {
                        // Damage uses a square: a minion is hit when it is strictly within 1.5
                        // units of the tower on both axes, which covers the ring of eight tiles.
                        if (minion.transform.position.x > transform.position.x - (1.5f))
                            if (minion.transform.position.x < transform.position.x + (1.5f))
                                if (minion.transform.position.y > transform.position.y - (1.5f))
                                    if (minion.transform.position.y < transform.position.y + (1.5f))
                                        minion.GetComponent<MinionScript>().hitAOE(towerType);
                    }

                    GameManagerScript.instance.towerSounds[(int)towerType].Play();

                    // The volley counts even if no minion was hit, so the delay restarts either
                    // way.
                    lastShot = Time.time;
                }
                break;

            case 3:
                // Beam towers have no delay; they retarget only after BeamScript drops the beam,
                // when its target is gone or farther than 2 units, the same range used for picking
                // here.
                if (beam == null)
                {
                    GameObject target = null;
                    int foundPathState = 500;

                    foreach (GameObject minion in GameManagerScript.instance.minions)
                    {
                        float minionDistance = Vector3.Distance(minion.transform.position, transform.position);
                        if (minionDistance < 2.0f)
                        {
                            int leftover = minion.GetComponent<MinionScript>().path.Count - minion.GetComponent<MinionScript>().pathState;

                            if (leftover < foundPathState)
                            {
                                target = minion;
                                foundPathState = leftover;
                            }
                        }
                    }

                    if (target != null)
                    {
                        beam = Instantiate(beamPrefab, transform.position, Quaternion.identity);

                        beam.GetComponent<BeamScript>().origin = this;
                        beam.GetComponent<BeamScript>().target = target;
                        beam.GetComponent<SpriteRenderer>().sprite = GameManagerScript.instance.shotSprites[(int)towerType];
                        GameManagerScript.instance.towerSounds[(int)towerType].Play();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Toggles the highlight, then registers with the manager. The manager first unselects the
    /// tower it held before, even when that is this tower.
    /// </summary>
    public void OnMouseUp()
    {
        if(GameManagerScript.instance.mode != GameManagerScript.GameMode.BUILD_MODE)
        {
            return;
        }

        GameManagerScript.instance.clickSound.Play();
        isSelected = !isSelected;

        Transform head = null;
        Transform bottom = null;

        // The children named exactly "head" and "bottom" are the two sprites that get recoloured
        // below.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).transform.name == "head")
                head = transform.GetChild(i);
            else if (transform.GetChild(i).transform.name == "bottom")
                bottom = transform.GetChild(i);
        }

        head.GetComponent<SpriteRenderer>().color = isSelected ? Color.green : Color.white;
        bottom.GetComponent<SpriteRenderer>().color = isSelected ? Color.green : Color.white;

        GameManagerScript.instance.selectTower(this);
    }

    public void unselectTower()
    {
        isSelected = false;

        Transform head = null;
        Transform bottom = null;

        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).transform.name == "head")
                head = transform.GetChild(i);
            else if (transform.GetChild(i).transform.name == "bottom")
                bottom = transform.GetChild(i);
        }

        head.GetComponent<SpriteRenderer>().color = isSelected ? Color.green : Color.white;
        bottom.GetComponent<SpriteRenderer>().color = isSelected ? Color.green : Color.white;
    }

    /// <summary>
    /// Sprites use the full type index, so the land and water variants of one attack style look
    /// different.
    /// </summary>
    public void setTowerType(GameManagerScript.TowerType towerType)
    {
        this.towerType = towerType;

        Transform head = null;
        Transform bottom = null;

        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).transform.name == "head")
                head = transform.GetChild(i);
            else if (transform.GetChild(i).transform.name == "bottom")
                bottom = transform.GetChild(i);
        }

        head.GetComponent<SpriteRenderer>().sprite = GameManagerScript.instance.topSprites[(int)towerType];
        bottom.GetComponent<SpriteRenderer>().sprite = GameManagerScript.instance.bottomSprites[(int)towerType];
    }
}
