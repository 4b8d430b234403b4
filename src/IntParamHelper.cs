/*
 * Exposes a single public integer for other components to read.
 */
using UnityEngine;
public class IntParamHelper : MonoBehaviour
{
    public int num;
}
