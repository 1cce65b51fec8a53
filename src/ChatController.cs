using UnityEngine;

public class ChatController : MonoBehaviour
{
    public static ChatController current;

    void Awake()
    {
        current = this;
    }

    public void showMessage(Color color, string message)
    {
    }

    public void showMessage(string sender, string message)
    {
    }

    public void Cmd_SendChatMessage(string sender, string message)
    {
    }

    public void updateLayout()
    {
    }
}
