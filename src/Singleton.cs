using UnityEngine;
 
//inherit from this class to make your own singleton
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
 
    private static object _lock = new object();
    private static T _instance;
    private static bool applicationIsQuitting = false;
 
    public static T instance
    {
        get{
            // DOES NOT CREATE INSTANCE: use GameManager.create() to do that!
            if (applicationIsQuitting) {
                return null;
            }
            // The lock guards only the lookup; the quit check comes before it.
            lock(_lock){
                if (_instance == null)
                {
                    // Find existing only
                     _instance = (T) FindObjectOfType(typeof(T));
                }
                return _instance;
            }
        }
    }
    public static T S { get { return instance; } }
    /// <summary>
    /// Clears the cache so the next access searches the scene again.
    /// </summary>
    public void OnDestroy()
    {
        _instance = null;
        _lock = new object();
    }
    /// <summary>
    /// After quit, instance returns null so late calls do not find objects being torn down.
    /// </summary>
    public void OnApplicationQuit()
    {
        // release reference on exit
        applicationIsQuitting = true;
    }
}
