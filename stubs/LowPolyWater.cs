// Stand-in for the Low Poly Water asset (LPWAsset), a renderer: only the material that is coloured.
using UnityEngine;

namespace LPWAsset
{
    public class LowPolyWaterScript : MonoBehaviour
    {
        public Material material;
    }
}
