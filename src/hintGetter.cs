/*
 * Fills a UI text with the current hint and the time until the next hint, each time the object is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class hintGetter : MonoBehaviour
{
    public Text hintText;
    public int maxCharactersInLine = 60;

    // Start is called before the first frame update
    void Start()
    {
    }

    private void OnEnable()
    {
        if (GameManager.instance)
        {
            hintText.text = GameManager.instance.getHint() + '\n' + GameManager.instance.getHintRemaining();
        }
    }

    string editHint(string hint)
    {
        char[] ogText = hint.ToCharArray();
        char[] newText = new char[hint.Length + 1];

        if (hint.Length > maxCharactersInLine)
        {
            // BlockCopy counts bytes, two per char: with a limit of 60 and a 75-char hint, chars
            // 0-59 are copied, a newline goes at 60 and chars 60-74 land at 61-75, giving 76
            // chars. Only one break is ever added.
            System.Buffer.BlockCopy(ogText,                                      0, newText,   0, 2* maxCharactersInLine);
            newText[maxCharactersInLine] = '\n';
            System.Buffer.BlockCopy(ogText,2* maxCharactersInLine, newText, 2*(maxCharactersInLine + 1), 2 * (hint.Length - maxCharactersInLine));
        }
        else
        {
            return hint;
        }

        return (new string(newText));
    }
}
