// Stand-in for Unity's UnityEngine enums (KeyCode, TouchPhase, Space, ForceMode2D, SendMessageOptions): plain value types for running the game scripts without the engine.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Alpha1 = 49,
        Alpha2 = 50
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum Space { World, Self }

    public enum ForceMode2D { Force, Impulse }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
