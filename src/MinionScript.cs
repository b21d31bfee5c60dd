using UnityEngine;

public class MinionScript : MonoBehaviour
{
    /// <summary>
    /// In the order of GameManagerScript.minionSprites.
    /// </summary>
    public enum MinionType
    {
        THOUSAND_EYES,
        SPIDER_FISH,
        SQUID,
        SLIME,
        JELLY,
        SHARK,
        CTHULHU
    }

    /// <summary>
    /// Indexed by MinionType: what a minion takes off the base's health when it reaches it, its
    /// health and its speed in units per second of game time.
    /// </summary>
    public static int[] damage = new int[] { 3, 1, 1, 2, 1, 2, 25 };
    public static int[] maxHealth = new int[] { 30, 6, 8, 16, 6, 16, 400 };
    public static float[] speed = new float[] { 0.35f, 0.9f, 0.8f, 0.45f, 0.6f, 0.3f, 0.35f };

    // Poison takes poisonDamage a second for poisonDuration seconds; the beam's slow holds for
    // slowDuration after its last renewal. All in game time, which runs baseTime times real time.
    public static float poisonDamage = 1.0f;
    public static float poisonDuration = 3.0f;
    public static float slowFactor = 0.4f;
    public static float slowDuration = 0.1f;

    public Pathfinding.Path path;
    // Index of the path cell the minion walks to; path.Count once it walks to the base.
    public int pathState = 0;
    public Vector3 targetPosition;
    public MinionType type;

    public float health;
    public float poisonTime = 0.0f;
    public float slowTime = 0.0f;
    // Distance walked since the sprites were last swapped.
    private float walked = 0.0f;
    private int spriteIndex = 0;

    public void setType(MinionType type)
    {
        this.type = type;
        health = MinionScript.maxHealth[(int)type];
        GetComponent<SpriteRenderer>().sprite = GameManagerScript.instance.minionSprites[(int)type, 0];
    }

    // Update is called once per frame
    void Update()
    {
        if (health <= 0)
        {
            GameManagerScript.instance.deathSound.Play();
            GameManagerScript.instance.killMinion(this.gameObject);
            Destroy(this.gameObject);
            return;
        }

        float gameTime = Time.deltaTime * GameManagerScript.instance.baseTime;
        if (poisonTime > 0)
        {
            health -= poisonDamage * Mathf.Min(gameTime, poisonTime);
            poisonTime -= gameTime;
        }

        float step = MinionScript.speed[(int)type] * gameTime * (slowTime > 0 ? slowFactor : 1.0f);
        slowTime -= gameTime;
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, step);

        walked += step;
        if (walked > 0.5f)
        {
            walked = 0.0f;
            spriteIndex = 1 - spriteIndex;
            GetComponent<SpriteRenderer>().sprite = GameManagerScript.instance.minionSprites[(int)type, spriteIndex];
        }

        if (transform.position.Equals(targetPosition))
        {
            if (pathState >= path.Count)
            {
                GameManagerScript.instance.hitBase(this.gameObject);
                return;
            }

            pathState++;
            // After the last cell the minion walks on to the base, right of column 15.
            targetPosition = pathState < path.Count ? path[pathState] : new Vector3(8.5f, targetPosition.y, 0);
        }
    }

    public void hitNormal(GameManagerScript.TowerType towerType)
    {
        // The jelly's hide repels normal shots.
        if (type != MinionType.JELLY)
            health -= FieldTower.power[(int)towerType % 4];
    }

    public void hitPoison(GameManagerScript.TowerType towerType)
    {
        // The slime is poisonous itself.
        if (type != MinionType.SLIME)
        {
            health -= FieldTower.power[(int)towerType % 4];
            poisonTime = poisonDuration;
        }
    }

    public void hitAOE(GameManagerScript.TowerType towerType)
    {
        // The shark is immune to fire.
        if (type != MinionType.SHARK)
            health -= FieldTower.power[(int)towerType % 4];
    }

    public void hitSlow(GameManagerScript.TowerType towerType)
    {
        // Cthulhu isn't stopped by towers.
        if (type != MinionType.CTHULHU)
        {
            health -= FieldTower.power[(int)towerType % 4];
            slowTime = slowDuration;
        }
    }
}
