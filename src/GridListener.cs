using UnityEngine;

public class GridListener : MonoBehaviour
{
    /// <summary>
    /// Indexed by column and row; cell (c, r) has its centre at world (c - 7.5, r - 4.5). A
    /// destroyed tower counts as an empty cell.
    /// </summary>
    public FieldTower[,] towerField = new FieldTower[16, 10];
    public GameObject towerPrefab = null;

    void OnMouseUp()
    {
        GameManagerScript manager = GameManagerScript.instance;
        if (manager.mode != GameManagerScript.GameMode.BUILD_MODE || manager.selectedMenuTower == null)
        {
            return;
        }

        Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        int column = (int)(position.x + 8.0f);
        int row = (int)(position.y + 5.0f);
        GameManagerScript.TowerType towerType = manager.selectedMenuTower.towerType;

        if (towerField[column, row] != null || !fitsGround(towerType, column) || !manager.buyValid())
        {
            return;
        }

        // The prefab's own FieldTower blocks the cell while the paths are checked, so a tower is
        // only placed when the minions still find a way to the base.
        towerField[column, row] = towerPrefab.GetComponent<FieldTower>();
        bool pathLeft = Pathfinding.calculateWeights(towerField).Count > 0;
        towerField[column, row] = null;

        if (!pathLeft)
        {
            return;
        }

        GameObject tower = Instantiate(towerPrefab, new Vector3(column - 7.5f, row - 4.5f, 0), Quaternion.identity);
        tower.GetComponent<FieldTower>().setTowerType(towerType);
        manager.buyTower();
        manager.clickSound.Play();
        towerField[column, row] = tower.GetComponent<FieldTower>();
    }

    public void clearGrid()
    {
        for (int c = 0; c < 16; c++)
        {
            for (int r = 0; r < 10; r++)
            {
                if (towerField[c, r] != null)
                    Destroy(towerField[c, r].gameObject);
                towerField[c, r] = null;
            }
        }
    }

    /// <summary>
    /// Removes the towers that the sea has put on the wrong ground.
    /// </summary>
    public void clearFieldFromInvalid()
    {
        for (int c = 0; c < 16; c++)
        {
            for (int r = 0; r < 10; r++)
            {
                if (towerField[c, r] != null && !fitsGround(towerField[c, r].towerType, c))
                {
                    Destroy(towerField[c, r].gameObject);
                    towerField[c, r] = null;
                }
            }
        }
    }

    // Land towers (0-3) stand on land and water towers (4-7) on water; the columns left of
    // sea.currentRow are under water.
    private bool fitsGround(GameManagerScript.TowerType towerType, int column)
    {
        return ((int)towerType >= 4) == (column < GameManagerScript.instance.sea.currentRow);
    }
}
