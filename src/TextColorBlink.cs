/*
 * Blinks a text's color toward blinkColor a set number of times by passing interpolated colors to
 * the TextColorChanger on the same object, starting each time Trigger is called.
 */
using UnityEngine;

[RequireComponent(typeof(TextColorChanger))]
public class TextColorBlink : MonoBehaviour
{
    public Color blinkColor = Color.red;
    public int blinkTimes = 1;
    [Tooltip("Total duration of blinking, to be split equally among blink times")]
    public float blinkDuration = 1;
    private Color originalColor;

    private float cycleLength;
    private int currentCycles;
    private float cyclePoint;
    private bool go;
    private TextColorChanger tcc;

    // Start is called before the first frame update
    void Start()
    {
        tcc = GetComponent<TextColorChanger>();
        originalColor = tcc.startingColor;
    }

    public void Trigger()
    {
        // Each cycle gets an equal share of the duration; blinkDuration 1 with blinkTimes 2 gives
        // 0.5 s cycles.
        cycleLength = blinkDuration / blinkTimes;
        cyclePoint = 0;
        currentCycles = 0;
        go = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (go)
        {
            if (currentCycles >= blinkTimes)
            {
                go = false;
            }
            else
            {
                cyclePoint += Time.deltaTime;
                // Fades linearly from the original color to blinkColor. Once the time passes
                // cycleLength, it snaps back and counts the cycle. At 0.25 s into a 0.5 s cycle,
                // the color is halfway.
                if (cyclePoint <= cycleLength)
                {
                    tcc.change(Color.Lerp(originalColor, blinkColor, cyclePoint / cycleLength));
                }
                else
                {
                    cyclePoint = 0;
                    currentCycles++;
                    tcc.change(originalColor);
                }
            }
        }
    }
}
