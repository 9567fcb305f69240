/*
 * Binds AdManager as a non-lazy singleton, created at container start and resolvable by its own
 * type and interfaces.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.AdManager
{
    [CreateAssetMenu(fileName = "AdManagerInstaller", menuName = "Installers/AdManagerInstaller")]
    public class AdManagerInstaller : ScriptableObjectInstaller<AdManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<AdManager>().AsSingle().NonLazy();
        }
    }
}
