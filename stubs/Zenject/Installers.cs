// Stand-in for Zenject (DI container): a small working replacement with only what this project uses.
// Installers and the SceneContext that runs them and drives the container's lifecycle from Unity's messages.
using System.Collections.Generic;
using UnityEngine;
using UObject = UnityEngine.Object;

namespace Zenject
{
    public abstract class InstallerBase
    {
        [Inject]
        public DiContainer Container { get; set; }

        public virtual void InstallBindings()
        {
        }
    }

    public abstract class Installer<TDerived> : InstallerBase where TDerived : Installer<TDerived>
    {
        // Creates the installer through the container (so its [Inject] members are filled) and runs it.
        public static void Install(DiContainer container)
        {
            container.Instantiate<TDerived>().InstallBindings();
        }
    }

    public class MonoInstaller : MonoBehaviour
    {
        [Inject]
        public DiContainer Container { get; set; }

        public virtual void InstallBindings()
        {
        }
    }

    public class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived>
    {
    }

    public class ScriptableObjectInstaller : ScriptableObject
    {
        [Inject]
        public DiContainer Container { get; set; }

        public virtual void InstallBindings()
        {
        }
    }

    public class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller where TDerived : ScriptableObjectInstaller<TDerived>
    {
    }

    // Add it to a GameObject (inactive, so the lists can be filled before Awake), then activate:
    // Awake runs Run(), Start initializes, Update ticks, LateUpdate late-ticks, OnDestroy disposes.
    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();
        public List<ScriptableObjectInstaller> ScriptableObjectInstallers = new List<ScriptableObjectInstaller>();
        public DiContainer Container;
        private bool _hasRun;

        // Installs the bindings, injects the scene and creates the NonLazy and lifecycle objects; runs once.
        public void Run()
        {
            if (_hasRun)
            {
                return;
            }
            _hasRun = true;
            Container = new DiContainer();
            var sceneBehaviours = UObject.FindObjectsOfType<MonoBehaviour>(true);
            foreach (var installer in ScriptableObjectInstallers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (var installer in Installers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (var behaviour in sceneBehaviours)
            {
                if (behaviour != this && !(behaviour is MonoInstaller))
                {
                    Container.Inject(behaviour);
                }
            }
            Container.ResolveRoots();
        }

        private void Awake()
        {
            Run();
        }

        private void Start()
        {
            Container.RunInitialize();
        }

        private void Update()
        {
            Container.RunTick();
        }

        private void LateUpdate()
        {
            Container.RunLateTick();
        }

        private void OnDestroy()
        {
            Container?.RunDispose();
        }
    }
}
