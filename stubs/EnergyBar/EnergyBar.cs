// Stand-in for Energy Bar Toolkit's EnergyBar: a bar component that keeps its current value.
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
    public int valueCurrent;
}
