/*
 * Carries the id of a join request to remove from the queue.
 */
namespace Game.UI.Windows.TeamWindow.Signals
{
  public class DequeueJoinRequestSignal
  {
    public ulong Id;
  }
}
