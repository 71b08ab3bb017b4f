using UnityEngine;

// Animates the left and right controllers when hovering over Focus objects and grabbing
public class controllerAnimations : MonoBehaviour
{
    private Animator anim;
    private int count;
    private int pointHash = Animator.StringToHash("point");
    private int grabbingHash = Animator.StringToHash("grabbing");
    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponentInParent<Animator>();
    }

    // Play the point animation when hovering over any focus
    private void OnTriggerEnter(Collider other)
    {
        anim.SetBool(pointHash, true);
        // count tracks overlapping triggers, so leaving one of several keeps the point pose.
        count += 1;
    }

    // stop pointing when not over any focus
    private void OnTriggerExit(Collider other)
    {
        count -= 1;
        // Uses <= because exits after ClearPoint leave count negative, and they must still clear
        // the point.
        if (count <= 0)
        {
            anim.SetBool(pointHash, false);
        }
    }

    // play the grab animation
    public void Grab()
    {
        anim.SetBool(grabbingHash, true);
    }

    // stop the grab animation
    public void UnGrab()
    {
        anim.SetBool(grabbingHash, false);
    }

    // set the controller to leave the pointing animation to appear ungrabbingg
    public void ClearPoint()
    {
        // Zeroed so later enters start counting fresh.
        count = 0;
        anim.SetBool(pointHash, false);
    }
}
