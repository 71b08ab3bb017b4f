using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Writes localized text into a TextMesh with simple fitting. The original font size is saved in
/// Awake, and each update starts from it. The font is halved when the average characters per line
/// exceed lineLength, and when lineCount is above 1 words are wrapped to lineLength, a width that
/// doubles when the font was halved. A single word longer than lineLength also halves the font if
/// it wasn't halved already.
/// </summary>
public class LocalizedTextMesh : MonoBehaviour
{
    public string key;

    private TextMesh text;

    private int fontSize;

    private bool oneWord;

    /// <summary>
    /// A value of -1 or below turns all fitting off, so the text is shown unchanged at the original
    /// size.
    /// </summary>
    public int lineLength = -1;
    public int lineCount = 1;
    // Start is called before the first frame update
    void Awake()
    {
        text = GetComponent<TextMesh>();
        fontSize = text.fontSize;
    }

    void Start()
    {
        if (Singleton<LocalizationManager>.instance)
        {
            Singleton<LocalizationManager>.instance.myEvents.OnChange.AddListener(UpdateContents);
            UpdateContents();
        }
    }

    public void UpdateContents()
    {
        text.fontSize = fontSize;
        string line = string.Empty;
        string localizedText = Singleton<LocalizationManager>.instance.GetLocalizedValue(key);
        line = localizedText;

        int length = 1;
        oneWord = false;
        // Integer division: with lineLength 10, lineCount 2 and 30 characters, 30/2 = 15 > 10, so
        // the font halves and the wrap width becomes 20.
        if (lineLength > 0 && localizedText.Length / lineCount > lineLength)
        {
            length = 2;
            text.fontSize = fontSize / 2;
        }
        if (lineLength > 0 && lineCount > 1)
        {

            line = ResolveTextSize(localizedText, lineLength * length);

        }
        // oneWord is set only by ResolveTextSize, so this applies only when wrapping ran
        // (lineCount above 1).
        if(oneWord && localizedText.Length > lineLength && length == 1){
            text.fontSize = fontSize/2;
        }
        text.text = line;

    }

    void OnDestroy()
    {
        if (Singleton<LocalizationManager>.instance)
            Singleton<LocalizationManager>.instance.myEvents.OnChange.RemoveListener(UpdateContents);
    }


    /// <summary>
    /// Greedy wrap: each word is appended with a leading space, and when that would exceed
    /// lineLength the current line is flushed with a newline and the word starts a new line.
    /// </summary>
    private string ResolveTextSize(string input, int lineLength)
    {

        // Split our string into words
        string[] words = input.Split(' ');
        if(words.Length < 2)
        {
            oneWord = true;
        }

        string result = string.Empty;
        // Placeholders
        string line = string.Empty;
        string testLine = string.Empty;

        for (int i = 0; i < words.Length; i++)
        {
            testLine = line + " " + words[i];

            // If it's too long, start a new line
            if (testLine.Length > lineLength)
            {
                result = result + line + "\n";
                line = words[i];
            }
            else
            {
                // Append it to the string; it will be printed when the string gets long enough
                line = testLine;
            }
        }

        // Append the last line to "result", remove leading space.

        result = result + line;
        // Drops the first character, the space the first line always starts with. For example, "ab
        // cd" at width 3 builds " ab\ncd", which returns "ab\ncd".
        return result.Substring(1, result.Length - 1);
    }
}
