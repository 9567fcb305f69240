/*
 * Wires the team UI into the Zenject container. It declares the team and join-request signals,
 * instantiates the team window prefab under the game layout, and finds the join-request manager
 * and both list panels as existing child components. Row items come from factories that spawn
 * prefabs into each list's scroll content.
 */
using Game.UI.Layouts;
using Game.UI.Windows.TeamWindow.Signals;
using Game.Managers.TeamManager;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.TeamWindow
{
  public class TeamWindowInstaller : Installer<TeamWindowInstaller>
  {
    [Inject(Id = "MemberListItemPrefab")] public GameObject MemberListItemPrefab;
    [Inject(Id = "TeamListItemPrefab")] public GameObject TeamListItemPrefab;

    [Inject(Id = "TeamWindowPrefab")] public GameObject TeamWindowPrefab;


    public override void InstallBindings()
    {
      Container.DeclareSignal<AddTeamSignal>();
      Container.DeclareSignal<RemoveTeamSignal>();
      Container.DeclareSignal<AddMemberSignal>();
      Container.DeclareSignal<RemoveMemberSignal>();
      Container.DeclareSignal<SetJoinStatusSignal>();

      Container.DeclareSignal<ClearJoinRequestsSignal>();
      Container.DeclareSignal<QueueJoinRequestSignal>();
      Container.DeclareSignal<DequeueJoinRequestSignal>();

      // Looked up among the children of UIGameLayout rather than created, so the layout must
      // already contain this component.
      Container.BindInterfacesAndSelfTo<UIJoinRequestManager>()
        .FromResolveGetter<UIGameLayout, UIJoinRequestManager>(x =>
          x.gameObject.GetComponentInChildren<UIJoinRequestManager>()).AsSingle();

      // NonLazy creates the window when the container starts, so its Construct registers it with
      // WindowManager before anything asks for it.
      Container.BindInterfacesAndSelfTo<TeamWindow>().FromComponentInNewPrefab(TeamWindowPrefab)
        .UnderTransform((x) => x.Container.Resolve<UIGameLayout>().transform).AsSingle().NonLazy();

      // Both lists resolve TeamWindow first and take the component from its children, so they must
      // live inside the window prefab.
      Container.BindInterfacesAndSelfTo<UITeamList>().FromResolveGetter<TeamWindow, UITeamList>(x =>
        x.gameObject.GetComponentInChildren<UITeamList>(true)).AsSingle();

      Container.BindInterfacesAndSelfTo<UIMemberList>().FromResolveGetter<TeamWindow, UIMemberList>(x =>
        x.gameObject.GetComponentInChildren<UIMemberList>(true)).AsSingle();

      // Each Create call spawns a row prefab and passes the Team into the row's Construct. The
      // child path must match the list prefab, since Transform.Find returns null when it is
      // absent.
      Container.BindFactory<TeamManager.Team, UITeamListItem, UITeamListItem.Factory>()
        .FromComponentInNewPrefab(TeamListItemPrefab)
        .UnderTransform((x) => x.Container.Resolve<UITeamList>().transform.Find("Scroll View/Viewport/Content"));

      Container.BindFactory<TeamManager.Member, UIMemberListItem, UIMemberListItem.Factory>()
        .FromComponentInNewPrefab(MemberListItemPrefab)
        .UnderTransform((x) => x.Container.Resolve<UIMemberList>().transform.Find("Scroll View/Viewport/Content"));
    }
  }
}
