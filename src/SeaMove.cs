using UnityEngine;

public class SeaMove : MonoBehaviour
{
    /// <summary>
    /// How many columns, from the left, are under water: cell (c, r) is water when c < currentRow.
    /// </summary>
    public int currentRow = 0;

    /// <summary>
    /// Moves the water that many columns in (forward) or out, one unit each, and removes the towers
    /// that now stand on the wrong ground.
    /// </summary>
    public void moveSea(bool forward, int rows)
    {
        int step = forward ? rows : -rows;
        currentRow += step;
        transform.position = transform.position + new Vector3(step, 0, 0);
        GameManagerScript.instance.clearFieldFromInvalid();
    }
}
