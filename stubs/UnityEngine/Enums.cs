// Stand-in for Unity's UnityEngine enums (KeyCode, TouchPhase, Space, ForceMode2D, SendMessageOptions): plain value types for running the game scripts without the engine.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum Space { World, Self }

    public enum ForceMode2D { Force, Impulse }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
