/*
 * Drives the pack shop screen: it downloads the coin balance and the pack list from the server,
 * builds one pack object per record, shows the selected pack's contents with buy and open buttons,
 * and runs the card reveal. Pack images are cached as id.png under data/packs/. A checksum from
 * the server, compared with the one stored in check.sum, decides whether the pack list is
 * requested with or without image data. Buying and opening send displayPack's id to the server but
 * then adjust lastClickedPack locally, so both must be the same pack. Loading, buying and opening
 * run as coroutines behind the loading panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PackManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is valid only once this component has awoken.
    /// </summary>
    public static PackManager current;

    public GameObject packPrefab;
    public Transform packParent;

    public Transform displayPackParent;
    public CardPack displayPack;
    public GameObject cardObjectPrefab;

    public Transform packContentParent;
    public CardObjectInPackMenu displayCard;

    public Button buyButton;
    public Button openButton;
    public Text coinDisplay;
    /// <summary>
    /// Balance as last parsed from the server, lowered locally by a successful buy;
    /// updateDisplayPack compares it with the price to enable buyButton.
    /// </summary>
    private int coins;

    public GameObject revealCard;
    public Transform revealPanel;
    public Transform revealCardParent;

    public AudioSource openSoundSource;
    public AudioSource revealSoundSource;
    public AudioSource revealedSoundSource;
    public AudioClip[] revealedSoundClips;

    /// <summary>
    /// Pack whose price and amount are adjusted after a buy or open reply; it must be non-null
    /// before either runs.
    /// </summary>
    public static CardPack lastClickedPack;

    void Awake()
    {
        current = this;
    }

    /// <summary>
    /// Yields the web request first, then the checksum text, or an empty string when the request
    /// fails or the body is empty; the caller casts the value it receives to a string.
    /// </summary>
    IEnumerator getImageChecksum ()
    {
        UnityWebRequest www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "packs.php?hash=true");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
            MainMenuController.current.showErrorPanel("Error retrieving pack data: " + www.error);
        else
            if (www.downloadHandler.text.Length > 0)
            {
                // yield break stops the coroutine here, so the trailing empty-string yield never
                // follows a real checksum.
                yield return www.downloadHandler.text;
                yield break;
            }

        yield return "";
    }

    /// <summary>
    /// Yields true when pack images must be downloaded again, which happens if the cache folder did
    /// not exist yet or the stored check.sum differs from the server's. Example: a stored "ab12"
    /// and a server value "ab12" yield false, so the list is fetched without images and each image
    /// is read from disk.
    /// </summary>
    IEnumerator requirePackImagesToLoad ()
    {
        string path = "data/packs/";

        if (Directory.Exists(path))
        {
            string checksum = "";
            if (File.Exists(path + "check.sum"))
                checksum = File.ReadAllText (path + "check.sum");

            CoroutineWithData cd = new CoroutineWithData(this, getImageChecksum());
            yield return cd.coroutine;

            string current_checksum = (string) cd.result;

            // The comparison is yielded before check.sum is rewritten, so the next run compares
            // against the value seen now.
            yield return checksum != current_checksum;
            if (checksum != current_checksum)
                File.WriteAllText(path + "check.sum", current_checksum);
        } else
        {
            // A freshly created folder holds no cached images, so images are requested in this
            // case.
            Directory.CreateDirectory (path);
            yield return true;
        }
    }

    /// <summary>
    /// Clears the contents view and hides the display panel before reloading, so no stale pack
    /// detail stays visible while the list is rebuilt.
    /// </summary>
    public void loadPacks ()
    {
        foreach (Transform child in packContentParent)
            Destroy(child.gameObject);
        displayPackParent.gameObject.SetActive(false);

        StartCoroutine(loadAllPacks_Async());
    }
    /// <summary>
    /// Runs its steps in a fixed order: the checksum decision, then the coin balance, then the pack
    /// list, whose request carries that decision. A failed request shows the error panel, but the
    /// coroutine still moves on to the next request and ends by hiding the loading panel.
    /// </summary>
    public IEnumerator loadAllPacks_Async ()
    {
        string path = "data/packs/";

        MainMenuController.current.showLoadingPanel("Loading all packs...");

        foreach (Transform child in packParent)
            Destroy(child.gameObject);

        CoroutineWithData cd = new CoroutineWithData(this, requirePackImagesToLoad());
        yield return cd.coroutine;

        bool loadImages = (bool)cd.result;

        UnityWebRequest www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "coins.php?userid=" + Userdata.current.GetAuthenticationId());
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
            MainMenuController.current.showErrorPanel("Error retrieving pack data: " + www.error);
        else
            if (www.downloadHandler.text.Length > 0)
            {
                // int.Parse throws on a non-numeric body. N0 groups digits in the current culture,
                // e.g. 12500 shows as 12,500 under en-US.
                coins = int.Parse(www.downloadHandler.text);
                coinDisplay.text = coins.ToString("N0", CultureInfo.CurrentCulture);
            }

        // bool.ToString gives "True" or "False", so it is lowercased to send true or false.
        www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "packs.php?userid=" + Userdata.current.GetAuthenticationId() + "&load_images=" + loadImages.ToString().ToLower());
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
            MainMenuController.current.showErrorPanel("Error retrieving pack data: " + www.error);
        else
            if (www.downloadHandler.text.Length > 0)
            {
                yield return new WaitForEndOfFrame();

                // Records are separated by NUL characters, and the fields within a record by tabs.
                foreach (string packData in www.downloadHandler.text.Split('\0'))
                {
                    string[] packDataTokens = packData.Split('\t'); // 0: id, 1: name, 2: image, 3: price, 4: cards, 5: amount, 6: hr

                    CardPack cardObject = Instantiate(packPrefab, packParent).GetComponent<CardPack>();
                    if (loadImages)
                    {
                        // Save image and load
                        byte[] imageBytes = System.Convert.FromBase64String(packDataTokens[2].Replace("data:image/png;base64,", ""));
                        // Create truncates, so a shorter image written over a longer one leaves no
                        // old tail bytes in the file.
                        using (var imageFile = new FileStream(path + int.Parse(packDataTokens[0]).ToString(CultureInfo.InvariantCulture) + ".png", FileMode.Create)) {
                            imageFile.Write(imageBytes, 0, imageBytes.Length);
                            imageFile.Flush();
                        }
                        // With images, field 2 is the base64 data URI, and price, cards, amount
                        // and the final flag sit in fields 3 to 6.
                        cardObject.load(int.Parse(packDataTokens[0]), packDataTokens[1], packDataTokens[2], int.Parse(packDataTokens[3]), packDataTokens[4], int.Parse(packDataTokens[5]), bool.Parse(packDataTokens[6]));
                    } else {
                        // Load image from disk
                        Texture2D tex = CardManager.LoadTexture(path + int.Parse(packDataTokens[0]).ToString(CultureInfo.InvariantCulture) + ".png");
                        // The id is parsed and printed again with the invariant culture, so both
                        // branches use the same file name, e.g. "0042" becomes 42.png.
                        Sprite imageSprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                        // Without images the reply has no image column, so price, cards, amount
                        // and the flag shift down to fields 2 to 5.
                        cardObject.load(int.Parse(packDataTokens[0]), packDataTokens[1], imageSprite, int.Parse(packDataTokens[2]), packDataTokens[3], int.Parse(packDataTokens[4]), bool.Parse(packDataTokens[5]));
                    }

                    // Simulates a click on the rebuilt pack whose id matches displayPack, so the
                    // display is driven by the new object; the comparison runs even while the
                    // display panel is hidden.
                    if (cardObject.id == displayPack.id) {
                        cardObject.OnPointerClick (null);
                    }
                }
            }

        MainMenuController.current.hideLoadingPanel();
    }

    /// <summary>
    /// cards is a newline-separated list of card ids. Each id known to CardManager gets a preview
    /// with amount 0, unknown ids are skipped, and a non-numeric token makes int.Parse throw.
    /// </summary>
    public void updateDisplayPack(int id, string name, Sprite image, int price, string cards, int amount)
    {
        foreach (Transform child in packContentParent)
            Destroy(child.gameObject);
        displayPackParent.gameObject.SetActive(true);

        displayPack.load(id, name, image, price, cards, amount, false);

        // Open needs at least one owned pack and buy needs enough coins, e.g. 500 coins against a
        // price of 600 disables buy.
        openButton.interactable = amount > 0;
        buyButton.interactable = coins >= price;

        foreach (string cardToken in cards.Split('\n'))
        {
            int cardId = int.Parse(cardToken);
            if (CardManager.current.all_cards.ContainsKey(cardId))
            {
                Deck.DeckCard cardResult = new Deck.DeckCard();
                cardResult.card_amount = 0;
                cardResult.card_id = cardId;

                Instantiate(cardObjectPrefab, packContentParent).GetComponent<CardObjectInPackMenu>().updateElement(cardResult);
            }
        }
    }

    public void buyPack ()
    {
        StartCoroutine (buyPack_Async());
    }
    /// <summary>
    /// Only a body of exactly "1" counts as success; any other reply, including a network error,
    /// leaves coins and the pack unchanged and shows no error panel.
    /// </summary>
    public IEnumerator buyPack_Async ()
    {
        MainMenuController.current.showLoadingPanel("Buying pack...");

        UnityWebRequest www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "packbuy.php?userid=" + Userdata.current.GetAuthenticationId() + "&packid=" + displayPack.id);
        yield return www.SendWebRequest();

        MainMenuController.current.hideLoadingPanel();

        if (www.downloadHandler.text == "1") {
            // The server was asked about displayPack.id, but the price and count come from
            // lastClickedPack, so the local balance matches only when they are the same pack.
            coins -= lastClickedPack.price;
            coinDisplay.text = coins.ToString("N0", CultureInfo.CurrentCulture);

            lastClickedPack.amount++;
            lastClickedPack.update();
            lastClickedPack.OnPointerClick(null);
        }
    }

    public void openPack ()
    {
        StartCoroutine (openPack_Async());
    }
    /// <summary>
    /// Expects tab-separated card ids, one per child of revealCardParent, in child order; a reply
    /// with a single token is not treated as a result.
    /// </summary>
    public IEnumerator openPack_Async ()
    {
        MainMenuController.current.showLoadingPanel("Opening pack...");

        UnityWebRequest www = UnityWebRequest.Get(NetworkController.current.serverListUrl + "packopen.php?userid=" + Userdata.current.GetAuthenticationId() + "&packid=" + displayPack.id);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
            MainMenuController.current.showErrorPanel("Error retrieving pack data: " + www.error);
        else
            if (www.downloadHandler.text.Length > 0)
            {
                string[] resultTokens = www.downloadHandler.text.Split('\t');
                if (resultTokens.Length > 1)
                {
                    revealPanel.gameObject.SetActive(true);
                    openSoundSource.Play();

                    int cardCounter = 0;
                    foreach (Transform tf in revealCardParent)
                    {
                        // Reads the ids by slot index, so the reply must hold at least as many ids
                        // as there are reveal slots. E.g. 5 slots with the ids 12, 7, 33, 7, 90
                        // give slot 0 card 12 and slot 4 card 90, while a reply with 3 ids throws
                        // at the fourth slot.
                        int cardId = int.Parse (resultTokens[cardCounter]);

                        Deck.DeckCard cardResult = new Deck.DeckCard();
                        cardResult.card_id = cardId;
                        cardResult.card_amount = 0;

                        tf.GetComponentInChildren<CardObjectInPackMenu>(true).updateElement(cardResult);

                        cardCounter++;
                    }

                    // Buttons are shown and hidden by setting their x-scale to 1 or 0, not by
                    // deactivating them; the first is shown and the second hidden until
                    // openAllPacks_Async swaps them.
                    revealPanel.GetComponentsInChildren<Button>()[0].GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    revealPanel.GetComponentsInChildren<Button>()[1].GetComponent<RectTransform>().localScale = new Vector3(0, 1, 1);

                    // The pack shown in the reveal panel carries only this pack's identity, with
                    // no card list and amount 0.
                    revealPanel.GetComponentInChildren<CardPack>().load (lastClickedPack.id, lastClickedPack.name, lastClickedPack.image, lastClickedPack.price, "", 0, false);

                    // The owned count drops only after a reply with more than one token.
                    lastClickedPack.amount--;
                    lastClickedPack.update();
                    lastClickedPack.OnPointerClick(null);
                }
            }

        MainMenuController.current.hideLoadingPanel();
    }

    public void closePackOpening ()
    {
        revealPanel.gameObject.SetActive(false);
    }

    public void openAllPacks ()
    {
        StartCoroutine (openAllPacks_Async());
    }
    /// <summary>
    /// Triggers each reveal not yet clicked and pauses 1.6 to 1.8 seconds after each one (1.5 plus
    /// a random 0.1 to 0.3), then hides the first reveal-panel button and shows the second.
    /// </summary>
    IEnumerator openAllPacks_Async ()
    {
        CardReveal[] reveals = revealPanel.GetComponentsInChildren<CardReveal>();

        foreach (CardReveal r in reveals)
            if (!r.clicked)
            {
                r.OnPointerClick (null);

                yield return new WaitForSeconds (1.5f + UnityEngine.Random.Range(0.1f, 0.3f));
            }

        revealPanel.GetComponentsInChildren<Button>()[0].GetComponent<RectTransform>().localScale = new Vector3(0, 1, 1);
        revealPanel.GetComponentsInChildren<Button>()[1].GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
    }
}
