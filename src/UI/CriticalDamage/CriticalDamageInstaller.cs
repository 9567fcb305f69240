/*
 * Registers a pool of critical-hit labels built from the injected prefab and parented under the
 * game canvas's WorldSpace/Critical child. It also registers one eagerly created manager that
 * spawns those labels.
 */
using Zenject;
using UnityEngine;
using Game.UI.GameCanvas;

namespace Game.UI.CriticalDamage
{
	public class CriticalDamageInstaller : Installer<CriticalDamageInstaller>
	{
		[Inject]
		public GameObject UICriticalDamagePrefab;
		
		public override void InstallBindings()
		{
			Container.BindMemoryPool<UICriticalDamage, UICriticalDamage.Pool>()
					 .FromComponentInNewPrefab(UICriticalDamagePrefab)
					 .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("WorldSpace/Critical"));
			Container.BindInterfacesAndSelfTo<CriticalDamageManager>().AsSingle().NonLazy();
		}
	}
}
