using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirm box of the options menu: Wakeup shows it with OK chosen, Left and Right move between OK
/// and Cancel, Use presses the chosen button, Unuse presses Cancel and Sleep hides it.
/// </summary>
public class WarningBox : MonoBehaviour, InteractMenuObject
{
    public Button okButton;
    public Button cancelButton;
    public Color highlight = Color.yellow;
    private Text okText;
    private Text cancelText;
    private Color okColor;
    private Color cancelColor;
    private bool okChosen = true;
    private bool prepared;

    // The labels' own colours are read on first use, so the buttons may be set after Awake.
    private void Prepare()
    {
        if (prepared) return;
        prepared = true;
        okText = okButton.GetComponentInChildren<Text>();
        cancelText = cancelButton.GetComponentInChildren<Text>();
        if (okText) okColor = okText.color;
        if (cancelText) cancelColor = cancelText.color;
    }

    private void Choose(bool ok)
    {
        Prepare();
        okChosen = ok;
        if (okText) okText.color = ok ? highlight : okColor;
        if (cancelText) cancelText.color = ok ? cancelColor : highlight;
    }

    public void Init() { }

    public void Wakeup()
    {
        gameObject.SetActive(true);
        Choose(true);
    }

    public void Sleep()
    {
        Prepare();
        if (okText) okText.color = okColor;
        if (cancelText) cancelText.color = cancelColor;
        okChosen = true;
        gameObject.SetActive(false);
    }

    public void Use()
    {
        (okChosen ? okButton : cancelButton).onClick.Invoke();
    }

    public void Unuse()
    {
        cancelButton.onClick.Invoke();
    }

    public void Left()
    {
        Choose(!okChosen);
    }

    public void Right()
    {
        Choose(!okChosen);
    }

    public void Up() { }

    public void Down() { }

    public bool Beingused()
    {
        return gameObject.activeSelf;
    }

    public void SetTopLevelWidth(float xpos, float ypos, float xStart, float height)
    {
        GetComponent<RectTransform>().anchoredPosition = new Vector2(xpos, ypos);
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
