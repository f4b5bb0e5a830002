// Stands in for the Fyber (SponsorPay) Unity plugin's SponsorPayPlugin and RequestError: a video
// network with no offers. A BrandEngage request answers "no offers" and starting BrandEngage reports
// the result "ERROR". The handler delegates themselves are in the game (002_Network/src/SponsorPay);
// the events here are typed as Action so the SDK assembly does not need the game's types.
using System;
using UnityEngine;

namespace SponsorPay
{
    public class SponsorPayPlugin
    {
        public event Action<bool> OnBrandEngageRequestResponseReceived;
        public event Action<string> OnBrandEngageRequestErrorReceived;
        public event Action<string> OnBrandEngageResultReceived;

        /// <summary>
        /// Answers at once that no offers are available.
        /// </summary>
        public void RequestBrandEngageOffers(string _CurrencyId, bool _QueryVCS)
        {
            Debug.Log("SponsorPayPlugin.RequestBrandEngageOffers currency '" + _CurrencyId + "': no offers");
            if (OnBrandEngageRequestResponseReceived != null)
            {
                OnBrandEngageRequestResponseReceived(false);
            }
        }

        /// <summary>
        /// With no offer to play the engagement ends at once with the result "ERROR".
        /// </summary>
        public void StartBrandEngage()
        {
            Debug.Log("SponsorPayPlugin.StartBrandEngage: no offer to show");
            if (OnBrandEngageResultReceived != null)
            {
                OnBrandEngageResultReceived("ERROR");
            }
        }
    }

    /// <summary>
    /// Error value the plugin hands to SponsorPay.ErrorHandler.
    /// </summary>
    public class RequestError
    {
    }
}
