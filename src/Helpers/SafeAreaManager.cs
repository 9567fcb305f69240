/*
 * Keeps safe-area helpers fitted. The helpers found under the game canvas are injected into this
 * manager, which applies the safe area once in its constructor and again from Tick whenever the
 * screen orientation differs from the last orientation seen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game.UI.GameCanvas;
using Zenject;

namespace Game.Helpers {
	public class SafeAreaManager : IDisposable, ITickable {
		private readonly List<SafeAreaHelper> _areaHelpers = new List<SafeAreaHelper> ();
		private ScreenOrientation _lastOrientation;

		public SafeAreaManager (SafeAreaHelper[] helpers) {
			_lastOrientation = Screen.orientation;
			_areaHelpers.AddRange (helpers);
			_areaHelpers.ForEach (x => x.ApplySafeArea ());
		}

		public void Tick () {
			// Only a change in orientation triggers a reapply; the safe area itself is not
			// compared.
			if (Screen.orientation != _lastOrientation) {
				OrientationChanged ();
			}
		}

		public void Dispose () {
			_areaHelpers.Clear ();
		}

		private void OrientationChanged () {
			_lastOrientation = Screen.orientation;
			_areaHelpers.ForEach (x => x.ApplySafeArea ());
		}
	}

	public class SafeAreaManagerInstaller : Installer<SafeAreaManagerInstaller> {
		public override void InstallBindings () {
			// The helpers are collected once, from the canvas children, when the manager is
			// resolved. Helpers added later are not included.
			Container.Bind <SafeAreaHelper[]>()
				.FromResolveGetter<UIGameCanvas>(x => x.GetComponentsInChildren<SafeAreaHelper> ())
				.WhenInjectedInto<SafeAreaManager> ();
			// NonLazy makes the constructor, and with it the first application, run at container
			// start.
			Container.BindInterfacesAndSelfTo<SafeAreaManager> ().AsSingle ().NonLazy ();
		}
	}
}
