/*
 * On injection, translates the text already set on a legacy Text or TextMeshPro component on the
 * same object, using that text as the lookup key.
 */
using Zenject;
using TMPro;
using UnityEngine.UI;

namespace Game.Systems.LocalizationSystem
{
	public class LocalizationComponent : UnityEngine.MonoBehaviour
	{
		[Inject]
		public void Construct(LocalizationSystem localizationSystem)
		{
			var legacyText = GetComponent<Text>();
			if (legacyText != null)
			{
				legacyText.text = localizationSystem._(legacyText.text);
			}
			var textMeshPro = GetComponent<TextMeshProUGUI>();
			if (textMeshPro != null)
			{
				textMeshPro.text = localizationSystem._(textMeshPro.text);
			}
		}
	}
}
