/*
 * Knows every window by its type. Windows register themselves when injected; showing or hiding a
 * window that never registered does nothing.
 */
using System;
using System.Collections.Generic;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.Interfaces
{
    public interface IWindow
    {
        /// <summary>
        /// UIWindow ignores args, so the arguments only matter to an IWindow that reads them.
        /// </summary>
        void Show(params object[] args);
        void Hide();
        bool IsShowing();
    }
}

namespace Game.UI.Windows
{
    public class WindowManager
    {
        /// <summary>
        /// Keyed by each window's concrete runtime class, so GetWindow&lt;T&gt; must name that
        /// exact class. GetWindow&lt;UIWindow&gt;() returns null even when CraftWindow has
        /// registered.
        /// </summary>
        private readonly Dictionary<Type, IWindow> _windows = new Dictionary<Type, IWindow>();

        public void RegisterWindow(IWindow window)
        {
            // Assigning through the indexer lets a later window of the same class replace the
            // earlier one without an error.
            _windows[window.GetType()] = window;
        }

        public T GetWindow<T>() where T : class, IWindow
        {
            // The cast cannot fail, because the key is the window's own class.
            return _windows.TryGetValue(typeof(T), out var window) ? (T)window : null;
        }

        public void Show<T>(params object[] args) where T : class, IWindow
        {
            GetWindow<T>()?.Show(args);
        }

        public void Hide<T>() where T : class, IWindow
        {
            GetWindow<T>()?.Hide();
        }
    }

    /// <summary>
    /// A window that only shows and hides its GameObject.
    /// </summary>
    public abstract class UIWindow : MonoBehaviour, IWindow
    {
        /// <summary>
        /// Registration happens only when Zenject injects this component; a window that is never
        /// injected stays unknown, and Show&lt;T&gt; for it does nothing.
        /// </summary>
        [Inject]
        public void Construct(WindowManager windowManager)
        {
            windowManager.RegisterWindow(this);
        }

        public void Show(params object[] args) => gameObject.SetActive(true);

        public void Hide() => gameObject.SetActive(false);

        /// <summary>
        /// activeSelf ignores the parents, so a window under an inactive parent still reports that
        /// it is showing.
        /// </summary>
        public bool IsShowing() => gameObject.activeSelf;
    }
}

namespace Game.UI.Windows.InventoryWindow.Views
{
    public class InventoryView : UIWindow
    {
    }
}

namespace Game.UI.Windows.BuildingWindow
{
    public class BuildingWindow : UIWindow
    {
    }
}

namespace Game.UI.Windows.CraftWindow
{
    public class CraftWindow : UIWindow
    {
    }
}

namespace Game.UI.Windows.ShopWindow
{
    public class ShopWindow : UIWindow
    {
    }
}

namespace Game.UI.Windows.MapWindow
{
    public class MapWindow : UIWindow
    {
    }
}
