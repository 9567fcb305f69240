/*
 * Hot gauge that mirrors the cold one: it is visible only while the signalled temperature is above
 * zero, and its fill grows with heat. On injection it subscribes to temperature signals and
 * registers with the window manager. Update eases the fill and, above 85, pulses the colour.
 * OnDestroy unsubscribes.
 */
using Game.UI.Windows;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using DG.Tweening;
using Zenject;
using UnityEngine.UI;

namespace Game.UI.ColdTemperature
{
	public class UIHotTemperature : MonoBehaviour, IWindow
	{
		private CanvasGroup _canvasGroup;
		private SignalBus _signalBus;
		private float _targetTemperature;

		public Image Fill;
		
		public Color NormalColor;
		public Color WarnColor;

		public void Show(params object[] args)
		{
			gameObject.SetActive(true);
			_canvasGroup.alpha = 0;
		}

		public void Hide()
		{
			gameObject.SetActive(true);
		}

		public bool IsShowing()
		{
			return gameObject.activeSelf;
		}

		[Inject]
		public void Construct(SignalBus signalBus, WindowManager windowManager)
		{
			_signalBus = signalBus;
			_signalBus.Subscribe<TemperatureChangedSignal>(OnTemperatureChanged);
			_canvasGroup = GetComponent<CanvasGroup>();
			windowManager.RegisterWindow(this);
		}

		private void OnTemperatureChanged(TemperatureChangedSignal signal)
		{
			_targetTemperature = signal.Temperature;

			if (signal.Temperature > 0)
			{
				_canvasGroup.alpha = 1;
			}
			else
			{
				_canvasGroup.alpha = 0;
			}
		}
		private void Update()
		{
			if (_canvasGroup != null && _canvasGroup.alpha > 0)
			{
				// The fill is a hundredth of the absolute temperature, clamped to 0.1..1. For
				// example, 40 gives 0.4, 5 gives 0.1 and 150 gives 1.
				float targetFillAmount = Mathf.Clamp(Mathf.Abs(_targetTemperature / 100), 0.1f, 1);
				// The 0.001 tolerance stops rewriting the fill once it has settled.
				if (System.Math.Abs(Fill.fillAmount - targetFillAmount) > 0.001f)
				{
					Fill.fillAmount = Mathf.MoveTowards(Fill.fillAmount, targetFillAmount, Time.deltaTime * 0.5f);
				}

				if (_targetTemperature > 85)
				{
					// Pulses with a period of about 3.1 seconds.
					Fill.color = Color.Lerp(NormalColor, WarnColor, Mathf.Sin(Time.realtimeSinceStartup * 2) * 0.5f + 0.5f);
				}
				else
				{
					Fill.color = NormalColor;
				}
			}
		}

		private void OnDestroy()
		{
			_signalBus?.TryUnsubscribe<TemperatureChangedSignal>(OnTemperatureChanged);
		}
	}
}
