/*
 * Binds the pool of consumption icons. Five instances are created up front from the injected
 * prefab and placed under the game canvas's WorldSpace/UIHealth child.
 */
using UnityEngine;
using Zenject;
using Game.UI.GameCanvas;
using Game.Managers.EntityManager.Entities;

namespace Game.UI.Consume
{
	public class UIConsumeInstaller : Installer<UIConsumeInstaller>
	{
		[Inject]
		public GameObject UIPrefab;

		public override void InstallBindings()
		{
			Container.BindMemoryPool<UIConsume, UIConsume.Pool>()
					 .WithInitialSize(5)
					 .FromComponentInNewPrefab(UIPrefab)
					 .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("WorldSpace/UIHealth"));
		}
	}
}
