using UnityEngine;
using UnityEngine.UI;

public class CreditsButton : MonoBehaviour
{
    public Button button;
    public Text text;
    private bool fadeIn;

    public AudioSource clickSound;

    // Start is called before the first frame update
    void Start()
    {
        this.button.onClick.AddListener(handleClick);
        fadeIn = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Alpha moves 0.6 per second toward 1 or 0 and is clamped, so a full fade lasts about 1.7
        // seconds.
        text.color = new Color(0, 0, 0, Mathf.Min(1.0f, Mathf.Max(0.0f, text.color.a + ((fadeIn ? 0.6f : -0.6f) * Time.deltaTime))));
    }

    void handleClick()
    {
        clickSound.Play();

        // Clicks during a fade still play the sound but don't flip the direction; toggling is only
        // allowed once alpha is fully 0 or 1.
        if (text.color.a != 0 && text.color.a != 1)
            return;

        fadeIn = !fadeIn;
    }
}
