/*
 * Binds one eagerly created ChatManager so its chat listener is registered at startup and removed
 * on disposal.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.ChatManager
{
    [CreateAssetMenu(fileName = "ChatManagerInstaller", menuName = "Installers/ChatManagerInstaller")]
    public class ChatManagerInstaller : ScriptableObjectInstaller<ChatManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ChatManager>().AsSingle().NonLazy();
        }
    }
}
