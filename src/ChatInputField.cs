using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chat box's input line: Enter sends its text under the local username and clears it.
/// </summary>
public class ChatInputField : MonoBehaviour
{
    public InputField input;

    void Update()
    {
        // The field ends editing after Update, so in the frame Enter goes down it is still focused.
        if (input.isFocused && input.text.Length > 0 && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
        {
            ChatController.current.Cmd_SendChatMessage(Userdata.current.username, input.text);
            input.text = "";
        }
    }
}
