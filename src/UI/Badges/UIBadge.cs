/*
 * Pooled badge icon. Each spawn resets it to fully opaque and loads a sprite from the Badges atlas
 * named after the lowercased badge value. SetAlpha then fades it through a white tint.
 */
using Game.Managers.CameraManager;
using Game.Managers.EntityManager.Entities;
using Game.Managers.SpriteAtlasManager;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Badges
{
	public class UIBadge : MonoBehaviour
	{
		private float _alpha = 0;
		private Image _image;
		private SpriteLoader _spriteLoader;

		public class Pool : MonoMemoryPool<ServerDefinitions.Badge, UIBadge>
		{
			protected override void Reinitialize(ServerDefinitions.Badge p1, UIBadge item)
			{
				base.Reinitialize(p1, item);
				item.Reinitialize(p1);
			}

			protected override void OnDespawned(UIBadge item)
			{
				base.OnDespawned(item);
				item.Despawned();
			}
		}

		[Inject]
		public void Construct(SpriteLoader spriteLoader)
		{
			_spriteLoader = spriteLoader;
			_image = GetComponent<Image>();
		}

		private void Reinitialize(ServerDefinitions.Badge t)
		{
			// Alpha is reset on each spawn, so a badge that was faded before despawning comes back
			// visible.
			_alpha = 1;
			UpdateColor();
			_image.sprite = _spriteLoader.GetSpriteFromAtlas("Badges", t.ToString().ToLower());
		}

		private void Despawned()
		{
			
		}

		public void SetAlpha(float alpha)
		{
			_alpha = alpha;
			UpdateColor();
		}

		private void UpdateColor()
		{
			// A white tint keeps the sprite's own colours and changes only its opacity.
			_image.color = new Color(1, 1, 1, _alpha);
		}
	}
}
