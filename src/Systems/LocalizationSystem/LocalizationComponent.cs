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
			var comptLegacy = GetComponent<Text>();
			if (comptLegacy != null)
			{
				comptLegacy.text = localizationSystem._(comptLegacy.text);
			}
			var compt = GetComponent<TextMeshProUGUI>();
			if (compt != null)
			{
				compt.text = localizationSystem._(compt.text);
			}
		}
	}
}
