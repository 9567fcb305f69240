/*
 * Instantiates the warning prefab under the game canvas's BorderWarning child as an eager
 * singleton bound with its interfaces, so its Initialize runs. It also binds the replication
 * handler that toggles the warning.
 */
using UnityEngine;
using Zenject;
using Game.UI.Health;
using Game.UI.GameCanvas;

namespace Game.UI.BorderWarning
{
	public class BorderWarningInstaller : Installer<BorderWarningInstaller>
	{
		[Inject]
		public GameObject BorderWarningPrefab;

		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<BorderWarning>()
					 .FromComponentInNewPrefab(BorderWarningPrefab)
					 .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("BorderWarning"))
					 .AsSingle()
					 .NonLazy();
			Container.BindInterfacesAndSelfTo<BorderControllerReplicationHandler>().AsSingle().NonLazy();
		}
	}
}
