/*
 * Empty signal telling the join-request popup to drop every queued request.
 */
namespace Game.UI.Windows.TeamWindow.Signals
{
    public class ClearJoinRequestsSignal
    {
    }
}
