/*
 * Wires up the camera objects: two wrappers, each given its own CameraView instantiated from a
 * separate prefab, plus the screen-size watcher and the night renderer.
 */
using Zenject;
using UnityEngine;

namespace Game.Managers.CameraManager
{
    [CreateAssetMenu(fileName = "CameraManagerInstaller", menuName = "Installers/CameraManagerInstaller")]
    public class CameraManagerInstaller : ScriptableObjectInstaller<CameraManagerInstaller>
    {
        public GameObject InterfaceCameraPrefab;
        public GameObject MainCameraPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<MainCamera>().AsSingle();
            Container.BindInterfacesAndSelfTo<InterfaceCamera>().AsSingle();
            // The conditional bindings give MainCamera and InterfaceCamera different CameraView
            // instances from different prefabs.
            Container.BindInterfacesAndSelfTo<CameraView>().FromComponentInNewPrefab(MainCameraPrefab).WhenInjectedInto(typeof(MainCamera));
            Container.BindInterfacesAndSelfTo<CameraView>().FromComponentInNewPrefab(InterfaceCameraPrefab).WhenInjectedInto(typeof(InterfaceCamera));
            Container.BindInterfacesAndSelfTo<CameraManager>().AsSingle().NonLazy();
            // The night renderer is added as a new component on the first child of the main camera
            // prefab, which must exist and carry a Camera.
            Container.BindInterfacesAndSelfTo<CameraNightRenderer>().FromNewComponentOn(
             x => x.Container.Resolve<MainCamera>().GetView().transform.GetChild(0).gameObject).AsSingle().NonLazy();
        }
    }
}
