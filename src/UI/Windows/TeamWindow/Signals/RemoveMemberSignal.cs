/*
 * Carries the id of a member whose row should be removed.
 */
namespace Game.UI.Windows.TeamWindow.Signals
{
  public class RemoveMemberSignal
  {
    public ulong Id;
  }
}
