using UnityEngine;

namespace SytaVex {
    /// <summary>
    /// The drag hint shown at the start of a round; Game hides it.
    /// </summary>
    public class Touch8 : MonoBehaviour {
    }
}
