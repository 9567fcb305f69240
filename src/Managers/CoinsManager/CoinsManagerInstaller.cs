/*
 * Registers the coin signals and one CoinsManager with the Zenject container, created eagerly so
 * its message listeners are attached at startup.
 */
using Zenject;
using ServerDefinitions;
using UnityEngine;

namespace Game.Managers.CoinsManager
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    [CreateAssetMenu(fileName = "CoinsManagerInstaller", menuName = "Installers/CoinsManagerInstaller")]
    public class CoinsManagerInstaller : ScriptableObjectInstaller<CoinsManagerInstaller>
    {
        public override void InstallBindings()
        {
            // Both signals are declared here because CoinsManager fires them.
            Container.DeclareSignal<CoinsUpdatedSignal>();
            Container.DeclareSignal<CoinsManagerReadySignal>();
            Container.BindInterfacesAndSelfTo<CoinsManager>().AsSingle().NonLazy();
        }
    }
}
