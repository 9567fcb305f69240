/*
 * Row of badges that follows one entity on screen. The factory creates one container per entity
 * with that entity injected. AddBadge spawns badges from the shared pool and parents them here,
 * Clear returns them all to the pool, and SetAlpha fades them together. LateUpdate projects the
 * entity's health position into canvas coordinates each frame.
 */
using System.Collections.Generic;
using Game.Managers.CameraManager;
using Game.Managers.EntityManager.Entities;
using Game.Managers.SpriteAtlasManager;
using Game.UI.GameCanvas;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Badges
{
	public class UIBadgeContainer : MonoBehaviour
	{
		public class Factory : PlaceholderFactory<IEntity, UIBadgeContainer>
		{
			
		}
		
		/// <summary>
		/// Tracks badges spawned by AddBadge so that Clear and SetAlpha reach each of them.
		/// </summary>
		private readonly List<UIBadge> _currentBadges = new List<UIBadge>();
		
		private UIBadge.Pool _badgeMemoryPool;
		private RectTransform _canvas;
		private MainCamera _mainCamera;
		private RectTransform _rectTransform;
		private IEntity _target;

		[Inject]
		public void Construct(IEntity target, MainCamera mainCamera, UIGameCanvas gameCanvas, UIBadge.Pool badgeMemoryPool)
		{
			_badgeMemoryPool = badgeMemoryPool;
			_canvas = gameCanvas.GetComponent<RectTransform>();
			_mainCamera = mainCamera;
			_target = target;
			_rectTransform = GetComponent<RectTransform>();
		}
		
		private void LateUpdate()
		{
			if (_target != null)
			{
				Vector3 healthPosition = ((_target as Health.IHealthPositionProvider)?.GetHealthPosition()) ?? _target.GetTransform().position - Vector3.up * 0.5f;
				Vector2 viewportPosition = _mainCamera.GetView().WorldToViewportPoint(healthPosition);
				Vector2 canvasPosition = new Vector2(viewportPosition.x * _canvas.sizeDelta.x - _canvas.sizeDelta.x * 0.5f, viewportPosition.y * _canvas.sizeDelta.y - _canvas.sizeDelta.y * 0.5f);
				// Sits 40 canvas units below the projected point; for example, a projected (100,
				// 200) places the row at (100, 160).
				_rectTransform.anchoredPosition = canvasPosition + Vector2.down * 40;
			}
		}

		public void Clear()
		{
			foreach (var b in _currentBadges)
			{
				_badgeMemoryPool.Despawn(b);
			}
			_currentBadges.Clear();
		}

		public void AddBadge(ServerDefinitions.Badge t)
		{
			var badge = _badgeMemoryPool.Spawn(t);
			// Badges spawn under the shared UIBadges transform and are moved here so they follow
			// the container.
			badge.transform.SetParent(transform);
			_currentBadges.Add(badge);
		}

		public void SetAlpha(float alpha)
		{
			foreach (var b in _currentBadges)
			{
				b.SetAlpha(alpha);
			}
		}
	}
}
