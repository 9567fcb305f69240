/*
 * Cold gauge that is visible only while the signalled temperature is below zero; its fill shrinks
 * as the temperature drops. Construct subscribes to temperature signals and registers the gauge
 * with the window manager. Update eases the fill toward the target and, below -85, pulses the
 * colour between normal and warning. OnDestroy unsubscribes.
 */
using Game.UI.Windows;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using DG.Tweening;
using Zenject;
using UnityEngine.UI;

namespace Game.UI.ColdTemperature
{
	public class UIColdTemperature : MonoBehaviour, IWindow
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

			if (signal.Temperature < 0)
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
				// The fill is 1 minus a hundredth of the absolute temperature, clamped to 0.15..1.
				// For example, -40 gives 0.6, and -90 gives 0.1, which is clamped to 0.15.
				float targetFillAmount = Mathf.Clamp(1.0f - Mathf.Abs(_targetTemperature / 100), 0.15f, 1);
				if (System.Math.Abs(Fill.fillAmount - targetFillAmount) > 0.001f)
				{
					// Moves at most 0.5 fill per second, so a full sweep takes about two seconds.
					Fill.fillAmount = Mathf.MoveTowards(Fill.fillAmount, targetFillAmount, Time.deltaTime * 0.5f);
				}

				if (_targetTemperature < -85)
				{
					// The sine is mapped to 0..1, so the colour swings between NormalColor and
					// WarnColor with a period of about 3.1 seconds.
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
