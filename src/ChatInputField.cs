using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chat box's input line.
/// </summary>
public class ChatInputField : MonoBehaviour
{
    public InputField input;
}
