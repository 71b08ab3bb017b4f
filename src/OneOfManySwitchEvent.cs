/*
 * Records which one of several switches is pressed, resets every other switch renderer to a shared
 * material, and fires a success or failure event depending on whether the press matches the
 * expected index.
 */
using UnityEngine;
using UnityEngine.Events;

public class OneOfManySwitchEvent : MonoBehaviour
{
    public int correctIndex;                   //正解の１つのやつの番号(0から始まる)

    public bool lockOnCorrect;                 //正解した时にスイッチをすべてロックするかどうか(切り替えられなくする)

    [Space]
    [HideInInspector] private bool locked;     //ロックされているかどうか
    /// <summary>
    /// A value of -1 means nothing is pressed yet, so the first press of any index passes the
    /// repeat check in SetTrue.
    /// </summary>
    private int currentIndex = -1;             //現在押されているやつの番号
    
    [Space]
    public Material originalMaterial;
    public Renderer[] switchRenderers;

    [Space]
    public ButtonEvents events;
    [System.Serializable]
    public class ButtonEvents
    {
        public UnityEvent OnPush;              //正解の番号を押したら実行
        public UnityEvent OnFail;              //押したやつが正解の番号じゃなかった場合に実行
    }


    void Start()
    {
    }

    public void SetTrue(int index)
    {
        // Repeat presses of the same index are ignored, so pressing 2 twice fires an event only
        // once, and every press is ignored after a lock.
        if (currentIndex != index && locked == false)
        {
            currentIndex = index;
            SetOthersFalse();
            CheckCombination();
        }
    }

    public void SetOthersFalse()
    {
        if (originalMaterial != null)
        {
            for (int i = 0; i < switchRenderers.Length; i++)
            {
                // The pressed switch keeps whatever material it has now; only the others revert.
                if (i != currentIndex)
                {
                    switchRenderers[i].material = originalMaterial;
                }
            }
        }
    }

    private void CheckCombination()
    {
        if (correctIndex == currentIndex)
        {
            // If lockOnCorrect is false, locked stays false and later presses still work.
            locked = lockOnCorrect;
            events.OnPush.Invoke();
        }
        else
        {
            events.OnFail.Invoke();
        }
    }
}
