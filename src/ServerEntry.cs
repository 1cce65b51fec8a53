/*
 * Fills one server row in a list from a listing and wires its join button, finding the row's
 * labels and buttons by child name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerEntry : MonoBehaviour
{
    /// <summary>
    /// Holds the server name for matching against a search filter.
    /// </summary>
    public string filter_string = "";
    public void setData(string gamename, string ip, int port, int players, bool password)
    {
        filter_string = gamename;
        transform.Find("Servername").GetComponent<Text>().text = gamename;
        // The maximum shown is always 4.
        transform.Find("Playeramount").GetComponent<Text>().text = players + " / 4";
        transform.Find("RequirePassword").gameObject.SetActive(password);
        // Without a password the button joins at once with a null password; otherwise it opens the
        // password prompt. Each call adds another listener.
        if (!password)
            transform.Find("JoinButton").GetComponent<Button>().onClick.AddListener(() =>
            {
                NetworkController.current.JoinServer(ip, port, null);
            });
        else
            transform.Find("JoinButton").GetComponent<Button>().onClick.AddListener(() =>
            {
                MainMenuController.current.PasswordJoin(ip, port);
            });
    }
}
