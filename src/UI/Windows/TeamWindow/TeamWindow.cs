/*
 * Shows the team window and switches between two panels: the member list when the local player is
 * in a team, and the team browser otherwise. It registers itself with the WindowManager during
 * injection and listens for TeamChangedSignal, so a team change while the window is open re-runs
 * Show and swaps the panels.
 */
using System;
using Game.Managers.TeamManager;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.TeamWindow
{
  public class TeamWindow : MonoBehaviour, IWindow
  {
    private SignalBus _signalBus;
    private TeamChangedSignal _teamChangedSignal;
    private TeamManager _teamManager;
    private UIMemberList _uiMemberList;
    private UITeamList _uiTeamList;


    public void Show(params object[] args)
    {
      gameObject.SetActive(true);
      if (_teamManager.IsInTeam())
      {
        _uiMemberList.gameObject.SetActive(true);
        _uiTeamList.gameObject.SetActive(false);
      }
      else
      {
        _uiMemberList.gameObject.SetActive(false);
        _uiTeamList.gameObject.SetActive(true);
      }
    }

    public void Hide()
    {
      gameObject.SetActive(false);
    }

    public bool IsShowing()
    {
      return gameObject.activeSelf;
    }

    [Inject]
    public void Construct(WindowManager windowManager, TeamManager teamManager, UITeamList uiTeamList,
      UIMemberList uiMemberList, SignalBus signalBus)
    {
      _signalBus = signalBus;
      _uiTeamList = uiTeamList;
      _uiMemberList = uiMemberList;
      _teamManager = teamManager;
      windowManager.RegisterWindow(this);

      _signalBus.Subscribe<TeamChangedSignal>(OnTeamChanged);
    }

    private void OnDestroy()
    {
      _signalBus?.TryUnsubscribe<TeamChangedSignal>(OnTeamChanged);
    }

    /// <summary>
    /// Re-runs Show only while visible, so a hidden window stays hidden and picks its panel on the
    /// next Show.
    /// </summary>
    private void OnTeamChanged()
    {
      if (IsShowing())
      {
        Show();
      }
    }

    /// <summary>
    /// Only the team list holds a text field, so input focus counts only while that panel is
    /// active.
    /// </summary>
    public bool IsInputFocused()
    {
      return _uiTeamList.gameObject.activeSelf && _uiTeamList.IsInputFocused();
    }
  }
}
