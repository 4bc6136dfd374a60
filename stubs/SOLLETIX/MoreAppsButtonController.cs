// Stand-in for SOLLETIX.MoreApps.MoreAppsButtonController, the cross-promotion button: it offers no promo.
using System;
using UnityEngine;

namespace SOLLETIX.MoreApps
{
    public class MoreAppsButtonController : MonoBehaviour
    {
        // Never raised: no promo ever becomes available, so handlers are not kept.
        public event Action onMoreAppsIsAvailable
        {
            add { }
            remove { }
        }

        public void Load()
        {
            Debug.Log("MoreApps: no promo to load");
        }

        public bool getPromoButtonAvailable()
        {
            return false;
        }

        public void MoveButtonIn()
        {
            Debug.Log("MoreApps: button in");
        }

        public void MoveButtonOut()
        {
            Debug.Log("MoreApps: button out");
        }
    }
}
