/*
 * Exercises the card pack shop reached from the main menu. The tests open it and wait until the
 * loading panel is hidden and the list holds the Golem Pack. They then read texts, button states
 * and components found by scene path, along with files under data/packs and the server log. Pack
 * entries are addressed as Pack(Clone) plus #n for the nth one, so #2 is Trap and #3 is Golem in
 * list order.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The card pack shop in the main menu against the server stand-in's reply files (coins 750; packs 1 Starter 300 owned 1, 2 Trap 900, 3 Golem 500 whose purchase the server refuses).
public class ShopTests
{
    static GameObject At(string path) => Commands.Find(path);
    static string TextAt(string path) => At(path).GetComponent<Text>().text;
    /// <summary>
    /// The shop counts as idle once the loading panel's own active flag is off. activeSelf ignores
    /// whether its parents are active.
    /// </summary>
    static bool Idle() => !At("Canvas/Menu").GetComponent<MainMenuController>().loadingPanel.gameObject.activeSelf;

    static void OpenShop()
    {
        Harness.Run("click Canvas/Menu/MainMenu/Shop");
        // Idle alone could hold before the request even starts, so the wait also needs the last
        // pack to be listed.
        Assert.True(Harness.Until(() => Idle() && Harness.Show("Packs/PackList").Contains("Golem Pack")));
    }

    static void Shop()
    {
        // Each test gets a fresh server and game, then opens the shop.
        Harness.Server();
        Harness.Start();
        OpenShop();
    }

    [Fact]
    public void OpeningShowsCoinsAndPacksAndCachesImagesUntilTheChecksumChanges()
    {
        Harness.Server();
        Harness.Start();
        Harness.Run("click Canvas/Menu/MainMenu/Shop");
        // The loading message is visible as soon as Shop is clicked, before any reply arrives.
        Assert.Contains("Loading all packs...", Harness.Show("Canvas/Menu/Loading"));
        Assert.True(Harness.Until(() => Idle() && Harness.Show("Packs/PackList").Contains("Golem Pack")));
        Assert.Equal("750", TextAt("Packs/Coins"));
        string list = Harness.Show("Packs/PackList");
        // Splitting on the clone name yields one piece more than there are entries: three entries
        // give four pieces.
        Assert.Equal(3, list.Split("Pack(Clone)").Length - 1);
        // Carriage returns are dropped so the nested lines match regardless of line endings.
        Assert.Contains("Name  \"Trap Pack\"\n    Image  (image Trap Pack)\n    Price  \"900\"\n    Amount  \"0\"", list.Replace("\r", ""));
        // The first load downloads each image into data/packs under its pack id.
        Assert.Equal(6, CardManager.LoadTexture("data/packs/2.png").width);

        // The first load has no saved checksum, the second saves the server's, so the third reads the images from disk.
        // The second writes each image whole over a larger one.
        long size = new FileInfo("data/packs/2.png").Length;
        // Zeros are appended beyond the real size, so the length returns to size only if the next
        // load rewrites the file completely, truncating it.
        File.WriteAllBytes("data/packs/2.png", new byte[size + 100]);
        Harness.Run("click Packs/Back");
        OpenShop();
        // The saved check.sum equals the server's reply to the hash request, so the following load
        // can compare against it.
        Assert.Equal(File.ReadAllText(Path.Combine(Harness.Server().wwwDir, "packs.php@hash=true")), File.ReadAllText("data/packs/check.sum"));
        Assert.Equal(size, new FileInfo("data/packs/2.png").Length);
        // A 2 by 2 PNG in place of pack 3's image shows up on the third load only if that load
        // takes images from disk.
        File.WriteAllBytes("data/packs/3.png", new Texture2D(2, 2).EncodeToPNG());
        Harness.Run("click Packs/Back");
        OpenShop();
        Assert.Equal(2, At("Packs/PackList/Pack(Clone)#3").GetComponent<CardPack>().image.texture.width);
        // The last packs request asked the server to leave the images out.
        Assert.Contains("load_images=false", Harness.ServerLog.Last(l => l.Contains("packs.php?")));
    }

    [Fact]
    public void ClickingAPackShowsItsKnownCardsAndWhatCanBeDone()
    {
        Shop();
        // Trap costs 900 against 750 coins, and none is owned. Both buttons are disabled, and only
        // its known cards are listed, in this order.
        Harness.Run("click Packs/PackList/Pack(Clone)#2");
        string shown = Harness.Show("Packs/Display");
        Assert.Contains("\"Trap Pack\"", shown);
        Assert.Equal(new[] { "Frost Snare", "Spike Pit" }, At("Packs/Display/Cards").GetComponentsInChildren<CardObjectInPackMenu>().Select(c => c.cardName.text));
        Assert.Contains("Buy  [button disabled]", shown);
        Assert.Contains("Open  [button disabled]", shown);

        // Starter, priced 300 with one owned, enables both buttons and lists four known cards.
        Harness.Run("click Packs/PackList/Pack(Clone)");
        Assert.True(At("Packs/Display/Buy").GetComponent<Button>().interactable);
        Assert.True(At("Packs/Display/Open").GetComponent<Button>().interactable);
        Assert.Equal(4, At("Packs/Display/Cards").transform.childCount);
    }

    [Fact]
    public void BuyingCountsOnlyWhenTheServerAnswersOne()
    {
        Shop();
        // The server refuses Golem, so coins and the owned amount stay unchanged even though
        // packbuy.php was called.
        Harness.Run("click Packs/PackList/Pack(Clone)#3", "click Packs/Display/Buy");
        Assert.True(Harness.Until(() => Idle() && Harness.ServerSaw("packbuy.php")));
        Assert.Equal("750", TextAt("Packs/Coins"));
        Assert.Equal("0", TextAt("Packs/PackList/Pack(Clone)#3/Amount"));

        // Starter costs 300, so 750 - 300 = 450 coins remain. The owned count goes from 1 to 2 in
        // both the list and the display.
        Harness.Run("click Packs/PackList/Pack(Clone)", "click Packs/Display/Buy");
        Assert.True(Harness.Until(() => TextAt("Packs/Coins") == "450"));
        Assert.Equal("2", TextAt("Packs/PackList/Pack(Clone)/Amount"));
        Assert.Equal("2", TextAt("Packs/Display/Pack/Amount"));
    }

    [Fact]
    public void OpeningRevealsTheDrawnCardsOneByOneOrAllAtOnce()
    {
        Shop();
        // Opening the only Starter copy draws three cards face down, sets the amount to 0 and
        // disables Open.
        Harness.Run("click Packs/PackList/Pack(Clone)", "click Packs/Display/Open");
        Assert.True(Harness.Until(() => Idle() && At("Packs").transform.Find("Reveal").gameObject.activeSelf));
        Assert.Equal("Starter Pack", TextAt("Packs/Reveal/Pack/Name"));
        var slots = At("Packs/Reveal/Cards").GetComponentsInChildren<CardReveal>();
        Assert.Equal(new[] { "Goblin Scout", "Healing Rain", "Spike Pit" }, slots.Select(s => s.GetComponentInChildren<CardObjectInPackMenu>().cardName.text));
        Assert.All(slots, s => Assert.True(s.back.activeSelf));
        Assert.Equal("0", TextAt("Packs/PackList/Pack(Clone)/Amount"));
        Assert.False(At("Packs/Display/Open").GetComponent<Button>().interactable);
        Transform openAll = At("Packs/Reveal/OpenAll").transform, close = At("Packs/Reveal/Close").transform;
        // localScale.x shows or hides the two buttons: 1 is shown and 0 hidden, so only OpenAll is
        // available at first.
        Assert.Equal((1f, 0f), (openAll.localScale.x, close.localScale.x));

        // Clicking one slot turns only that card and plays its sound.
        Harness.Run("click Packs/Reveal/Cards/Slot#2");
        Assert.True(slots[1].clicked && !slots[1].back.activeSelf && slots[1].revealSound.isPlaying);
        Assert.True(slots[0].back.activeSelf);

        // OpenAll turns the cards in order with delays: after 1 second the first is turned but the
        // third still lies face down. Three seconds later all are turned, and Close has replaced
        // OpenAll.
        Harness.Run("click Packs/Reveal/OpenAll", "wait 1");
        Assert.True(slots[0].clicked && slots[2].back.activeSelf);
        Harness.Run("wait 3");
        Assert.All(slots, s => Assert.False(s.back.activeSelf));
        Assert.Equal((0f, 1f), (openAll.localScale.x, close.localScale.x));

        Harness.Run("click Packs/Reveal/Close");
        Assert.DoesNotContain("Reveal", Harness.Show("Packs"));

        // A pack opened later lies face down again.
        Harness.Run("click Packs/Display/Buy");
        // Buying a new copy again takes 750 down to 450.
        Assert.True(Harness.Until(() => Idle() && TextAt("Packs/Coins") == "450"));
        Harness.Run("click Packs/Display/Open");
        Assert.True(Harness.Until(() => Idle() && At("Packs").transform.Find("Reveal").gameObject.activeSelf));
        // The same slots are reused, with their clicked flag and card back reset.
        Assert.All(slots, s => Assert.True(!s.clicked && s.back.activeSelf));
    }

    [Fact]
    public void AFailedRequestShowsTheErrorPanel()
    {
        Harness.Server();
        Harness.Start();
        // The shop's request follows serverListUrl too, so port 1 makes it fail. The shop then
        // becomes idle and shows the prefixed error text.
        NetworkController.current.serverListUrl = "http://127.0.0.1:1/mm/";
        Harness.Run("click Canvas/Menu/MainMenu/Shop");
        Assert.True(Harness.Until(() => Idle()));
        Assert.StartsWith("Error retrieving pack data: ", At("Canvas/Menu/Error/Text").GetComponent<TextMeshProUGUI>().text);
    }
}
