/*
 * Toggles the team window from a UI button. A click hides the window when it is open; otherwise it
 * closes the inventory, building, craft, shop and map windows first and then opens it.
 */
using Game.UI.Windows.BuildingWindow;
using Game.UI.Windows.CraftWindow;
using Game.UI.Windows.InventoryWindow.Views;
using Game.UI.Windows.MapWindow;
using Game.UI.Windows.ShopWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.TeamWindow
{
  public class TeamWindowButton : MonoBehaviour
  {
    private WindowManager _windowManager;

    [Inject]
    public void Construct(WindowManager windowManager)
    {
      _windowManager = windowManager;
      // Expects a Button on the same GameObject.
      GetComponent<Button>().onClick.AddListener(OnButtonClick);
    }

    private void OnButtonClick()
    {
      if (_windowManager.GetWindow<TeamWindow>().IsShowing())
      {
        _windowManager.Hide<TeamWindow>();
      }
      else
      {
        _windowManager.Hide<InventoryView>();
        _windowManager.Hide<BuildingWindow.BuildingWindow>();
        _windowManager.Hide<CraftWindow.CraftWindow>();
        _windowManager.Hide<ShopWindow.ShopWindow>();
        _windowManager.Hide<MapWindow.MapWindow>();
        _windowManager.Show<TeamWindow>();
      }
    }

    /// <summary>
    /// Lets other code trigger the same toggle as a button click.
    /// </summary>
    public void Click() => OnButtonClick();
  }
}
