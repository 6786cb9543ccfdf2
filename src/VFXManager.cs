/*
 * A scene-wide instance set in Awake spawns copies of prefabs looked up by name, keeps each one
 * hidden until its delay passes, and destroys it once the delay plus lifetime has run out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VFXManager : MonoBehaviour
{
    public static VFXManager instance;

    public List<GameObject> effects = new List<GameObject>();
    public float lifetime = 5;

    void Awake()
    {
        instance = this;
    }

    public GameObject SpawnVFX(string name, Vector3 position, float delay = 0, uint seed = 0)
    {
        return SpawnVFX(name, position, Quaternion.identity, Vector3.one, null, delay, seed);
    }

    // The seed would drive the particle systems' randomSeed so every client plays the same effect.
    public GameObject SpawnVFX(string name, Vector3 position, Quaternion rotation, Vector3 scale, Transform parent, float delay, uint seed)
    {
        // An unknown name makes Find return null, which Instantiate rejects with an exception.
        GameObject vfx = Instantiate(effects.Find(e => e.name == name), position, rotation, parent);
        vfx.transform.localScale = scale;
        vfx.SetActive(delay <= 0);
        if (delay > 0) StartCoroutine(Show(vfx, delay));
        // With delay 2 and lifetime 5, the copy is destroyed 7 seconds after spawning, so it shows
        // for 5.
        Destroy(vfx, delay + lifetime);
        return vfx;
    }

    IEnumerator Show(GameObject vfx, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (vfx) vfx.SetActive(true);
    }
}
