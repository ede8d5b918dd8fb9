using UnityEngine;

// Esc 键：读书、修习、制造进行中时 stopEscKey 挡住它
public class EscKeyboardHandler : MonoBehaviour
{
    public static bool stopEscKey;
}
