/*
 * Loads sprite atlases from Resources once each and returns their sprites by name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

namespace Game.Managers.SpriteAtlasManager
{
    public class SpriteLoader
    {
        private readonly Dictionary<string, SpriteAtlas> _atlases = new Dictionary<string, SpriteAtlas>();

        public Sprite GetSpriteFromAtlas(string atlas, string name)
        {
            if (!_atlases.TryGetValue(atlas, out var spriteAtlas))
            {
                spriteAtlas = Resources.Load<SpriteAtlas>(atlas);
                _atlases.Add(atlas, spriteAtlas);
            }

            return spriteAtlas?.GetSprite(name);
        }
    }
}
