// Stand-in for NGUI's UIWidgetContainer: the base of buttons, toggles, grids and tables.
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}
