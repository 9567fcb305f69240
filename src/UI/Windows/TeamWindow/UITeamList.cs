/*
 * Lists available teams as rows keyed by team id. Rows are created on AddTeamSignal, destroyed on
 * RemoveTeamSignal, and their join buttons are enabled or disabled per team on
 * SetJoinStatusSignal. A text field and create button send a create request with the typed name.
 */
using System.Collections.Generic;
using Game.Managers.TeamManager;
using Game.UI.Windows.TeamWindow.Signals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.TeamWindow
{
  public class UITeamList : MonoBehaviour
  {
    private readonly Dictionary<ulong, UITeamListItem> _teamItems = new Dictionary<ulong, UITeamListItem>();
    [SerializeField] private Button _createButton;

    [SerializeField] private TMP_InputField _inputField;

    private SignalBus _signalBus;

    private TeamManager _teamManager;

    private UITeamListItem.Factory _uiTeamListItemFactory;

    [Inject]
    public void Construct(UITeamListItem.Factory uiTeamListItemFactory, TeamManager teamManager, SignalBus signalBus)
    {
      _signalBus = signalBus;
      _uiTeamListItemFactory = uiTeamListItemFactory;
      _teamManager = teamManager;
      _createButton.onClick.AddListener(OnCreateButton);
      _signalBus.Subscribe<SetJoinStatusSignal>(SetJoinStatus);
      _signalBus.Subscribe<AddTeamSignal>(AddTeam);
      _signalBus.Subscribe<RemoveTeamSignal>(RemoveTeam);
    }

    private void OnDestroy()
    {
      _signalBus?.TryUnsubscribe<SetJoinStatusSignal>(SetJoinStatus);
      _signalBus?.TryUnsubscribe<AddTeamSignal>(AddTeam);
      _signalBus?.TryUnsubscribe<RemoveTeamSignal>(RemoveTeam);
    }

    private void OnCreateButton()
    {
      // Trimming is used only for the emptiness check and the untrimmed text is sent, so "  " is
      // refused while " Red " is sent as " Red ".
      if (!string.IsNullOrEmpty(_inputField.text.Trim()))
      {
        _teamManager.RequestCreateTeam(_inputField.text);
      }
    }

    public void AddTeam(AddTeamSignal signal)
    {
      UITeamListItem team = _uiTeamListItemFactory.Create(signal.Team);
      // Dictionary.Add throws on a repeated TeamId.
      _teamItems.Add(signal.Team.TeamId, team);
    }

    public void RemoveTeam(RemoveTeamSignal signal)
    {
      if (_teamItems.ContainsKey(signal.Id))
      {
        Destroy(_teamItems[signal.Id].gameObject);
        _teamItems.Remove(signal.Id);
      }
    }

    public void SetJoinStatus(SetJoinStatusSignal signal)
    {
      // A status for a team without a row is ignored.
      if (_teamItems.ContainsKey(signal.Id))
      {
        _teamItems[signal.Id].SetJoinStatus(signal.Status);
      }
    }

    /// <summary>
    /// Queried by TeamWindow.IsInputFocused while this panel is active.
    /// </summary>
    public bool IsInputFocused()
    {
      return _inputField.isFocused;
    }
  }
}
