/*
 * Tints the primary and secondary parts of a skin shown in the UI.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Classes.EquipSystem
{
    public class UISkeletonColorComponent : MonoBehaviour
    {
        public Image[] PrimaryParts;
        public Image[] SecondaryParts;

        public void SetPrimaryColor(Color color)
        {
            foreach (var part in PrimaryParts) part.color = color;
        }

        public void SetSecondaryColor(Color color)
        {
            foreach (var part in SecondaryParts) part.color = color;
        }
    }
}
