/// <summary>
/// Marked serializable, so Unity can store this two-value choice in serialized fields.
/// </summary>
[System.Serializable]
public enum BaseEventSystemType
{
  Nothing,
  TutorialSlideshows,
}
