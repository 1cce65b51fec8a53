using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardPack : MonoBehaviour
{
    public int id;
    public Sprite image;
    public int price;
    public int amount;
    public Text packname;

    /// <summary>
    /// image is the pack picture as base64 PNG text.
    /// </summary>
    public void load(int id, string name, string image, int price = 0, string cards = "", int amount = 0, bool downloaded = true)
    {
    }

    public void load(int id, string name, Sprite image, int price, string cards, int amount, bool downloaded)
    {
    }

    public void update()
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }
}
