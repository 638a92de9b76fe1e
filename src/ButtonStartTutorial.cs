/*
 * Starts the assigned AnimatedTexture tutorial after the shared release handling.
 */
using UnityEngine;

public class ButtonStartTutorial : GeneralButton
{
	[SerializeField]
	private AnimatedTexture tutorialToShow;
	
	protected override void OnButtonInitialize()
	{
		base.OnButtonInitialize();
	}
	
	protected override void OnExecuteMouseButtonUp()
	{
		base.OnExecuteMouseButtonUp();

		tutorialToShow.StartAnimatedTexture();
	}
}
