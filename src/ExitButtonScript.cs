using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ExitButtonScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnMouseUp()
    {
        GameManagerScript.instance.clickSound.Play();
        // The manager persists across scenes through DontDestroyOnLoad, so its state has to be
        // reset before leaving for the main menu.
        GameManagerScript.instance.cleanUp();
        SceneManager.LoadScene("MainMenu");
    }
}
