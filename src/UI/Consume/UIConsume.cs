/*
 * A pooled progress icon that follows an entity on screen. The pool hands it a target on spawn and
 * clears the target on despawn. LateUpdate projects the target's health position into canvas
 * coordinates each frame. Callers drive the radial fill with SetProgress and swap the icon either
 * by sprite or by item type, which is looked up in the Inventory atlas.
 */
using Game.Managers.CameraManager;
using Game.Managers.EntityManager.Entities;
using Game.Managers.SpriteAtlasManager;
using DG.Tweening;
using Game.UI.GameCanvas;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Consume
{
	public class UIConsume : MonoBehaviour
	{
		private RectTransform _canvas;
		[SerializeField]
		private Image _fill;
		[SerializeField]
		private Image _icon;
		private MainCamera _mainCamera;
		private RectTransform _rectTransform;
		private IEntity _target;
		private SpriteLoader _spriteLoader;

		public class Pool : MonoMemoryPool<IEntity, UIConsume>
		{
			protected override void Reinitialize(IEntity p1, UIConsume item)
			{
				base.Reinitialize(p1, item);
				item.Reinitialize(p1);
			}

			protected override void OnDespawned(UIConsume item)
			{
				base.OnDespawned(item);
				item.OnDespawned();
			}
		}

		[Inject]
		public void Construct(MainCamera mainCamera, UIGameCanvas gameCanvas, SpriteLoader spriteLoader)
		{
			_spriteLoader = spriteLoader;
			_canvas = gameCanvas.GetComponent<RectTransform>();
			_mainCamera = mainCamera;
			_rectTransform = GetComponent<RectTransform>();
			// Starts with the log item's icon, so a spawned instance shows it until SetIcon is
			// called.
			_icon.sprite = spriteLoader.GetSpriteFromAtlas("Inventory", ServerDefinitions.ItemType.Log.ToString().ToLower());
		}

		private void LateUpdate()
		{
			// Without a target, as after despawn, the icon keeps its last position.
			if (_target != null)
			{
				// Uses the entity's own health position when the entity provides one, otherwise
				// half a unit below its transform.
				Vector3 healthPosition = ((_target as Health.IHealthPositionProvider)?.GetHealthPosition()) ?? _target.GetTransform().position - Vector3.up * 0.5f;
				Vector2 viewportPosition = _mainCamera.GetView().WorldToViewportPoint(healthPosition);
				Vector2 canvasPosition = new Vector2(viewportPosition.x * _canvas.sizeDelta.x - _canvas.sizeDelta.x * 0.5f, viewportPosition.y * _canvas.sizeDelta.y - _canvas.sizeDelta.y * 0.5f);
				_rectTransform.anchoredPosition = canvasPosition;
			}
		}

		public void SetProgress(float f)
		{
			_fill.fillAmount = f;
		}

		private void OnDespawned()
		{
			_target = null;
		}

		private void Reinitialize(IEntity p1)
		{
			_target = p1;
		}

		public void SetIcon(Sprite sprite)
		{
			_icon.sprite = sprite;
		}

		public void SetIcon(ServerDefinitions.ItemType itemType)
		{
			_icon.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory", itemType.ToString().ToLower());
		}
	}
}
