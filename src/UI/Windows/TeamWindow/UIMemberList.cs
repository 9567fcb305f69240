/*
 * Keeps one spawned row per team member, keyed by member id. Rows are added on AddMemberSignal and
 * destroyed on RemoveMemberSignal, and the leave button asks TeamManager to leave the team.
 */
using System.Collections.Generic;
using Game.Managers.TeamManager;
using Game.UI.Windows.TeamWindow.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.TeamWindow
{
  public class UIMemberList : MonoBehaviour
  {
    private readonly Dictionary<ulong, UIMemberListItem> _memberItems = new Dictionary<ulong, UIMemberListItem>();
    [SerializeField] private Button _leaveButton;

    private SignalBus _signalBus;

    private TeamManager _teamManager;

    private UIMemberListItem.Factory _uiMemberListItemFactory;

    [Inject]
    public void Construct(UIMemberListItem.Factory uiMemberListItemFactory, TeamManager teamManager,
      SignalBus signalBus)
    {
      _signalBus = signalBus;
      _teamManager = teamManager;
      _uiMemberListItemFactory = uiMemberListItemFactory;
      _leaveButton.onClick.AddListener(OnLeave);
      _signalBus.Subscribe<AddMemberSignal>(AddMember);
      _signalBus.Subscribe<RemoveMemberSignal>(RemoveMember);
    }

    private void OnDestroy()
    {
      _signalBus?.TryUnsubscribe<AddMemberSignal>(AddMember);
      _signalBus?.TryUnsubscribe<RemoveMemberSignal>(RemoveMember);
    }

    private void OnLeave()
    {
      _teamManager.RequestLeave();
    }

    public void AddMember(AddMemberSignal signal)
    {
      // Dictionary.Add throws if a row for this id already exists, so each member must be added
      // only once until it is removed.
      _memberItems.Add(signal.Member.Id, _uiMemberListItemFactory.Create(signal.Member));
    }

    public void RemoveMember(RemoveMemberSignal signal)
    {
      // Ids without a row are ignored. The GameObject is destroyed before the entry is dropped so
      // that no row is left on screen untracked.
      if (_memberItems.ContainsKey(signal.Id))
      {
        Destroy(_memberItems[signal.Id].gameObject);
        _memberItems.Remove(signal.Id);
      }
    }
  }
}
