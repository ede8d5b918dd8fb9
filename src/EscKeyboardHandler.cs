using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Esc 键: 按下关闭最上层打开的窗口 (按场景中关闭按钮的顺序); 读书、修习、制造进行中时 stopEscKey 挡住它
public class EscKeyboardHandler : MonoBehaviour
{
    public static bool stopEscKey;

    public Button[] closeButtons;

    private void Update()
    {
        if (stopEscKey || !Input.GetKeyDown(KeyCode.Escape))
        {
            return;
        }
        for (int i = 0; i < closeButtons.Length; i++)
        {
            if (closeButtons[i] != null && closeButtons[i].gameObject.activeInHierarchy && closeButtons[i].interactable)
            {
                closeButtons[i].onClick.Invoke();
                return;
            }
        }
    }
}
