using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SliderImageChange : MonoBehaviour
{
    // Responds to slider changes by changing the image
    private Image myImg;
    public Sprite[] images;
    public int startingIndex;

	// Use this for initialization
	void Start ()
    {
        myImg = GetComponent<Image>();
        myImg.sprite = images[startingIndex];
	}
    // Called on change
    public void setImage(Slider s)
    {
        if(myImg)
        {
            // The slider value is truncated to an index; out-of-range values keep the current
            // image.
            int newIndex = (int)s.value;
            if (newIndex >= 0 && newIndex < images.Length)
            {
                myImg.sprite = images[newIndex];
            }
        }
    }
}
