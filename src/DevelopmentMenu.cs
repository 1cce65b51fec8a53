/*
 * Drives a preview scene for testing attack effects, monster sprites and custom PNG images under
 * one parent transform. At start, the dropdowns are filled from the card manager's effects and
 * cards and from the custom folder. Selecting an entry clears the parent's children and sets up a
 * preview. A selected effect is replayed: whenever its instance is gone, the fixed-step loop
 * spawns it again, turned by the rotation slider. The size slider supplies the sprite's pixels per
 * unit and rebuilds the current sprite when it changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class DevelopmentMenu : MonoBehaviour
{
    public Transform parent;

    public Dropdown attackEffects;

    public Dropdown monsterSelection;

    public Dropdown customSelection;

    public Slider rotationSlider;

    public Slider sizeSlider;

    /// <summary>
    /// Effect being looped; null means nothing repeats.
    /// </summary>
    private AttackEffect repeatEffect;
    /// <summary>
    /// Current preview object; once it is destroyed and reads as null, FixedUpdate spawns the next
    /// repeat.
    /// </summary>
    private GameObject currentInstance;

    public GameObject unitPrefab;

    // Start is called before the first frame update
    void Start()
    {
        LoadAttackEffects();
        LoadMonsters();
        LoadCustomImages();
    }

    void FixedUpdate()
    {
        if ((currentInstance == null) && repeatEffect != null)
        {
            currentInstance = Instantiate(repeatEffect.effectPrefab, parent);
            currentInstance.transform.localPosition = Vector3.zero;
            // Each slider step is 45 degrees, so a value of 2 gives a 90 degree turn.
            currentInstance.transform.eulerAngles = new Vector3(0, rotationSlider.value * 45F, 0);
            if (currentInstance.GetComponent<DestroyAfter>().time_to_destroy > 2F)
            {
                // Capping time_to_destroy at 2 keeps the gap between repeats short.
                currentInstance.GetComponent<DestroyAfter>().time_to_destroy = 2F;
            }
            if (repeatEffect.rotateParticleEffect)
            {
                // Particle start rotation is in radians, so the same 45-degree steps are
                // converted.
                currentInstance.GetComponentInChildren<ParticleSystem>().startRotation = rotationSlider.value * 45F * Mathf.Deg2Rad;
            }
        }
    }

    public void BackToMainMenu()
    {
        CustomSceneManager.LoadScene("menu", true, true);
    }

    public void LoadAttackEffects()
    {
        attackEffects.options.Clear();
        // Index 0 is "None", so dropdown indices sit one above their position in the effect list.
        attackEffects.options.Add(new Dropdown.OptionData("None"));
        foreach (AttackEffect effect in CardManager.current.attackEffects)
        {
            attackEffects.options.Add(new Dropdown.OptionData(effect.effectName));
        }
        attackEffects.RefreshShownValue();
    }

    private void clearSpawned()
    {
        foreach (Transform child in parent)
        {
            Destroy(child.gameObject);
        }
    }

    public void AttackEffectSelected()
    {
        clearSpawned();
        repeatEffect = null;
        foreach (AttackEffect effect in CardManager.current.attackEffects)
        {
            // Matches by display name; choosing "None" finds no effect and leaves repeating off.
            if (effect.effectName.Equals(attackEffects.options[attackEffects.value].text))
            {
                repeatEffect = effect;
                // Destroying the old instance lets FixedUpdate spawn the newly chosen effect on
                // its next step.
                Destroy(currentInstance);
                return;
            }
        }
    }

    public void LoadMonsters()
    {
        monsterSelection.options.Clear();
        monsterSelection.options.Add(new Dropdown.OptionData("None"));
        foreach (Card card in CardManager.current.all_cards.Values)
        {
            monsterSelection.options.Add(new Dropdown.OptionData(card.CardName));
        }
        monsterSelection.RefreshShownValue();
    }

    public void MonsterSelected()
    {
        clearSpawned();
        // Clearing repeatEffect stops the effect loop from replacing the unit preview.
        repeatEffect = null;
        currentInstance = Instantiate(unitPrefab, parent);
        currentInstance.transform.localPosition = Vector3.zero;
        foreach (var card in CardManager.current.all_cards)
        {
            if (card.Value.CardName.Equals(monsterSelection.options[monsterSelection.value].text))
            {
                currentInstance.GetComponent<PlayerUnit>().unit_id = card.Key;
                currentInstance.GetComponent<PlayerUnit>().updateImage();
                // Syncs the size slider to the card sprite's pixels per unit, so later size
                // changes start from the card's own scale.
                sizeSlider.value = card.Value.MonsterImage.pixelsPerUnit;
                return;
            }
        }
    }

    public void LoadCustomImages()
    {
        customSelection.options.Clear();
        customSelection.options.Add(new Dropdown.OptionData("None"));
        // Without a custom folder, the list keeps only "None".
        if (!Directory.Exists("custom")) return;
        foreach (string f in Directory.GetFiles("custom", "*.png", SearchOption.AllDirectories))
        {
            // Substring(7) strips the seven-character folder prefix, leaving a path that is
            // rejoined with "custom/" when loading.
            customSelection.options.Add(new Dropdown.OptionData(f.Substring(7)));
        }
        customSelection.RefreshShownValue();
    }

    public void SelectedCustomImage()
    {
        // Index 0 is "None" and spawns nothing.
        if (customSelection.value > 0)
        {
            clearSpawned();
            Texture2D tex = CardManager.LoadTexture("custom/" + customSelection.options[customSelection.value].text);
            currentInstance = Instantiate(unitPrefab, parent);
            currentInstance.transform.localPosition = Vector3.zero;
            // The pivot is centred, and the slider value becomes pixels per unit, so larger values
            // draw the image smaller.
            Sprite thumbnail = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5F, 0.5F), sizeSlider.value);
            currentInstance.GetComponentInChildren<SpriteRenderer>().sprite = thumbnail;
            currentInstance.GetComponent<PlayerUnit>().updateImage();
        }
    }

    public void SpriteSizeChanged()
    {
        // Failures, such as having no current instance or sprite, are ignored.
        try
        {
            Texture2D tex = currentInstance.GetComponentInChildren<SpriteRenderer>().sprite.texture;
            Sprite thumbnail = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5F, 0.5F), sizeSlider.value);
            currentInstance.GetComponentInChildren<SpriteRenderer>().sprite = thumbnail;
        }
        catch { }
    }
}
