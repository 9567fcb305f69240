/*
 * Binds the follow manager with its MaxOffset value and runs its late tick at order 1000, after
 * late tickables with lower order values.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.CameraFollowManager
{
    [CreateAssetMenu(fileName = "CameraFollowManagerInstaller", menuName = "Installers/CameraFollowManagerInstaller")]
    public class CameraFollowManagerInstaller : ScriptableObjectInstaller<CameraFollowManagerInstaller>
    {
        public float MaxOffset = 3.0f;

        public override void InstallBindings()
        {
            // The float binding applies only to CameraFollowManager, so other float constructor
            // parameters don't receive it.
            Container.BindInstance(MaxOffset).WhenInjectedInto<CameraFollowManager>();
            Container.BindInterfacesAndSelfTo<CameraFollowManager>().AsSingle().NonLazy();
            Container.BindLateTickableExecutionOrder<CameraFollowManager>(1000);
        }
    }
}
