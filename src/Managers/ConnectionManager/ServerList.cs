/*
 * Builds the list of reachable game servers. A coroutine downloads the announcement JSON, falling
 * back to a mirror when the request fails. The JSON is parsed into ServerInfo entries matching the
 * client version, one server per label prefix is probed over HTTP, and the measured time is copied
 * to that prefix's other servers. The result goes back through a callback. Refresh clears the
 * flags and, through OnServersFetched, keeps only servers with a measured ping. Callers poll
 * IsReady or IsError, then use GetServers or GetBestServer, which assert readiness.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Game.Helpers;
using Game.Managers.AsyncManager;
using Game.Managers.LogManager;
using Game.Managers.VersionManager;
using ModestTree;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

namespace Game.Managers.ConnectionManager {
  public class ServerList {
    private readonly AsyncManager.AsyncManager _asyncManager;
    private readonly LogManager.LogManager _logManager;
    private readonly VersionManager.VersionManager _versionManager;

    private bool _isError;
    private bool _isReady;

    private ServerInfo[] _servers;

    public ServerList(AsyncManager.AsyncManager asyncManager, VersionManager.VersionManager versionManager, LogManager.LogManager logManager) {
      _asyncManager = asyncManager;
      _versionManager = versionManager;
      _logManager = logManager;
    }


    public void Refresh() {
      _isReady = false;
      _isError = false;

      Fetch(OnServersFetched);
    }

    private void OnServersFetched(ServerInfo[] obj) {
      if (obj == null) {
        _isError = true;
        return;
      }

      // Servers whose group probe failed or timed out still hold long.MaxValue and are dropped
      // here.
      _servers = obj.Where(x => x.Ping < long.MaxValue).ToArray();
      if (_servers.Length > 0) _isReady = true;
      else {
        _logManager.Log(LogType.Warning, "There is no aviable servers...");
        _isError = true;
      }
    }

    public bool IsReady() {
      return _isReady;
    }

    public bool IsError() {
      return _isError;
    }

    public ServerInfo[] GetServers() {
      Assert.That(_isReady);

      return _servers;
    }

    public void Fetch(Action<ServerInfo[]> callback) {
      // If the async manager's object is inactive, no coroutine starts and the callback never
      // runs, so IsReady and IsError both stay false.
      if (_asyncManager.gameObject.activeSelf && _asyncManager.gameObject.activeInHierarchy) _asyncManager.StartCoroutine(_Fetch(callback));
    }

    /// <summary>
    /// Returns the argument after the given flag, or null when the flag is absent or is the last
    /// argument.
    /// </summary>
    private static string GetArg(string name) {
      string[] args = Environment.GetCommandLineArgs();
      for (var i = 0; i < args.Length; i++)
        if (args[i] == name && args.Length > i + 1)
          return args[i + 1];

      return null;
    }

    private IEnumerator _Fetch(Action<ServerInfo[]> callback) {
      string directAddress = null;

      string advert_url = "https://announcement.gameserver.example/";
      string advert_mirror_url = "http://announcement.gameserver.example/";
      // SslDetector picks the URL. The nested coroutine runs to completion before this one ends.
      using (UnityWebRequest dataRequest = UnityWebRequest.Get(SslDetector.IsSecureConnection() ? advert_url : advert_mirror_url)) {
        yield return dataRequest.SendWebRequest();

        if (!dataRequest.isHttpError && !dataRequest.isNetworkError) {
          var data = dataRequest.downloadHandler.text;
          yield return ProcessServerJSONData(callback, data, directAddress);
        }
        else {
          // The mirror's scheme follows SslDetector. If the mirror fails too, the callback gets
          // null, which OnServersFetched treats as an error.
          using (UnityWebRequest mirrorRequest =
            UnityWebRequest.Get(SslDetector.IsSecureConnection() ? "https://announcement-mirror.gameserver.example/" : "http://announcement-mirror.gameserver.example/")) {
            yield return mirrorRequest.SendWebRequest();

            if (!mirrorRequest.isHttpError && !mirrorRequest.isNetworkError) {
              var data = mirrorRequest.downloadHandler.text;
              yield return ProcessServerJSONData(callback, data, directAddress);
            }
            else callback.Invoke(null);
          }
        }
      }
    }

    public string GetServerSecureUrl(ServerInfo info) {
      return $"wss://{info.SslHost}:{info.SslPort}";
    }

    public string GetServerUrl(ServerInfo info) {
      return $"ws://{info.Ip}:{info.Port}";
    }

    /// <summary>
    /// Returns 0 for a full server. Below a quarter of the limit it rises linearly, and above that
    /// it falls with fullness. With a limit of 100, fillZone is 25: 10 clients give 0.4, 24 give
    /// 0.96, 50 give 0.5, and 100 give 0.
    /// </summary>
    private float GetServerPriority(ServerInfo info) {
      if (info.ConnectionsLimit <= info.ClientCount) return 0;

      int fillZone = (int)(info.ConnectionsLimit / 4);
      if (info.ClientCount < fillZone) return (float)info.ClientCount / fillZone;

      return 1 - info.ClientCount / (float)info.ConnectionsLimit;
    }

    public ServerInfo GetBestServer() {
      Assert.That(_isReady);

      // Servers that are not full are ordered by lowest ping, then by highest priority, with random
      // values breaking the remaining ties. When every server is full, the first server is used.
      ServerInfo result = _servers.Where(x => x.ConnectionsLimit > x.ClientCount).OrderBy(x => x.Ping).ThenBy(x => -GetServerPriority(x)).ThenBy(x => UnityEngine.Random.value)
       .FirstOrDefault() ?? _servers.FirstOrDefault();

      if (result == null) result = _servers[0];
      Assert.IsNotNull(result);

      return result;
    }

    public bool HasServer(string label) {
      return _servers.Count(x => x.Label == label) > 0;
    }

    public ServerInfo GetServerByLabel(string label) {
      // Throws when no label matches, so check HasServer first.
      return _servers.First(x => x.Label == label);
    }

    /// <summary>
    /// The filter takes the form ip:port. When it matches any server, only the matching servers are
    /// returned; otherwise the full list is.
    /// </summary>
    private IEnumerator ProcessServerJSONData(Action<ServerInfo[]> callback, string text, string filter) {
      string filterIp = null;
      string filterPort = null;

      if (!string.IsNullOrEmpty(filter)) {
        string[] parts = filter.Split(':');
        filterIp = parts[0];
        filterPort = parts[1];
      }

      JSONNode json = JSON.Parse(text);
      // When status is missing or false, the whole response counts as failed.
      if (!json["status"]) {
        callback.Invoke(null);
        yield break;
      }

      JSONArray jsonServers = json["servers"].AsArray;
      var servers = new List<ServerInfo>();
      foreach (JSONNode jsonServerNode in jsonServers) {
        // Entries that are not objects, or whose version differs from the client's, are skipped.
        if (jsonServerNode is JSONObject jsonServer && jsonServer["version"].Value == _versionManager.Version)
          servers.Add(new ServerInfo {
            SslPort = (ushort)jsonServer["ssl_port"].AsInt,
            SslPingPort = (ushort)jsonServer["ssl_ping_port"].AsInt,
            SslHost = jsonServer["ssl_host"],
            ClientCount = jsonServer["client_count"],
            ConnectionsLimit = (uint)jsonServer["connections_limit"].AsInt,
            GameMode = jsonServer["game_mode"],
            Ip = jsonServer["ip"],
            LoadAvg = jsonServer["load_avg"],
            LoadMax = jsonServer["load_max"],
            Map = jsonServer["map"],
            Port = (ushort)jsonServer["port"].AsInt,
            PingPort = (ushort)jsonServer["ping_port"].AsInt,
            TopPlayerLevel = jsonServer["top_player_level"],
            TopPlayerName = jsonServer["top_player_name"],
            TopPlayerScore = jsonServer["top_player_score"],
            Region = jsonServer["region"],
            Label = jsonServer["label"],
            Ping = long.MaxValue,
            CustomMode = jsonServer["custom_mode"].AsBool,
            Private = jsonServer["private"].AsBool
          });
      }

      // Servers are grouped by the label text before the first dash, so "eu-1" and "eu-2" share
      // "eu". The first server of each group is probed for the whole group.
      List<ServerInfo> origin_servers = servers.GroupBy(x => x.Label.Split('-')[0]).Select(group => group.First()).ToList();

      var web_requests = new List<UnityWebRequest>();
      var stopwatches = new List<Stopwatch>();
      foreach (ServerInfo server in origin_servers) {
        if (SslDetector.IsSecureConnection()) {
          var srv = new UnityWebRequest($"https://{server.SslHost}:{server.SslPingPort}");
          srv.SendWebRequest();
          web_requests.Add(srv);
        }
        else {
          var srv = new UnityWebRequest($"http://{server.Ip}:{server.PingPort}");
          srv.SendWebRequest();
          web_requests.Add(srv);
        }

        // Requests, stopwatches and origin_servers share indexes. Each stopwatch starts right
        // after its request is sent.
        stopwatches.Add(Stopwatch.StartNew());
      }

      var is_everything_done = false;
      var timed_out_requests = new List<int>();
      // Polled once per frame. A request still pending after 3000 ms is put in timed_out_requests and
      // treated as finished. On the pass that finds a request done or timed out, its stopwatch
      // stops and ping is set once; the IsRunning check prevents overwriting. Errors and timeouts
      // get long.MaxValue.
      while (!is_everything_done) {
        is_everything_done = true;
        for (var i = 0; i < origin_servers.Count; i++) {
          if (!web_requests[i].isDone && !timed_out_requests.Contains(i)) {
            if (!web_requests[i].isDone && stopwatches[i].IsRunning && stopwatches[i].ElapsedMilliseconds > 3000) timed_out_requests.Add(i);

            is_everything_done = false;
            continue;
          }

          if (stopwatches[i].IsRunning) {
            stopwatches[i].Stop();
            origin_servers[i].Ping = web_requests[i].isHttpError || web_requests[i].isNetworkError || timed_out_requests.Contains(i)
                                       ? long.MaxValue
                                       : stopwatches[i].ElapsedMilliseconds;
          }
        }

        yield return null;
      }

      // When at least one probe succeeded, groups with failed probes are left out. Their servers
      // keep long.MaxValue.
      List<ServerInfo> successfully_fetched_servers = origin_servers.Where(x => x.Ping < long.MaxValue).ToList();
      if (successfully_fetched_servers.Count > 0) origin_servers = successfully_fetched_servers;

      // Each probe's time is copied to the other servers in its label group.
      foreach (ServerInfo regionServer in origin_servers) servers.Where(info => info != regionServer && info.Label.Split('-')[0] == regionServer.Label.Split('-')[0]).ForEach(info => { info.Ping = regionServer.Ping; });

      if (!string.IsNullOrEmpty(filterIp) && !string.IsNullOrEmpty(filterPort)) {
        var filtered = servers.Where(info => info.Port.ToString() == filterPort && info.Ip == filterIp).ToList();
        if (filtered.Count > 0) servers = filtered;
      }

      // Sorted by region, then label, for display order.
      callback.Invoke(servers.OrderBy(x => x.Region).ThenBy(x => x.Label).ToArray());
    }
  }
}
