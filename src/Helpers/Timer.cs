/*
 * A countdown that fires when its time runs out. It repeats count times, or forever when count is
 * negative. The caller drives it by calling Tick; a negative dt means the frame's deltaTime is
 * used. Once a positive count is used up, every Tick returns true.
 */
using System;
using UnityEngine;

namespace Game.Helpers {
	public class Timer {
		private readonly int _defaultCount;
		private int _count;
		private float _maxTimeout;
		private float _timeout;

		public Timer (float timeout, int count = 1) {
			_timeout = timeout;
			_count = count;
			_maxTimeout = timeout;
			_defaultCount = count;
		}

		public float Progress () {
			return 1f - (_timeout / _maxTimeout);
		}

		public bool Tick (float dt = -1) {
			bool tick = false;
			if (dt < 0) {
				dt = Time.deltaTime;
			}
			if (_count != 0) {
				_timeout -= dt;
				if (_timeout <= 0) {
					// With max 0.2 and a timeout of -0.05, this sets 0.15, so the overshoot
					// is carried into the next period.
					_timeout = _maxTimeout + _timeout;
					if (_count > 0) {
						_count--;
					}
					tick = true;
				}
			} else {
				tick = true;
			}
			return tick;
		}

		public void Restart (float timeout) {
			_timeout = timeout;
			_maxTimeout = timeout;
			_count = _defaultCount;
		}

		public float GetRest () {
			return _timeout;
		}

		public void Append (float time) {
			_timeout -= time;
		}
	}
}
