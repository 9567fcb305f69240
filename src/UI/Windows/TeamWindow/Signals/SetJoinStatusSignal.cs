/*
 * Carries a team id and whether its join button is enabled.
 */
namespace Game.UI.Windows.TeamWindow.Signals
{
  public class SetJoinStatusSignal
  {
    public ulong Id;
    public bool Status;
  }
}
