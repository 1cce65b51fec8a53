/*
 * Rebuilds a row of icon copies whenever the maximum changes, and swaps each copy between the lit
 * and unlit sprite by its position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of max icons, the first amount of them lit.
/// </summary>
public class IconBar : MonoBehaviour
{
    public Image icon;
    public Sprite lit, unlit;

    List<Image> icons = new List<Image>();
    int amount;

    public void setAmount(int amount)
    {
        this.amount = amount;
        for (int i = 0; i < icons.Count; i++)
            icons[i].sprite = i < amount ? lit : unlit;
    }

    public void setMaxAmount(int maxAmount)
    {
        foreach (Image old in icons)
            Destroy(old.gameObject);
        icons.Clear();
        for (int i = 0; i < maxAmount; i++)
        {
            Image copy = Instantiate(icon, transform);
            copy.gameObject.SetActive(true);
            icons.Add(copy);
        }
        // Reapplies the last amount to the fresh icons; an amount above maxAmount simply lights
        // them all.
        setAmount(amount);
    }
}
