/// <summary>
/// Lists the two tutorial slideshow events, show and hide, in this order.
/// </summary>
public enum TutorialSlideshowsEventList
{
  Show,
  Hide,
}
namespace NativeDialogModes
{
  public enum eModes
  {
    WEBVIEW_DIALOG_MODE,
    FAST_APP_SWITCH_SHARE_DIALOG,
  }
}
