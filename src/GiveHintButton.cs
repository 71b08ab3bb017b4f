/*
 * Asks the game manager for a new hint when pressed, or does nothing if there is no game manager.
 */
using UnityEngine;

public class GiveHintButton : OptionsButton
{
    public override void Start()
    {
    }

    public override void Use()
    {
        if (Singleton<GameManager>.instance)
        {
            Singleton<GameManager>.instance.requestNewHint();
        }
        base.Use();
    }
}
