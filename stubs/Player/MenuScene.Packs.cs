// Stand-in for the engine's menu scene file, its card pack shop: the packs panel, the pack and card prefabs and the reveal panel.
using UnityEngine;
using static Kit;

public static partial class MenuScene
{
    static partial void BuildPacks(MainMenuController menu)
    {
        var panel = Obj("Packs", menu.transform).transform;
        var packs = panel.gameObject.AddComponent<PackManager>();
        var shop = Button("Shop", menu.mainMenuPanel, "Shop", menu, "showPanel", panel);
        shop.onClick.AddPersistentListener(packs, "loadPacks");
        Button("Back", panel, "Back", menu, "showPanel", menu.mainMenuPanel);
        packs.coinDisplay = Text("Coins", panel);
        packs.packParent = Obj("PackList", panel).transform;
        packs.openSoundSource = Obj<AudioSource>("OpenSound", panel);

        var display = Obj("Display", panel).transform;
        packs.displayPackParent = display;
        packs.displayPack = Pack(Obj("Pack", display));
        packs.packContentParent = Obj("Cards", display).transform;
        packs.buyButton = Button("Buy", display, "Buy", packs, "buyPack");
        packs.openButton = Button("Open", display, "Open", packs, "openPack");

        packs.packPrefab = Pack(Prefab("Pack")).gameObject;
        packs.cardObjectPrefab = Card(Prefab("Card")).gameObject;

        var reveal = Obj("Reveal", panel, false).transform;
        packs.revealPanel = reveal;
        Pack(Obj("Pack", reveal));
        packs.revealCardParent = Obj("Cards", reveal).transform;
        var sound = Obj<AudioSource>("RevealSound", reveal);
        for (int i = 0; i < 3; i++)
        {
            var slot = Obj<CardReveal>("Slot", packs.revealCardParent);
            Card(Obj("Card", slot.transform));
            slot.back = Image("Back", slot.transform, Blank("card back")).gameObject;
            slot.revealSound = sound;
        }
        // The first button shows until every card is revealed, then the second.
        Button("OpenAll", reveal, "Open all", packs, "openAllPacks");
        Button("Close", reveal, "Close", packs, "closePackOpening");
    }

    internal static CardPack Pack(GameObject g)
    {
        var p = g.AddComponent<CardPack>();
        p.packname = Text("Name", g.transform);
        p.picture = Image("Image", g.transform);
        p.priceText = Text("Price", g.transform);
        p.amountText = Text("Amount", g.transform);
        return p;
    }

    internal static CardObjectInPackMenu Card(GameObject g)
    {
        var c = g.AddComponent<CardObjectInPackMenu>();
        c.cardName = Text("Name", g.transform);
        c.cardImage = Image("Image", g.transform);
        return c;
    }
}
