/*
 * Serializable inspector record that pairs an effect prefab with a display name and a rotation
 * flag.
 */
using System;
using UnityEngine;

[Serializable]
public class AttackEffect {
    public GameObject effectPrefab;
    public bool rotateParticleEffect;
    public string effectName = "";
}
