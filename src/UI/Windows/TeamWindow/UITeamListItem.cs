/*
 * One team row showing the team name and a join button that sends a join request for that team's
 * id. SetJoinStatus enables or disables the button.
 */
using Game.Managers.TeamManager;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.TeamWindow
{
  public class UITeamListItem : MonoBehaviour
  {
    [SerializeField] private UnityEngine.UI.Button _joinButton;

    private TeamManager.Team _team;

    private TeamManager _teamManager;

    [SerializeField] private TextMeshProUGUI _teamName;

    [Inject]
    public void Construct(TeamManager.Team team, TeamManager teamManager)
    {
      _teamManager = teamManager;
      _team = team;
      _teamName.text = _team.TeamName;
      _joinButton.onClick.AddListener(OnJoinButtonClick);
    }

    private void OnJoinButtonClick()
    {
      _teamManager.RequestJoin(_team.TeamId);
    }

    public void SetJoinStatus(bool status)
    {
      // True makes the join button clickable; false blocks clicks.
      _joinButton.interactable = status;
    }

    public class Factory : PlaceholderFactory<TeamManager.Team, UITeamListItem>
    {
    }
  }
}
