using UnityEngine;
using UnityEngine.UI;

public class ExitButton : MonoBehaviour
{
    public Button button;
    public AudioSource clickSound;

    // Start is called before the first frame update
    void Start()
    {
        this.button.onClick.AddListener(handleClick);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void handleClick()
    {
        clickSound.Play();

        // Application.Quit does nothing in the editor, so this only works in a built player.
        Application.Quit();
    }
}
