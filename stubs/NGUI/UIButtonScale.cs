// Stand-in for NGUI's UIButtonScale: a component src only enables and disables.
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
}
