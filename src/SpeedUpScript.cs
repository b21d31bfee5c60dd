/*
 * Toggles double speed on click: selecting doubles GameManagerScript.instance.baseTime and turns
 * the sprite green. unselect halves it back and whitens the sprite, but only after a doubling, so
 * other callers can call it at any time.
 */
using UnityEngine;

public class SpeedUpScript : MonoBehaviour
{
    private bool isSelected = false;

    void OnMouseUp()
    {
        GameManagerScript.instance.clickSound.Play();

        if (isSelected)
        {
            unselect();
        }
        else
        {
            // Selected, the game runs at twice the normal baseTime.
            isSelected = true;
            GameManagerScript.instance.baseTime *= 2;
            GetComponent<SpriteRenderer>().color = Color.green;
        }
    }

    public void unselect()
    {
        if (!isSelected)
        {
            return;
        }

        isSelected = false;
        GameManagerScript.instance.baseTime /= 2;
        GetComponent<SpriteRenderer>().color = Color.white;
    }
}
