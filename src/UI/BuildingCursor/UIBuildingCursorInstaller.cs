/*
 * Binds the cursor component that already sits under the resolved game canvas as an eager
 * singleton, exposed as itself and through its interfaces.
 */
using UnityEngine;
using Zenject;
using Game.UI.GameCanvas;

namespace Game.UI.BuildingCursor
{
	public class UIBuildingCursorInstaller : Installer<UIBuildingCursorInstaller>
	{
		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<UIBuildingCursor>().FromResolveGetter<UIGameCanvas>(x => x.GetComponentInChildren<UIBuildingCursor>()).AsSingle().NonLazy();
		}
	}
}
