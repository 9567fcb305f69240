/*
 * Carries a team to add as a row in the team list.
 */
using Game.Managers.TeamManager;

namespace Game.UI.Windows.TeamWindow.Signals
{
  public class AddTeamSignal
  {
    public TeamManager.Team Team;
  }
}
