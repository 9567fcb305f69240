/*
 * Signal object carrying one boolean flag as its only payload.
 */
namespace Game.Managers.CoinsManager {
  public class CoinsManagerReadySignal {
    public bool Flag;
  }
}
