/*
 * Declares the two child-count signals that ChildManager fires and binds one eagerly created
 * ChildManager so its message listeners are registered at startup.
 */
using Zenject;
using UnityEngine;

namespace Game.Managers.ChildManager
{
    [CreateAssetMenu(fileName = "ChildManagerInstaller", menuName = "Installers/ChildManagerInstaller")]
    public class ChildManagerInstaller : ScriptableObjectInstaller<ChildManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<ChildCountUpdatedSignal>();
            Container.DeclareSignal<ChildCountResetSignal>();
            Container.BindInterfacesAndSelfTo<ChildManager>().AsSingle().NonLazy();
        }
    }
}
