/*
 * An empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

public class Unlock4Digit : MonoBehaviour
{
}
