// Stand-in for 2DxFX's blur effect (_2dxFX_Blur): a component that keeps its blur amount and alpha.
using UnityEngine;

public class _2dxFX_Blur : MonoBehaviour
{
    public float Blur;
    public float _Alpha = 1f;
}
