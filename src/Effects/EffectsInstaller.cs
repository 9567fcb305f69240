/*
 * Installs the effect systems. It hands the container's default parent and the configured FX
 * prefabs to the FX player installer and runs that installer. It then binds a post-processing
 * manager that receives every active PostProcessVolume found in the loaded scenes.
 */
using Game.Effects.FXPlayer;
using Game.Managers.AsyncManager;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Zenject;

namespace Game.Effects
{
    [CreateAssetMenu(fileName = "EffectsInstaller", menuName = "Installers/EffectsInstaller")]
    public class EffectsInstaller : ScriptableObjectInstaller<EffectsInstaller>
    {
        public GameObject[] FXPlayablePrefabs;

        public override void InstallBindings()
        {
            // These instance bindings are made before Install, so the sub-installer's injection
            // can find them. Each binding is visible only to the consumer it names.
            Container.BindInstance(Container.DefaultParent).WhenInjectedInto<FXPlayerInstaller>();
            Container.BindInstance(FXPlayablePrefabs).WhenInjectedInto<FXPlayerInstaller>();
            FXPlayerInstaller.Install(Container);
            // FindObjectsOfType runs when the bindings are installed and skips inactive volumes.
            Container.BindInstance(FindObjectsOfType<PostProcessVolume>()).WhenInjectedInto<PostProcessingManager>();
            Container.BindInterfacesAndSelfTo<PostProcessingManager>().AsSingle().NonLazy();
        }
    }
}
