/*
 * Base for integer sliders in the options menu. Awake seeds value from startValue. Left and Right
 * step it by one within minValue and maxValue, then call valueChanged. Subclasses override
 * valueChanged to apply a setting before calling this base to refresh the label. The name colour
 * follows Wakeup and Sleep.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsSlider : MonoBehaviour, InteractMenuObject
{
    public float minValue;
    public float maxValue;
    public int startValue;
    public string valueSuffix = string.Empty;
    protected int value;
    public Text nameText;
    public Text valueText;
    public string[] premadeValues;
    public int startingIndex;
    public Color highlight = Color.yellow;
    private Color originalColor;
    private bool used;

    private void Awake()
    {
        value = startValue;
        originalColor = nameText.color;
    }
    public virtual void Start()
    {
        
    }

    private void OnDisable()
    {
        nameText.color = originalColor;
    }

    public virtual void Wakeup()
    {
        nameText.color = highlight;
    }

    public virtual void Sleep()
    {
        nameText.color = originalColor;
    }

    public virtual void Use()
    {
    }

    public virtual void Unuse()
    {
    }

    public virtual void Left()
    {
        value --;
        // value is an int compared against a float bound, and clamping casts the bound back, so
        // with min 0 a value of -1 becomes 0.
        if (value < minValue )
        {
            value = (int)minValue;
        }
        valueChanged();
    }

    public virtual void Right()
    {
        value ++;
        if (value > maxValue)
        {
            value = (int)maxValue;
        }
        valueChanged();
    }

    public virtual void Up()
    {
    }

    public virtual void Down()
    {
    }

    public virtual void valueChanged()
    {
        if (valueText)
        {
            // With premadeValues set, value is an index into it, so the array needs maxValue + 1
            // entries when minValue is 0.
            if (premadeValues.Length > 0)
            {
                valueText.text = premadeValues[value] + valueSuffix;
            }
            else
            {
                // Otherwise the number itself is shown; value 75 with suffix "%" gives "75%".
                valueText.text = value.ToString() + valueSuffix;
            }
        }
    }

    public bool Beingused()
    {
        return used;
    }

    public virtual void SetTopLevelWidth(float xpos, float ypos, float xStart, float height)
    {
        RectTransform myRect = GetComponent<RectTransform>();
        myRect.anchoredPosition = new Vector2(xpos, ypos);
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public virtual void Init() { }

    public class Config
    {

    }
}
