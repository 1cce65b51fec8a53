/*
 * Opens the development preview from the menu with the backslash key and checks what its dropdowns
 * list and what it builds under the Preview object. Open first writes an 8 x 4 PNG to
 * custom/heroes, so the custom image list has exactly that entry.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The development preview, run from its scene definition as the player runs them.
public class DevelopmentTests
{
    static void Open()
    {
        Harness.Start();
        Directory.CreateDirectory("custom/heroes");
        File.WriteAllBytes("custom/heroes/red.png", new Texture2D(8, 4).EncodeToPNG());
        Harness.Run("key Backslash");
        Harness.Frames(2);
    }

    static Transform Preview() { return GameObject.Find("Preview").transform; }

    [Fact]
    public void StartListsEffectsCardsAndCustomImages()
    {
        Open();
        string shown = Harness.Show("Canvas");
        Assert.Contains("[dropdown 0: None | SLASH | FIRE]", shown);
        Assert.Contains("[dropdown 0: None | Knight Commander | Goblin Scout | Fire Drake", shown);
        Assert.Contains("[dropdown 0: None | heroes/red.png]", shown);
    }

    [Fact]
    public void AnEffectRepeatsTurnedByTheRotationSteps()
    {
        Open();
        Harness.Run("set Rotation 2", "set AttackEffects FIRE");
        var first = Assert.Single(Preview().Cast<Transform>());
        // Rotation step 2 gives 90 degrees on the object and π/2 on its particles. Step 1 gives 45
        // degrees, so each step is 45 degrees.
        Assert.Equal(90f, first.eulerAngles.y, 3);
        Assert.Equal(Mathf.PI / 2, first.GetComponentInChildren<ParticleSystem>().startRotation, 3);
        Assert.Equal(2f, first.GetComponent<DestroyAfter>().time_to_destroy);
        // The effect destroys itself after 2 s. After 2.1 s a different single effect has taken
        // its place, so the preview repeats it.
        Harness.Run("wait 2.1");
        var second = Assert.Single(Preview().Cast<Transform>());
        Assert.NotSame(first, second);
        Harness.Run("set Rotation 1", "set AttackEffects SLASH", "wait 0.1");
        Assert.Equal(45f, Assert.Single(Preview().Cast<Transform>()).eulerAngles.y, 3);
    }

    [Fact]
    public void AMonsterShowsItsCardImageAndItsPixelsPerUnit()
    {
        Open();
        Harness.Run("set Monsters Fire Drake");
        // The slider's change re-creates the sprite from the card's texture at the card's size.
        var image = CardManager.current.all_cards[2].MonsterImage;
        var sprite = Preview().GetComponentInChildren<SpriteRenderer>().sprite;
        Assert.Equal((image.texture, image.pixelsPerUnit), (sprite.texture, sprite.pixelsPerUnit));
        Assert.Contains("[slider " + image.pixelsPerUnit + "]", Harness.Show("Canvas/Size"));
    }

    [Fact]
    public void ACustomImageFollowsTheSizeSlider()
    {
        Open();
        Harness.Run("set Size 50");
        // Setting Size with nothing chosen builds nothing.
        Assert.Empty(Preview().Cast<Transform>());
        Harness.Run("set CustomImages heroes/red.png");
        var renderer = Preview().GetComponentInChildren<SpriteRenderer>();
        // The sprite keeps the PNG's 8 x 4 size. The slider value 50 becomes its pixels per unit,
        // and moving the slider to 200 changes the same renderer's sprite.
        Assert.Equal((8, 4, 50f), (renderer.sprite.texture.width, renderer.sprite.texture.height, renderer.sprite.pixelsPerUnit));
        Harness.Run("set Size 200");
        Assert.Equal(200f, renderer.sprite.pixelsPerUnit);
    }
}
