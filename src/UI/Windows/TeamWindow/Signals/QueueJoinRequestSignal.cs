/*
 * Carries a join request to queue for approval or decline.
 */
using Game.Managers.TeamManager;

namespace Game.UI.Windows.TeamWindow.Signals
{
  public class QueueJoinRequestSignal
  {
    public TeamManager.JoinRequest JoinRequest;
  }
}
