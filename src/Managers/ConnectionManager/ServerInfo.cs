/*
 * One game server parsed from the announcement list. Ping starts at long.MaxValue until a probe of
 * its label group returns.
 */
namespace Game.Managers.ConnectionManager {
  public class ServerInfo {
    public int ClientCount;
    public uint ConnectionsLimit;
    public bool CustomMode;
    public string GameMode;
    public string Ip;
    public string Label;
    public int LoadAvg;
    public int LoadMax;
    public string Map;
    public long Ping;
    public long PingPort;
    public ushort Port;

    public bool Private;
    public string Region;
    public string SslHost;
    public ushort SslPingPort;
    public ushort SslPort;
    public int TopPlayerLevel;
    public string TopPlayerName;
    public int TopPlayerScore;
  }
}
