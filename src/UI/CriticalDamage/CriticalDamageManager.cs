/*
 * Turns each critical-damage network message into a floating localized label. It looks up the hit
 * entity by id, spawns a pooled label at that entity's world position, tweens the label upward,
 * and returns it to the pool when the tween ends. Listening starts in Initialize and stops in
 * Dispose.
 */
using Game.Systems.LocalizationSystem;
using Game.Managers.ConnectionManager;
using Game.Managers.EntityManager;
using Zenject;
using DG.Tweening;
using UnityEngine;

namespace Game.UI.CriticalDamage
{
	public class CriticalDamageManager : IInitializable, System.IDisposable
	{
		private readonly ConnectionManager _connectionManager;
		private readonly UICriticalDamage.Pool _criticalDamagePool;
		private readonly EntityManager _entityManager;
		private readonly LocalizationSystem _localizationSystem;

		public CriticalDamageManager(UICriticalDamage.Pool criticalDamagePool, ConnectionManager connectionManager, EntityManager entityManager, LocalizationSystem localizationSystem)
		{
			_criticalDamagePool = criticalDamagePool;
			_connectionManager = connectionManager;
			_entityManager = entityManager;
			_localizationSystem = localizationSystem;
		}

		public void Dispose()
		{
			_connectionManager?.UnlistenMessage(ServerDefinitions.MessageType.RPCCriticalDamage, OnRPCCriticalDamage);
		}

		public void Initialize()
		{
			_connectionManager.ListenMessage(ServerDefinitions.MessageType.RPCCriticalDamage, OnRPCCriticalDamage);
		}

		private void OnRPCCriticalDamage(ServerDefinitions.NetworkMessage obj)
		{
			var rpc = (RPCCriticalDamage)obj.Content;
			var entity = _entityManager.GetById(rpc.To);
			// Messages for entities this client does not know are dropped without spawning a
			// label.
			if (entity != null)
			{
				var criticalDamage = _criticalDamagePool.Spawn(_localizationSystem._("damage.critical"), entity.GetTransform().position);
				// Raises the label 100 canvas units over one second, for example from y 20 to y
				// 120, then despawns it in the completion callback.
				criticalDamage.GetRectTransform().DOAnchorPosY(criticalDamage.GetRectTransform().anchoredPosition.y + 100, 1.0f).OnComplete(() =>
				{
					_criticalDamagePool.Despawn(criticalDamage);
				});
			}
		}
	}
}
