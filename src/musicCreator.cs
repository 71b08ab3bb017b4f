/*
 * In a running game, spawns the room's configured music prefab as a child of this object, if the
 * room has one.
 */
using UnityEngine;

public class musicCreator : MonoBehaviour
{
    void Start()
    {
        if (GameManager.instance)
        {
			if(GameManager.instance.roomConfig.RoomMusic)
			{
                GameObject.Instantiate(GameManager.instance.roomConfig.RoomMusic, transform);
			}
        }
    }
}
