using UnityEngine;

public class PauseGUI : MonoBehaviour 
{
	//the button to continue the game
	[SerializeField]
	private ButtonGotoMenuSection continueButton;

	//the button to go to the options menu
	[SerializeField]
	private ButtonGotoMenuSection optionsButton;

	[SerializeField]
	private TextMesh levelText;

	public ButtonGotoMenuSection ContinueButton
	{
		get {return continueButton;}
		set {continueButton = value;}
	}

	public ButtonGotoMenuSection OptionsButton
	{
		get {return optionsButton;}
		set {optionsButton = value;}
	}
	
	public void SetLevel(int level)
	{
		// D2 pads to at least two digits, so level 7 shows as "07" and 123 stays "123".
		levelText.text = level.ToString("D2");
		return;
	}
}
