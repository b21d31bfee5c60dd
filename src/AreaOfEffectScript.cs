using UnityEngine;

public class AreaOfEffectScript : MonoBehaviour
{
    
    private float animationSpeed = 3.0f;
    private Vector3 target = new Vector3(1.0f, 1.0f, 0.0f);

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Scaled by baseTime so the blast grows faster when the game is sped up; it shrinks or
        // grows toward (1,1,0) and is removed once it gets there.
        float step = animationSpeed * Time.deltaTime * GameManagerScript.instance.baseTime; // calculate distance to move
        transform.localScale = Vector3.MoveTowards(transform.localScale, target, step);

        if(transform.localScale.Equals(target))
        {
            Destroy(this.gameObject, 0.1f);
        }
    }
}
