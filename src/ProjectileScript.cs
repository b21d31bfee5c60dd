using UnityEngine;
using UnityEngine.UI;

public class ProjectileScript : MonoBehaviour {

	public FieldTower origin;
	public GameObject target;
	public float speed = 10f;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		// A target destroyed before the projectile arrived leaves nothing to hit.
		if (target == null) {
			Destroy (gameObject);
			return;
		}

		float singleStep = speed * Time.deltaTime * GameManagerScript.instance.baseTime;
		transform.position = Vector3.MoveTowards (transform.position, target.transform.position, singleStep);

		Vector2 dir = target.transform.position - transform.position;
		float angle = Vector2.Angle (Vector2.up, dir);
		// Vector2.Angle is unsigned, so the target's side picks the sign.
		transform.rotation = Quaternion.Euler (0,0,target.transform.position.x < transform.position.x ? angle : -angle);

		// MoveTowards lands exactly on the target within one step, so exact equality detects
		// arrival.
		if (transform.position.Equals (target.transform.position)) {
			// Types 1 or 3 modulo 4 deal no hit.
			if ((int)origin.towerType % 4 == 0)
				target.GetComponent<MinionScript> ().hitNormal (origin.towerType);
			else if ((int)origin.towerType % 4 == 2)
				target.GetComponent<MinionScript> ().hitPoison (origin.towerType);
			Destroy (gameObject);
		}
	}
}
