/*
 * Holds the connection status text field, which the connection canvas installer injects, and lets
 * callers replace its contents through SetText.
 */
using Game.Managers.ConnectionManager;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.ConnectionCanvas
{
	public class UIConnectionStatusText : MonoBehaviour
	{
		private ConnectionStateChangedSignal _connectionStateChangedSignal;
		private TextMeshProUGUI _textField;

		[Inject]
		public void Construct(TextMeshProUGUI textField)
		{
			_textField = textField;
		}

		public void SetText(string text)
		{
			_textField.text = text;
		}
	}
}
