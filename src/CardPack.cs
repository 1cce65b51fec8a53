/*
 * Displays one card pack with its picture, price and amount. On click, it records itself as
 * PackManager's last clicked pack and passes its details to PackManager for display. The string
 * overload decodes base64 PNG text into a sprite and hands off to the Sprite overload, which
 * stores the fields and refreshes the labels.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardPack : MonoBehaviour, IPointerClickHandler
{
    public int id;
    public new string name;
    public Sprite image;
    public int price;
    public int amount;
    public string cards;
    public Text packname;
    public Image picture;
    public Text priceText;
    public Text amountText;

    /// <summary>
    /// image is the pack picture as base64 PNG text.
    /// </summary>
    public void load(int id, string name, string image, int price = 0, string cards = "", int amount = 0, bool downloaded = true)
    {
        Texture2D tex = new Texture2D(2, 2);
        // A data-URL prefix is stripped first when present, so both bare base64 and
        // data:image/png;base64 text decode.
        tex.LoadImage(Convert.FromBase64String(image.Replace("data:image/png;base64,", "")));
        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        load(id, name, sprite, price, cards, amount, downloaded);
    }

    // A downloaded pack's name is left to the caller.
    public void load(int id, string name, Sprite image, int price, string cards, int amount, bool downloaded)
    {
        this.id = id;
        this.name = name;
        this.image = image;
        this.price = price;
        this.cards = cards;
        this.amount = amount;
        if (!downloaded) packname.text = name;
        picture.sprite = image;
        update();
    }

    public void update()
    {
        priceText.text = price.ToString();
        amountText.text = amount.ToString();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        PackManager.lastClickedPack = this;
        PackManager.current.updateDisplayPack(id, name, image, price, cards, amount);
    }
}
