/*
 * Binds a factory that creates one badge container per entity and a pool of badge icons. Both are
 * built from prefabs injected by id and placed under the game canvas's WorldSpace/UIBadges child.
 * Containers take badges from the pool and reparent them.
 */
using UnityEngine;
using Zenject;
using Game.UI.Health;
using Game.UI.GameCanvas;
using Game.Managers.EntityManager.Entities;

namespace Game.UI.Badges
{
	public class UIBadgeInstaller : Installer<UIBadgeInstaller>
	{
		[Inject(Id = "BadgeContainerPrefab")]
		public GameObject UIBadgeContainerPrefab;
		
		[Inject(Id = "BadgePrefab")]
		public GameObject UIBadgePrefab;
		
		public override void InstallBindings()
		{
			Container.BindFactory<IEntity, UIBadgeContainer, UIBadgeContainer.Factory>()
					 .FromComponentInNewPrefab(UIBadgeContainerPrefab)
					 .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("WorldSpace/UIBadges"));
			Container.BindMemoryPool<UIBadge, UIBadge.Pool>()
					 .FromComponentInNewPrefab(UIBadgePrefab)
					 .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("WorldSpace/UIBadges"));
		}
	}
}
