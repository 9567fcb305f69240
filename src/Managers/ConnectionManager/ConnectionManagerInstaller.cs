/*
 * Registers connection state signals, the message codec and the websocket connection under its
 * interfaces, and the connection manager, as single instances. ServerList is created eagerly at
 * startup.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.ConnectionManager {
  [CreateAssetMenu(fileName = "ConnectionManagerInstaller", menuName = "Installers/ConnectionManagerInstaller")]
  public class ConnectionManagerInstaller : ScriptableObjectInstaller<ConnectionManagerInstaller> {
    public override void InstallBindings() {
      Container.DeclareSignal<ConnectionStateChangedSignal>();
      Container.Bind<ServerDefinitions.MessageCodec>()
               .AsCached();
      Container.BindInterfacesAndSelfTo<WebSocketConnection>()
               .AsCached();
      Container.BindInterfacesAndSelfTo<ConnectionManager>()
               .AsSingle();
      Container.BindInterfacesAndSelfTo<ServerList>()
               .AsSingle()
               .NonLazy();
    }
  }
}
