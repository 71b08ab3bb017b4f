using UnityEngine.Events;

/// <summary>
/// A lock the room logic can query and drive: digits, attempts, solved state and hints.
/// </summary>
public interface IUnlockable
{
    bool tryUnlock(bool networkUse = false);
    void changeDigit(int index, int value);
    bool done(bool fromHints = false);
    string getHint();
    int getLockId();
    int[] getCurrCombination();
    void addOnChange(IUpdateCombination obj);
    void addOnSolved(UnityAction call);
}
