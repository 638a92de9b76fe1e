/*
 * Moves the four main-menu buttons 45 units down their own local Y axis, and repeated calls add
 * up.
 */
using UnityEngine;

public class MainMenuGUI : MonoBehaviour
{
	[SerializeField] GameObject newGame;
	[SerializeField] GameObject continueGame;
	[SerializeField] GameObject options;
	[SerializeField] GameObject extras;
	
	public void ShiftDownMenu () {
		newGame.transform.Translate(new Vector3(0, -45, 0), Space.Self);
		continueGame.transform.Translate(new Vector3(0, -45, 0), Space.Self);
		options.transform.Translate(new Vector3(0, -45, 0), Space.Self);
		extras.transform.Translate(new Vector3(0, -45, 0), Space.Self);
	}
}
