// Stand-in for the engine's attack effect prefabs (CardManager.attackEffects): plain objects that remove themselves; the art is a blank placeholder.
using System.Collections.Generic;
using UnityEngine;
using static Kit;

public static class EffectPrefabs
{
    public static List<AttackEffect> Make()
    {
        var effects = new List<AttackEffect>();
        foreach (var (name, particles) in new[] { ("SLASH", false), ("FIRE", true) })
        {
            var prefab = Prefab(name);
            prefab.AddComponent<DestroyAfter>().time_to_destroy = 3;
            Obj<SpriteRenderer>("Sprite", prefab.transform).sprite = Blank(name.ToLower() + " effect");
            if (particles) Obj<ParticleSystem>("Particles", prefab.transform);
            effects.Add(new AttackEffect { effectPrefab = prefab, rotateParticleEffect = particles, effectName = name });
        }
        return effects;
    }
}
