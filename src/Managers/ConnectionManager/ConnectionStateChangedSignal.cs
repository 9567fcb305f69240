/*
 * Payload telling listeners the connection manager's new state.
 */
namespace Game.Managers.ConnectionManager {
  public class ConnectionStateChangedSignal {
    public ConnectionManager.EState State;
  }
}
