/// <summary>
/// Sets what fires a trigger: entering it, monitor completion, or other objects.
/// </summary>
public enum TriggerType
{
  OnTriggerEnter,
  MonitorComplete,
  ExecutedByOthers,
}
