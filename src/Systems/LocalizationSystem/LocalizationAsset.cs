/*
 * Translation asset holding an id and separate key and value string arrays, creatable from the
 * assets menu.
 */
using UnityEngine;

namespace Game.Systems.LocalizationSystem
{
	[CreateAssetMenu(fileName = "LocalizationAsset", menuName = "Assets/LocalizationAsset")]
	public class LocalizationAsset : ScriptableObject
	{
		public string Id;
		public string[] Keys;
		public string[] Values;
	}
}
