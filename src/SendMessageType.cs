/// <summary>
/// Chooses how a message is sent: normal, broadcast or sent upwards.
/// </summary>
public enum SendMessageType
{
  Normal,
  Broadcast,
  Upwards,
}
