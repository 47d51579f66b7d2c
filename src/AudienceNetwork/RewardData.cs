/*
 * Carries a reward's user id and currency: anyone may set them, but only this assembly may read
 * them.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace AudienceNetwork
{
    public sealed class RewardData
    {

        public string UserId { internal get; set; }
        public string Currency { internal get; set; }

        public RewardData() { }

    }
}
