/*
 * Binds components found under this installer's GameObject. The child Canvas and TextMeshPro text
 * are each bound only for injection into the canvas and status-text components. Those two
 * components are bound as singletons, along with a connection state implementation. Every binding
 * is non-lazy.
 */
using Zenject;
using Game.UI.ConnectionCanvas;
using TMPro;
using UnityEngine;

namespace Game.UI.ConnectionCanvas
{
	public class UIConnectionCanvasInstaller : MonoInstaller<UIConnectionCanvasInstaller>
	{
		public override void InstallBindings()
		{
			Container.Bind<Canvas>().FromMethod(x => GetComponentInChildren<Canvas>()).AsSingle().WhenInjectedInto<UIConnectionCanvas>().NonLazy();
			Container.Bind<UIConnectionCanvas>().FromMethod(x => GetComponentInChildren<UIConnectionCanvas>()).AsSingle().NonLazy();
			Container.Bind<TextMeshProUGUI>().FromMethod(x => GetComponentInChildren<TextMeshProUGUI>()).AsSingle().WhenInjectedInto<UIConnectionStatusText>().NonLazy();
			Container.Bind<UIConnectionStatusText>().FromMethod(x => GetComponentInChildren<UIConnectionStatusText>()).AsSingle().NonLazy();
			Container.BindInterfacesAndSelfTo<Classes.ConnectionStateImplementation>().AsSingle().NonLazy();
		}
	}
}
