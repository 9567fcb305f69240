/*
 * One member row: it shows the member's name and, only for an admin viewing another member, a kick
 * button that sends a kick request for that member's id.
 */
using Game.Managers.TeamManager;
using Game.Managers.EntityManager;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.TeamWindow
{
  public class UIMemberListItem : MonoBehaviour
  {
    [SerializeField] private UnityEngine.UI.Button _kickButton;
    private TeamManager.Member _member;

    [SerializeField] private TextMeshProUGUI _memberName;
    private TeamManager _teamManager;

    [Inject]
    public void Construct(TeamManager.Member member, TeamManager teamManager, EntityManager entityManager)
    {
      _member = member;
      _teamManager = teamManager;
      _memberName.text = _member.MemberName;
      // Admin status and the local player's id are checked once here, so the row does not change
      // if admin status changes later.
      if (!_teamManager.IsAdmin() || _member.Id == entityManager.Id)
      {
        _kickButton.gameObject.SetActive(false);
      }
      else
      {
        _kickButton.onClick.AddListener(OnKickButton);
      }
    }

    private void OnKickButton()
    {
      _teamManager.RequestKick(_member.Id);
    }

    public class Factory : PlaceholderFactory<TeamManager.Member, UIMemberListItem>
    {
    }
  }
}
