/*
 * Marks a hand; interactableObjectNetwork reads isLeft when it sends a grab or release.
 */
using UnityEngine;

public class handFinder : MonoBehaviour
{
    public bool isLeft;
}
