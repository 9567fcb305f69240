/*
 * Binds AsyncManager as one component created on a new GameObject named AsyncManager. It can be
 * resolved by its own type or by its interfaces.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.AsyncManager
{
    [CreateAssetMenu(fileName = "AsyncProcessorInstaller", menuName = "Installers/AsyncProcessorInstaller")]
    public class AsyncProcessorInstaller : ScriptableObjectInstaller<AsyncProcessorInstaller>
    {
        public override void InstallBindings()
        {
            // There is no NonLazy here, so the GameObject appears only when something first
            // resolves the manager.
            Container
                .BindInterfacesAndSelfTo<AsyncManager>()
                .FromNewComponentOnNewGameObject()
                .WithGameObjectName("AsyncManager")
                .AsSingle();
        }
    }
}
