// Stand-in for the Heyzap ad SDK: logs each call and keeps the publisher id it was started with; it
// shows no ads.
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        static public string publisherId { get; private set; }

        static public void Start(string publisherId, int flags)
        {
            HeyzapAds.publisherId = publisherId;
            Debug.Log("Heyzap: started with " + publisherId + ", flags " + flags);
        }

        static public void ShowMediationTestSuite()
        {
            Debug.Log("Heyzap: mediation test suite shown");
        }
    }
}
