using UnityEngine;

//Класс, определяющих функционал для кнопки открытия/закрытия окна с
//информавцией об ошибках
public class DebugWindowController : MonoBehaviour
{
    //скрипт, записывающий ошибки в окошке
    private DebugWriter debugWriter;
    /// <summary>
    /// Starts true, so the first click disables the writer.
    /// </summary>
    private bool isOpen = true;

    //метод, меняющий состояние открытости окошка
    private void ChangeState()
    {
        if (isOpen)
        {
            debugWriter.enabled = true;
        }
        else
        {
            debugWriter.enabled = false;
        }
    }

    private void OnGUI()
    {
        // A 20-pixel button in the bottom-right corner.
        if (GUI.Button(new Rect(Screen.width - 20, Screen.height - 20, 20, 20), "X"))
        {
            // XOR with true flips the flag.
            isOpen ^= true;
            ChangeState();
        }
    }

    private void OnEnable()
    {
        debugWriter = GetComponent<DebugWriter>();
    }
}
