/*
 * Shows a shared hover text after a short delay for any UI element carrying this component. The
 * instance on the object named "TooltipPanel" registers that panel as the shared text box, hides
 * it and removes its own component. Every other instance shows its text on pointer enter and hides
 * it on exit. SetText sizes the box from the measured text width, wraps wide text and keeps the
 * box inside the right and top screen edges.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Tooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public string text = "Tooltip";
    private static RectTransform hoverText;
    static int CanvasWidth = 0;
    static readonly int border = 20;
    /// <summary>
    /// Milliseconds between pointer enter and showing the text.
    /// </summary>
    static readonly int delay = 350;
    public static Tooltip manager;
    Coroutine textShow;

    private void Start()
    {
        if (gameObject.name.Equals("TooltipPanel"))
        {
            manager = this;
            hoverText = gameObject.GetComponent<RectTransform>();
            gameObject.SetActive(false);
            // Destroy is deferred, so the canvas width lookup below still runs for the panel's own
            // instance.
            Destroy(this);
        }

        if (CanvasWidth == 0)
            CanvasWidth = Mathf.RoundToInt(GameObject.Find("Canvas").GetComponent<CanvasScaler>().referenceResolution.x);
    }

    public void ShowText (PointerEventData eventData, string text)
    {
        // Stopping the pending coroutine keeps only the latest hover; in HideText it keeps a
        // delayed show from appearing after the pointer has left.
        if (textShow != null)
            StopCoroutine(textShow);
        textShow = StartCoroutine(SetText(eventData, text));
    }

    public void HideText()
    {

        if (textShow != null)
            StopCoroutine(textShow);
        hoverText.gameObject.SetActive(false);
    }

    public static IEnumerator SetText (PointerEventData eventData, string text)
    {
        yield return new WaitForSeconds(delay / 1000f);
        hoverText.gameObject.SetActive(true);
        // The box is placed at the pointer and treated as centered there in the edge checks below.
        hoverText.position = new Vector3(eventData.position.x, eventData.position.y);
        Text t = hoverText.gameObject.GetComponentInChildren<Text>();
        t.text = text;
 
        float width = StringWidth(t, text) + 10;
        // One line is the font size plus 10 px of padding, e.g. 24 px for size 14.
        float height = t.fontSize + 10;
        // Wraps at 250 px, a line per started 250 of width; e.g. 600 px gives three lines.
        if (width > 250)
        {
            height = height * Mathf.CeilToInt(width / 250);
            width = 250;
        }
        hoverText.sizeDelta = new Vector2(width, height);
        // A box crossing the right or top edge less the 20 px border is pushed back inside; the
        // left and bottom edges are not checked.
        if (hoverText.position.x + (width / 2) > Screen.width - border)
        {
            hoverText.position = new Vector3((Screen.width - (width / 2)) - border, hoverText.position.y, hoverText.position.z);
        }
        if (hoverText.position.y + (height / 2) > Screen.height - border)
        {
            hoverText.position = new Vector3(hoverText.position.x, (Screen.height - (height / 2)) - border, hoverText.position.z);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowText(eventData, text);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        HideText();
    }

    public static int StringWidth(Text t, string message)
    {
        int width = 0;
        Font font = t.font;
        foreach (char c in message.ToCharArray())
        {
            CharacterInfo info = new CharacterInfo();
            // A glyph must be in the font texture before its info can be read, so each character
            // is requested at the text's size and style; the width is the sum of the glyph
            // advances.
            font.RequestCharactersInTexture(c.ToString(), t.fontSize, t.fontStyle);
            font.GetCharacterInfo(c, out info, t.fontSize);
            width += info.advance;
        }
        return width;
    }
}
