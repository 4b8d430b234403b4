// Stand-in for NGUI's UIDragScrollView: a marker component src only adds.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
}
