/// <summary>
/// Marks an object that can be sent into a lock.
/// </summary>
public interface ISendable
{
}
