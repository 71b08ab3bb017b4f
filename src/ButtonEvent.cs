using UnityEngine;
using UnityEngine.Events;
using VRTK.Highlighters;
using UnityEngine.UI;

/// Highlights this object and triggers a custom
/// event upon release of the trigger
public class ButtonEvent : MonoBehaviour
{
    [System.Serializable]
    public class ButtonEvents
    {
        public UnityEvent OnPush;
    }

    public ButtonEvents events;
    VRTK_BaseHighlighter myHL;
    public Color highlightColor = Color.yellow;
    private Text uiText;
    private Color uiOriginalColor = Color.white;

    /// initialize
    void Start()
    {
        uiText = gameObject.GetComponentInChildren<Text>();
        if (uiText)
        {
            // Remembered so unhighlighting restores the text's own colour; without a Text child it
            // stays white.
            uiOriginalColor = uiText.color;
        }
    }

    /// Re-enable
    void OnEnable()
    {
        // Adds a highlighter only when none is cached, so disabling and re-enabling never stacks a
        // second one.
        if (!myHL)
            myHL = gameObject.AddComponent<VRTK_MaterialColorSwapHighlighter>();

        // Initialise runs on every enable, including right after the first add.
        if (myHL)
            myHL.Initialise();
    }

    /// Remove the highlight when disabled
    void OnDisable()
    {
        toggleHighlight(false);
    }

    /// Invoke all the stored events
    public void sendClick()
    {
        events.OnPush.Invoke();
    }

    /// Toggle the highlight and the text colour
    public void toggleHighlight(bool toggle)
    {
        // Without a highlighter, the text colour is left unchanged too.
        if (myHL)
        {
            if (toggle)
            {
                myHL.Highlight(highlightColor);
                if (uiText)
                {
                    uiText.color = highlightColor;
                }
            }
            else
            {
                if (uiText)
                {
                    uiText.color = uiOriginalColor;
                }
                myHL.Unhighlight();
            }
        }
    }
}
