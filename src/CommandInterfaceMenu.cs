/*
 * Draws an IMGUI screen for entering the command server's address, connecting or reconnecting to
 * it, and loading the next scene. The address is stored in PlayerPrefs under "CIIP".
 */
using UnityEngine;
using System.Net.Sockets;

public class CommandInterfaceMenu : MonoBehaviour
{
    string _ip = "127.0.0.1";

    void Start()
    {
        // The stored address replaces the initializer, so the field starts empty when nothing is
        // saved.
        _ip = PlayerPrefs.GetString("CIIP", string.Empty);
    }

    void OnGUI()
    {
        float scale = 1;
        // Above 200 dpi the GUI matrix doubles every control, so the screen centre is divided by
        // the scale to stay in unscaled units.
        if(Screen.dpi > 200)
        {
            GUI.matrix = Matrix4x4.Scale(new Vector3(2, 2, 1));
            scale = 2;
        }

        float centerX = Screen.width / scale / 2;
        float centerY = Screen.height / scale / 2;
        GUI.Label(new Rect(centerX - 128, centerY - 128, 32, 40), "IP");
        _ip = GUI.TextField(new Rect(centerX - 96, centerY - 128, 128, 40), _ip);

        if(GUI.Button(new Rect(centerX + 32, centerY - 128, 96, 40), CommandInterface.isConnected ? "Reconnect" : "Connect"))
        {
            PlayerPrefs.SetString("CIIP", _ip);
            CommandInterface.Connect(_ip);
        }

        if (GUI.Button(new Rect(centerX - 128, centerY - 108+40, 256, 256), "Start game"))
        {
            Application.LoadLevel(Application.loadedLevel + 1);
        }
    }
}
