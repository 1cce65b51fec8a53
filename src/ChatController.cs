using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chat lines under Objects.chat_parent and the chat messages this client sends.
/// </summary>
public class ChatController : MonoBehaviour
{
    public static ChatController current;

    void Awake()
    {
        current = this;
    }

    public void showMessage(Color color, string message)
    {
        addLine(message).color = color;
    }

    public void showMessage(string sender, string message)
    {
        addLine(sender + ": " + message);
    }

    Text addLine(string line)
    {
        Text text = Instantiate(Objects.current.chat_object, Objects.current.chat_parent).GetComponent<Text>();
        text.text = line;
        if (!GameMenuController.current.chatbox_panel.gameObject.activeSelf)
            GameMenuController.current.chatbox_notification.gameObject.SetActive(true);
        return text;
    }

    public void Cmd_SendChatMessage(string sender, string message)
    {
        NetworkController.current.gamesocket.Send(new ChatMessagePacket(sender, message));
    }

    /// <summary>
    /// An opened chat box takes the keyboard, so typing goes straight into its input.
    /// </summary>
    public void updateLayout()
    {
        if (GameMenuController.current.chatbox_panel.gameObject.activeSelf)
            Objects.current.chatbox_object.input.Select();
    }
}
