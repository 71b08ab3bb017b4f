using UnityEngine;

/// <summary>
/// An entry the options menu navigates: highlighted by Wakeup, engaged by Use, stepped by the
/// arrows and placed by SetTopLevelWidth.
/// </summary>
public interface InteractMenuObject
{
    void Init();
    void Wakeup();
    void Sleep();
    void Use();
    void Unuse();
    void Left();
    void Right();
    void Up();
    void Down();
    bool Beingused();
    void SetTopLevelWidth(float xpos, float ypos, float xStart, float height);
    GameObject GetGameObject();
}
