/*
 * Lets the player cycle through character skins and pick a primary and a secondary colour from two
 * palettes, saving each choice to PlayerPrefs. Construct gathers the skins and palette buttons
 * from fixed child paths and paints each button with the matching settings colour. It then
 * restores the saved indices, falling back to random ones. Each index setter saves immediately and
 * repaints the active skin through its UISkeletonColorComponent, reading the colour back from the
 * button image.
 */
using System.Collections.Generic;
using Game.Classes.EquipSystem;
using Game.Systems.GameSettingsSystem;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.SkinSelector
{
  public class SkinSelectorWindow : MonoBehaviour, Interfaces.IWindow
  {
    private const string PrimaryPlayerPrefsKey = "primarycoloridx";
    private const string SecondaryPlayerPrefsKey = "secondarycoloridx";

    private int _currentPrimaryColorIdx;
    private int _currentSecondaryColorIdx;
    private int _currentSkinIdx;
    private Button[] _primaryButtons;
    private Button[] _secondaryButtons;
    private GameObject[] _skins;

    public Button BackwardButton;
    public Button ForwardButton;

    /// <summary>
    /// The colour is read from the palette button's image, which Construct set from SkinColors.
    /// </summary>
    public Color CurrentPrimaryColor => _primaryButtons[CurrentPrimaryColorIdx].image.color;


    public Color CurrentSecondaryColor => _secondaryButtons[CurrentSecondaryColorIdx].image.color;


    public int CurrentSkinIdx
    {
      get => _currentSkinIdx;
      set
      {
        // Saving comes before the repaint. Every child of SkinContainer needs a
        // UISkeletonColorComponent, since whichever one is chosen gets repainted here.
        PlayerPrefs.SetInt("skinidx", value);
        PlayerPrefs.Save();
        _currentSkinIdx = value;
        // Only the selected skin stays active. It is repainted with the current colour indices,
        // which still hold their old values while Construct runs.
        for (var i = 0; i < _skins.Length; i++)
        {
          _skins[i].SetActive(i == _currentSkinIdx);
          if (i == _currentSkinIdx)
          {
            _skins[i].GetComponent<UISkeletonColorComponent>().SetPrimaryColor(CurrentPrimaryColor);
            _skins[i].GetComponent<UISkeletonColorComponent>().SetSecondaryColor(CurrentSecondaryColor);
          }
        }
      }
    }

    public int CurrentPrimaryColorIdx
    {
      get => _currentPrimaryColorIdx;
      set
      {
        PlayerPrefs.SetInt(PrimaryPlayerPrefsKey, value);
        PlayerPrefs.Save();
        _currentPrimaryColorIdx = value;
        _skins[_currentSkinIdx].GetComponent<UISkeletonColorComponent>().SetPrimaryColor(CurrentPrimaryColor);
      }
    }

    public int CurrentSecondaryColorIdx
    {
      get => _currentSecondaryColorIdx;
      set
      {
        PlayerPrefs.SetInt(SecondaryPlayerPrefsKey, value);
        PlayerPrefs.Save();
        _currentSecondaryColorIdx = value;
        _skins[_currentSkinIdx].GetComponent<UISkeletonColorComponent>().SetSecondaryColor(CurrentSecondaryColor);
      }
    }

    public void Show()
    {
      Show(null);
    }
    
    public void Show(params object[] args)
    {
      gameObject.SetActive(true);
    }

    public void Hide()
    {
      gameObject.SetActive(false);
    }

    public bool IsShowing()
    {
      return gameObject.activeSelf;
    }

    [Inject]
    public void Construct(WindowManager windowManager, GameSettingsSystem gameSettingsSystem)
    {
      windowManager.RegisterWindow(this);
      ForwardButton.onClick.AddListener(OnForwardButtonClick);
      BackwardButton.onClick.AddListener(OnBackwardButtonClick);
      var skinContainer = transform.Find("Content/SkinContainer");
      var skinGameObjects = new List<GameObject>();
      for (var i = 0; i < skinContainer.childCount; i++)
      {
        skinGameObjects.Add(skinContainer.GetChild(i).gameObject);
      }

      _skins = skinGameObjects.ToArray();
      var primaryButtons = new List<Button>();
      var primaryPalette = transform.Find("Content/PrimaryPalette");
      for (var i = 0; i < primaryPalette.childCount; i++)
      {
        primaryButtons.Add(primaryPalette.GetChild(i).GetComponent<Button>());
      }

      _primaryButtons = primaryButtons.ToArray();
      for (var i = 0; i < _primaryButtons.Length; i++)
      {
        // Copying i gives each listener its own index; capturing the loop variable directly would
        // make every button use the final value.
        var idx = i;
        // Palette child i takes SkinColors[i], so SkinColors needs at least as many entries as
        // each palette has buttons.
        _primaryButtons[i].image.color = gameSettingsSystem.SkinColors[i];
        _primaryButtons[i].onClick.AddListener(()=>CurrentPrimaryColorIdx = idx);
      }

      var secondaryButtons = new List<Button>();
      var secondaryPalette = transform.Find("Content/SecondaryPalette");
      for (var i = 0; i < secondaryPalette.childCount; i++)
      {
        secondaryButtons.Add(secondaryPalette.GetChild(i).GetComponent<Button>());
      }

      _secondaryButtons = secondaryButtons.ToArray();
      for (var i = 0; i < _secondaryButtons.Length; i++)
      {
        var idx = i;
        _secondaryButtons[i].image.color = gameSettingsSystem.SkinColors[i];
        _secondaryButtons[i].onClick.AddListener(()=>CurrentSecondaryColorIdx = idx);
      }
      
      // The skin setter indexes the palette arrays, so they must be filled first; the colour
      // setters then apply the restored colours. Random.Range with ints excludes the upper bound,
      // so a fresh index runs from 0 to count minus 1. Saved indices are used as stored and must
      // stay below the current counts.
      CurrentSkinIdx = PlayerPrefs.GetInt("skinidx", Random.Range(0, skinGameObjects.Count));
      CurrentPrimaryColorIdx = PlayerPrefs.GetInt(PrimaryPlayerPrefsKey, Random.Range(0, _primaryButtons.Length));
      CurrentSecondaryColorIdx = PlayerPrefs.GetInt(SecondaryPlayerPrefsKey, Random.Range(0, _secondaryButtons.Length));
      Hide();
    }

    private void OnBackwardButtonClick()
    {
      // Wraps around: with three skins, backward from 0 goes to 2, and forward from 2 goes to 0.
      if (CurrentSkinIdx > 0)
      {
        CurrentSkinIdx -= 1;
      }
      else
      {
        CurrentSkinIdx = _skins.Length - 1;
      }

      // Writing the colour indices back saves them again and repaints both colours on the skin
      // that is now active.
      CurrentPrimaryColorIdx  = CurrentPrimaryColorIdx;
      CurrentSecondaryColorIdx = CurrentSecondaryColorIdx;
    }

    private void OnForwardButtonClick()
    {
      if (CurrentSkinIdx < _skins.Length - 1)
      {
        CurrentSkinIdx += 1;
      }
      else
      {
        CurrentSkinIdx = 0;
      }
      
      CurrentPrimaryColorIdx  = CurrentPrimaryColorIdx;
      CurrentSecondaryColorIdx = CurrentSecondaryColorIdx;
    }

    private void OnDestroy()
    {
      ForwardButton?.onClick.RemoveListener(OnForwardButtonClick);
      BackwardButton?.onClick.RemoveListener(OnBackwardButtonClick);
      // The arrays stay null if Construct never ran.
      if (_primaryButtons != null)
      {
        foreach (var button in _primaryButtons)
        {
          button.onClick.RemoveAllListeners();
        }
      }

      if (_secondaryButtons != null)
      {
        foreach (var button in _secondaryButtons)
        {
          button.onClick.RemoveAllListeners();
        }
      }
    }
  }
}
