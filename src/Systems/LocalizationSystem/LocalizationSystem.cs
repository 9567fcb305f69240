/*
 * Translates keys with the LocalizationAsset in use; a key it does not hold is returned as it is.
 */
using System;

namespace Game.Systems.LocalizationSystem
{
    public class LocalizationSystem
    {
        private readonly LocalizationAsset _asset;

        public LocalizationSystem(LocalizationAsset asset)
        {
            _asset = asset;
        }

        public string _(string key)
        {
            int index = _asset?.Keys == null ? -1 : Array.IndexOf(_asset.Keys, key);
            return index >= 0 && index < _asset.Values.Length ? _asset.Values[index] : key;
        }
    }
}
