using UnityEngine;

public class MenuTowerListener : MonoBehaviour
{
    public GameManagerScript.TowerType towerType;

    void OnMouseUp()
    {
        if (GameManagerScript.instance.mode != GameManagerScript.GameMode.BUILD_MODE)
        {
            return;
        }

        GameManagerScript.instance.clickSound.Play();
        // The manager unselects the previous selection first, so the highlight is set after it.
        GameManagerScript.instance.selectTower(this);
        GetComponent<SpriteRenderer>().color = Color.green;
    }

    public void unselectTower()
    {
        GetComponent<SpriteRenderer>().color = Color.white;
    }
}
