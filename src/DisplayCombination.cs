using UnityEngine;

public class DisplayCombination : MonoBehaviour, IUpdateCombination
{
    public GameObject lockObj;
    //lockID is the length of teh combination and therefore how many text meshes should exist
    TextMesh[] myTexts;

    IUnlockable myLock;
    int[] prevComb; //the last combination that was attempted

    public bool showFailAuto = true;
    bool done;

    Color[] originalColors;

    // Use this for initialization
    void Start ()
    {
        myLock = lockObj.GetComponent<IUnlockable>();
        myTexts = GetComponentsInChildren<TextMesh>();

        myLock.addOnChange(this);

        // Sized from the lock's id, which the lock treats as the length of its combination.
        prevComb = new int[myLock.getLockId()];

        //save the current colors
        originalColors = new Color[myTexts.Length];
        // The colours are read once at start so resetFailure can put each text back to its own
        // starting colour by index.
        for(int i=0; i<myTexts.Length; i++)
        {
            originalColors[i] = myTexts[i].GetComponent<MeshRenderer>().material.color;
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void updateCombination()
    {
        int[] combo = myLock.getCurrCombination();

        // The colour is picked before the digits are redrawn. If done(false) reports true the
        // texts go green, otherwise red.
        if (showFailAuto)
        {
            if (myLock.done(false))
            {
                showSuccess();
            } else {
                showFailure();
            }
        }

        bool wipe = false;
        // Only the digits both the combination and the text meshes hold get drawn. The first
        // negative entry blanks that slot and every one after it, so a half-entered code shows
        // only its leading digits.
        for(int i=0, end=Mathf.Min(combo.Length, myTexts.Length); i<end; i++)
        {
            if (combo[i] < 0)
            {
                wipe = true;
            }

            if (wipe)
            {
                myTexts[i].text = string.Empty;
            } else
            {
                myTexts[i].text = combo[i].ToString();
            }
        }
    }

    public void showSuccess()
    {
        done = true;

        foreach (TextMesh text in myTexts) //make texts green on success
        {
            text.gameObject.GetComponent<TextColorChanger>().change(Color.green);
        }
    }

    public void showFailure()
    {
        // Once success has been shown, a later failure never turns the texts red again.
        if (done)
        {
            return;
        }

        foreach (TextMesh text in myTexts) //make buttons red on fail
        {
            text.gameObject.GetComponent<TextColorChanger>().change(Color.red);
        }
    }

    public void resetFailure()
    {
        for (int i = 0; i < myTexts.Length; i++)
        {
            //get the current text object
            myTexts[i].gameObject.GetComponent<TextColorChanger>().change(originalColors[i]);
        }
    }

    public int[] getPrevComb()
    {
        return prevComb;
    }
}
