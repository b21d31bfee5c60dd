/*
 * Builds tutorial pop-up pages, one list per wave index, and steps through them each time the
 * button is pressed. fillLists must run before the first click, because it creates the static
 * popUps list and reads sprites from GameManagerScript.instance. Each click shows the first
 * remaining page of the list chosen by the manager's wave, then removes that page. Once the list
 * is empty, the next click hides the pop-up and puts the manager into build mode. Because popUps
 * is static and pages are removed as they are shown, each page appears only once until fillLists
 * rebuilds the lists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StoryScript : MonoBehaviour 
{
	public Button button;

	/// <summary>
	/// Shared by every StoryScript instance and null until fillLists runs; the outer index is
	/// compared against GameManagerScript.instance.wave.
	/// </summary>
	public static List<List<PopUpElement>> popUps = null;

	public class PopUpElement
	{
		public string text;
		/// <summary>
		/// Left null on text-only pages, which handleClick then shows with a fully transparent
		/// image.
		/// </summary>
		public Sprite image;
	}

	// Use this for initialization
	void Start () 
	{

		button.onClick.AddListener (handleClick);

	}

	/// <summary>
	/// Replaces any earlier lists entirely, so calling it again restores pages already consumed by
	/// clicks; it builds exactly two page lists, at index 0 and index 1.
	/// </summary>
	public static void fillLists()
	{
		popUps = new List<List<PopUpElement>> ();

		//first screen with information about towers and enemies
		List<PopUpElement> pop0 = new List<PopUpElement> ();
		PopUpElement e0 = new PopUpElement();
		e0.text = "You must prevent Chtulhus creatures from reaching our sandcastle. If they do, they will launch themselves at it, damaging it in the process. If the castle is destroyed, the Tiki Mask is lost.";
		pop0.Add (e0);

		PopUpElement e1 = new PopUpElement();
		e1.text = "The Tiki Mask has imbued you with the power to build Tiki Totems. These will act as defences against the Cthulhean hordes.";
		pop0.Add (e1);

		PopUpElement e2 = new PopUpElement();
		e2.text = "Standard Tiki Totem. Does normal damage against one enemy. Fast reload time, range of 3.";
		// topSprites entries 0 to 3 follow the same order as the four totem pages: standard, fire,
		// poison and ice.
		e2.image = GameManagerScript.instance.topSprites[0];
		pop0.Add (e2);

		PopUpElement e3 = new PopUpElement();
		e3.text = "Fire Tiki Totem. Does heavy damage in an area around it. Long reload time, range of 1.";
		e3.image = GameManagerScript.instance.topSprites[1];
		pop0.Add (e3);

		PopUpElement e4 = new PopUpElement();
		e4.text = "Poison Tiki Totem. Does minor damage and damage over time. Medium reload time, range of 3.";
		e4.image = GameManagerScript.instance.topSprites[2];
		pop0.Add (e4);

		PopUpElement e5 = new PopUpElement();
		e5.text = "Ice Tiki Totem. Does no damage, but slows every enemy caught in its beam significantly. No reload time, range of 2.";
		e5.image = GameManagerScript.instance.topSprites[3];
		pop0.Add (e5);

		PopUpElement e6 = new PopUpElement();
		e6.text = "Cthulhus hordes are made up of many different creatures. Know your enemies:";
		pop0.Add (e6);

		PopUpElement e7 = new PopUpElement();
		e7.text = "Vile Colothurian: This many-eyed mutation comes in pairs and is very tough, but slow.";
		// minionSprites is two-dimensional; the first index picks the creature and the second is
		// always 0 here, so each page uses that creature's first sprite.
		e7.image = GameManagerScript.instance.minionSprites[0, 0];
		pop0.Add (e7);

		PopUpElement e8 = new PopUpElement();
		e8.text = "Corrupted Arachnofish: This abomination is the weakest of Cthulhus minions, but spawns in packs of 5 and is quite fast.";
		e8.image = GameManagerScript.instance.minionSprites[1, 0];
		pop0.Add (e8);

		PopUpElement e9 = new PopUpElement();
		e9.text = "Winged Squid: This sickening creature is never alone and comes in threes.Slightly stronger and slower than the Corrupted Fish.";
		e9.image = GameManagerScript.instance.minionSprites[2, 0];
		pop0.Add (e9);

		PopUpElement e10 = new PopUpElement();
		e10.text = "Execrative Slime: Has a fair amount of health, is fairly slow and immune to poison due to its own poisonous character.";
		e10.image = GameManagerScript.instance.minionSprites[3, 0];
		pop0.Add (e10);

		PopUpElement e11 = new PopUpElement();
		e11.text = "Lurid Irukandji: This abominable fiend repels normal shots with its gelatinous hide. Medium speed, low health.";
		e11.image = GameManagerScript.instance.minionSprites[4, 0];
		pop0.Add (e11);

		PopUpElement e12 = new PopUpElement();
		e12.text = "Slater Shark: A chitinous chimera that is immune to fire. Has a fair amount of health, but is very slow.";
		e12.image = GameManagerScript.instance.minionSprites[5, 0];
		pop0.Add (e12);

		PopUpElement e13 = new PopUpElement();
		e13.text = "Cthulhu: The great old one himself isn’t stopped by towers and has a lot of health.";
		e13.image = GameManagerScript.instance.minionSprites[6, 0];
		pop0.Add (e13);

		popUps.Add (pop0);

		//bonus info popups
		List<PopUpElement> pop1 = new List<PopUpElement> ();
		PopUpElement e1_0 = new PopUpElement();
		e1_0.text = "The sea creatures have come to your aid. Each one can replace a Tiki Totem.";
		pop1.Add (e1_0);

		PopUpElement e1_1 = new PopUpElement();
		e1_1.text = "The Oyster. This is equivalent to the normal Tiki Totem.";
		// topSprites entries 4 to 7 are the sea-creature pictures, paired in the same order as
		// totem entries 0 to 3.
		e1_1.image = GameManagerScript.instance.topSprites[4];
		pop1.Add (e1_1);

		PopUpElement e1_2 = new PopUpElement();
		e1_2.text = "The Pufferfish matches the Fire Tiki Totem.";
		e1_2.image = GameManagerScript.instance.topSprites[5];
		pop1.Add (e1_2);

		PopUpElement e1_3 = new PopUpElement();
		e1_3.text = "The Stingray. He replaces the Poison Tiki Totem.";
		e1_3.image = GameManagerScript.instance.topSprites[6];
		pop1.Add (e1_3);

		PopUpElement e1_4 = new PopUpElement();
		e1_4.text = "The Electric Eel. This acts in place of your Ice Tiki Totem.";
		e1_4.image = GameManagerScript.instance.topSprites[7];
		pop1.Add (e1_4);
		popUps.Add (pop1);
	}

	private void handleClick()
	{
		// The current wave selects which page list is stepped through.
		if (popUps [GameManagerScript.instance.wave].Count > 0) 
		{
			// The pop-up object must keep its Text as child 0 and its Image as child 1 for these
			// lookups to find them.
			GameManagerScript.instance.popUp.transform.GetChild (0).GetComponent<Text> ().text = popUps [GameManagerScript.instance.wave] [0].text;
			GameManagerScript.instance.popUp.transform.GetChild (1).GetComponent<Image> ().sprite = popUps [GameManagerScript.instance.wave] [0].image;
			// A page with no image sets alpha 0, which hides the Image component; otherwise the
			// Image would show as a blank white box.
			if (GameManagerScript.instance.popUp.transform.GetChild (1).GetComponent<Image> ().sprite == null) 
			{
				GameManagerScript.instance.popUp.transform.GetChild (1).GetComponent<Image> ().color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
			}
			else 
			{
				GameManagerScript.instance.popUp.transform.GetChild (1).GetComponent<Image> ().color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
			}
			// Removing the page just shown makes the next click show the following one; for
			// example, the five pages at index 1 take five clicks, and the sixth click closes the
			// pop-up.
			popUps [GameManagerScript.instance.wave].RemoveAt (0);
		}
		else 
		{
			GameManagerScript.instance.popUp.SetActive (false);
			// Closing the pop-up hands control back to the manager in build mode.
			GameManagerScript.instance.mode = GameManagerScript.GameMode.BUILD_MODE;
		} 
	}
}
