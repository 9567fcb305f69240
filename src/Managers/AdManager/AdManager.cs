/*
 * Offers calls to show ads in several placements, to hide them, and to ask about ad blocking,
 * which answers false.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.AdManager
{
    public class AdManager
    {
        public AdManager()
        {
        }

        public void ShowAds()
        {
        }

        public void ShowBottomAds()
        {
        }
        
        public void ShowRightAds()
        {
        }

        public void HideAds()
        {
        }

        public bool IsAdblockDetected()
        {
            return false;
        }
    }
}
