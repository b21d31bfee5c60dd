using UnityEngine;

public class TrashButtonScript : MonoBehaviour 
{

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	void OnMouseUp()
	{
		// Clicks with no tower selected do nothing and play no sound.
		if (GameManagerScript.instance.selectedFieldTower != null) 
		{
			GameManagerScript.instance.clickSound.Play ();
			Destroy (GameManagerScript.instance.selectedFieldTower.gameObject);
			// Clearing the reference stops later code from using the destroyed tower.
			GameManagerScript.instance.selectedFieldTower = null;

		}
	}
}
