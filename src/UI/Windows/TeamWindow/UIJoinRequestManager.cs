/*
 * Shows pending join requests one at a time in a small popup with approve and decline buttons.
 * Requests arrive and leave through signals and are kept in a dictionary keyed by id. _currentId
 * holds the request on screen, with ulong.MaxValue meaning none. Resolving or removing the shown
 * request hides the popup and then shows the first remaining key, if there is one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.TeamManager;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.TeamWindow.Signals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.TeamWindow
{
  public class UIJoinRequestManager : MonoBehaviour, IWindow
  {
    private readonly OrderedDictionary<ulong, TeamManager.JoinRequest> _joinQueue =
      new OrderedDictionary<ulong, TeamManager.JoinRequest>();

    [SerializeField] private Button _approveButton;

    /// <summary>
    /// ulong.MaxValue marks that no request is on screen; Hide resets it to this value.
    /// </summary>
    private ulong _currentId = ulong.MaxValue;

    [SerializeField] private Button _declineButton;

    [SerializeField] private TextMeshProUGUI _nameText;

    private SignalBus _signalBus;

    private TeamManager _teamManager;

    public void Show(params object[] args)
    {
      gameObject.SetActive(true);
    }

    public void Hide()
    {
      _currentId = ulong.MaxValue;
      gameObject.SetActive(false);
    }

    public bool IsShowing()
    {
      return gameObject.activeSelf;
    }

    [Inject]
    public void Construct(SignalBus signalBus, TeamManager teamManager)
    {
      _signalBus = signalBus;
      _teamManager = teamManager;
      _approveButton.onClick.AddListener(OnApprove);
      _declineButton.onClick.AddListener(OnDecline);
      _signalBus.Subscribe<QueueJoinRequestSignal>(AddJoinRequest);
      _signalBus.Subscribe<DequeueJoinRequestSignal>(RemoveJoinRequest);
      _signalBus.Subscribe<ClearJoinRequestsSignal>(Clear);

      // Starts hidden with no current request, so the first queued request is displayed at once.
      Hide();
    }

    private void OnDestroy()
    {
      _signalBus?.TryUnsubscribe<QueueJoinRequestSignal>(AddJoinRequest);
      _signalBus?.TryUnsubscribe<DequeueJoinRequestSignal>(RemoveJoinRequest);
      _signalBus?.TryUnsubscribe<ClearJoinRequestsSignal>(Clear);
    }

    private void OnApprove()
    {
      _teamManager.RequestApprove(_currentId);
      RemoveJoinRequestById(_currentId);
    }

    private void OnDecline()
    {
      _teamManager.RequestDecline(_currentId);
      RemoveJoinRequestById(_currentId);
    }

    private void Clear()
    {
      // Keys are copied first because removing from the dictionary while enumerating it would
      // throw. For keys {5, 7} with 5 shown, removing 5 shows 7, and removing 7 leaves the popup
      // hidden.
      foreach (var key in _joinQueue.Keys.ToArray())
      {
        RemoveJoinRequestById(key);
      }
    }

    private void AddJoinRequest(QueueJoinRequestSignal signal)
    {
      // Indexer assignment replaces an existing entry with the same id instead of throwing. A new
      // request only appears immediately when nothing else is shown.
      _joinQueue[signal.JoinRequest.Id] = signal.JoinRequest;
      if (_currentId == ulong.MaxValue)
      {
        ShowRequest(signal.JoinRequest.Id);
      }
    }

    private void RemoveJoinRequestById(ulong id)
    {
      _joinQueue.Remove(id);
      if (_currentId == id)
      {
        Hide();
        if (_joinQueue.Count > 0)
        {
          // Keys keep their arrival order, so the oldest waiting request is shown next.
          ShowRequest(_joinQueue.Keys.First());
        }
      }
    }

    private void RemoveJoinRequest(DequeueJoinRequestSignal signal)
    {
      _joinQueue.Remove(signal.Id);
      if (_currentId == signal.Id)
      {
        Hide();
        if (_joinQueue.Count > 0)
        {
          ShowRequest(_joinQueue.Keys.First());
        }
      }
    }

    private void ShowRequest(ulong id)
    {
      if (_joinQueue.ContainsKey(id))
      {
        _currentId = id;
        _nameText.text = _joinQueue[id].MemberName;
        Show();
      }
    }
  }
}
