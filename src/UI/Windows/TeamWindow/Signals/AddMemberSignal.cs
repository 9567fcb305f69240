/*
 * Carries a member to add as a row in the member list.
 */
using Game.Managers.TeamManager;

namespace Game.UI.Windows.TeamWindow.Signals
{
  public class AddMemberSignal
  {
    public TeamManager.Member Member;
  }
}
