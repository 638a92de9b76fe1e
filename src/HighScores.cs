using UnityEngine;

/// <summary>
/// Per-level scores set in the scene: the best time in seconds and the big coin's bonus.
/// </summary>
public class HighScores : MonoBehaviour
{
	public int BestTime;
	public int BigCoinBonus;
}
