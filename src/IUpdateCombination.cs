/// <summary>
/// Told by a lock each time its combination changes.
/// </summary>
public interface IUpdateCombination
{
    void updateCombination();
}
