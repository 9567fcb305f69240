/*
 * Binds one eagerly created CloseWarningManager and exposes its IInitializable and IDisposable
 * interfaces, so the container calls its subscribe and unsubscribe methods.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.CloseWarningManager
{
    [CreateAssetMenu(fileName = "CloseWarningManagerInstaller", menuName = "Installers/CloseWarningManagerInstaller")]
    public class CloseWarningManagerInstaller : ScriptableObjectInstaller<CloseWarningManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<CloseWarningManager>().AsSingle().NonLazy();
        }
    }
}
