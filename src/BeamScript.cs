/*
 * Keeps a beam sprite stretched between its tower and its target each frame and slows the target
 * via hitSlow. It removes itself, clears origin.beam and stops the tower sound once the target is
 * gone or more than 2 units from the tower.
 */
using UnityEngine;

public class BeamScript : MonoBehaviour
{
    public FieldTower origin; // tower that shot the beam
    public GameObject target; // who gets damaged

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if(target == null)
        {
            origin.beam = null;
            GameManagerScript.instance.towerSounds[(int)origin.towerType].Stop();
            Destroy(this.gameObject);
            return;
        }

        float distance = Vector2.Distance(target.transform.position, origin.transform.position);
        if(distance > 2.0f)
        {
            origin.beam = null;
            GameManagerScript.instance.towerSounds[(int)origin.towerType].Stop();
            Destroy(this.gameObject);
            return;
        }

        Vector2 direction = target.transform.position - transform.position;
        float angle = Vector2.Angle(Vector2.up, direction);
        // Vector2.Angle is unsigned (0 to 180), so the sign is chosen from the side the target is
        // on, turning the sprite's up axis toward it.
        transform.rotation = Quaternion.Euler(0.0f, 0.0f, target.transform.position.x < transform.position.x ? angle : -angle);

        // The beam is centred between tower and target and stretched along y by 2.25 per unit of
        // distance, e.g. 0.8 units gives 1.8.
        transform.localScale = new Vector3(1, 2.25f * distance, 0);
        transform.position = (target.transform.position + origin.transform.position) / 2;

        target.GetComponent<MinionScript>().hitSlow(origin.towerType);
    }
}
