// Stand-in for Unity's UNet classes (engine not available here): NetworkBehaviour with a host-set
// isLocalPlayer and the serialize hooks subclasses override; writer/reader are only passed through.
namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isLocalPlayer { get; private set; }

        // Host: marks this object as the local player's.
        public void SetLocalPlayer(bool value) { isLocalPlayer = value; }

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
    }

    public class NetworkWriter { }

    public class NetworkReader { }
}
