/*
 * Declares the analytics signal on the container and binds the analytics manager as a non-lazy
 * singleton.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.AsyncManager
{
    [CreateAssetMenu(fileName = "AnalyticsManagerInstaller", menuName = "Installers/AnalyticsManagerInstaller")]
    public class AnalyticsManagerInstaller : ScriptableObjectInstaller<AnalyticsManagerInstaller>
    {
        public override void InstallBindings()
        {
            // The signal must be declared before the manager subscribes to it or fires it.
            Container.DeclareSignal<SimpleAnalyticsSignal>();
            Container.BindInterfacesAndSelfTo<Game.Managers.AnalyticsManager.AnalyticsManager>().AsSingle().NonLazy();
        }
    }
}
