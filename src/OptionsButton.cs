/*
 * Base for button entries in the options menu. Awake caches the child Text and its colour; Wakeup
 * highlights that text, and Sleep or disabling restores it. Subclasses override Start and Use, and
 * the navigation calls are empty here.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class OptionsButton : MonoBehaviour, InteractMenuObject
{
    protected Text myText;
    public Color highlight = Color.yellow;
    private Color originalColor;
    private bool used;

    private void Awake()
    {
        myText = GetComponentInChildren<Text>();
        originalColor = myText.color;
    }

    public virtual void Start()
    {
        
    }
    
    /// <summary>
    /// Resetting the colour here means a reopened menu shows no leftover highlight.
    /// </summary>
    private void OnDisable()
    {
        myText.color = originalColor;
    }

    public virtual void Wakeup()
    {
        myText.color = highlight;
    }

    public virtual void Sleep()
    {
        myText.color = originalColor;
    }

    public virtual void Use()
    {
    }

    public virtual void Unuse()
    {
    }

    public virtual void Left()
    {
    }

    public virtual void Right()
    {
    }

    public virtual void Up()
    {
    }

    public virtual void Down()
    {
    }

    public bool Beingused()
    {
        return used;
    }

    /// <summary>
    /// Only the anchored position is used; containers that lay out children, such as
    /// TopLevelMenuItem, use the start and height arguments.
    /// </summary>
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
