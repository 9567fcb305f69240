/*
 * Carries the id of a team whose row should be removed.
 */
namespace Game.UI.Windows.TeamWindow.Signals
{
  public class RemoveTeamSignal
  {
    public ulong Id;
  }
}
