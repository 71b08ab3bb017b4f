/*
 * Sets a mesh's material color and keeps startingColor as the record of the color currently
 * applied.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class TextColorChanger : MonoBehaviour
{
    [ColorUsage(true)] public Color startingColor;
    MeshRenderer mr;

    // Start is called before the first frame update
    void Start()
    {
        mr = GetComponent<MeshRenderer>();
        mr.material.color = startingColor;
    }

    public void change(Color newColor)
    {
        // Lets change work even if it is called before Start has run. The material is only written
        // when the color actually differs.
        if(mr == null)
        {
            mr = GetComponent<MeshRenderer>();
            mr.material.color = startingColor;
        }
        if (newColor != startingColor)
        {
            mr.material.color = newColor;
            startingColor = newColor;
        }
    }
}
