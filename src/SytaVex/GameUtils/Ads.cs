using UnityEngine;

namespace SytaVex.GameUtils
{
    // Holds the cross-promotion ad now shown; Utils sends its ids with display and click.
    public class Ads : MonoBehaviour
    {
        public AdJson ad;
    }
}
