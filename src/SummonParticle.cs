/*
 * Turns every child particle system into one-shot, schedules the object's removal after five
 * seconds with DestroyAfter, then plays each listed spawn effect.
 */
using UnityEngine;

public class SummonParticle : MonoBehaviour
{
    public ParticleSystem[] spawnEffect;

    public void showSpawnEffect() {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
        {
            var main = ps.main;
            main.loop = false;
        }
        gameObject.AddComponent<DestroyAfter>().time_to_destroy = 5f;
        foreach (ParticleSystem effect in spawnEffect)
        {
            effect.Play();
        }
    }
}
