// Stand-in for the engine's development scene file: the preview of attack effects, monsters and custom images.
using UnityEngine;
using static Kit;

public static class DevelopmentScene
{
    public static void Build()
    {
        Obj<CardManager>("CardManager").attackEffects = EffectPrefabs.Make();
        var camera = Obj<Camera>("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 10, 0);
        camera.transform.eulerAngles = new Vector3(90, 0, 0);

        var dev = Obj<DevelopmentMenu>("Development");
        dev.parent = Obj("Preview").transform;
        var canvas = Obj<UnityEngine.UI.CanvasScaler>("Canvas").transform;
        dev.attackEffects = Dropdown("AttackEffects", canvas);
        dev.attackEffects.onValueChanged.AddPersistentListener(dev, "AttackEffectSelected");
        dev.monsterSelection = Dropdown("Monsters", canvas);
        dev.monsterSelection.onValueChanged.AddPersistentListener(dev, "MonsterSelected");
        dev.customSelection = Dropdown("CustomImages", canvas);
        dev.customSelection.onValueChanged.AddPersistentListener(dev, "SelectedCustomImage");
        dev.rotationSlider = Slider("Rotation", canvas, 0, 7, 0);
        dev.sizeSlider = Slider("Size", canvas, 1, 512, 100);
        dev.sizeSlider.onValueChanged.AddPersistentListener(dev, "SpriteSizeChanged");
        Button("Back", canvas, "Back", dev, "BackToMainMenu");

        var unit = Prefab<PlayerUnit>("Unit");
        Obj<SpriteRenderer>("Image", unit.transform);
        dev.unitPrefab = unit.gameObject;
    }
}
