/*
 * A trigger volume that flags a duck as in water on entry and clears the flag on exit, playing the
 * splash clip both ways but splash particles only on entry. PlayerController reads the flag to
 * flip gravity, choose move force and allow jumps.
 */
using UnityEngine;

public class WaterController : MonoBehaviour
{
    private void OnTriggerEnter(Collider collider)
    {
        PlayerController pc = collider.GetComponent<PlayerController>();

        if (pc != null)
        {
            pc.isInWater = true;
            AudioManager.PlayClip(AudioManager.instance.duckSplash, false);
            pc.splashParticle(collider.transform.position);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        PlayerController pc = other.GetComponent<PlayerController>();

        if (pc != null)
        {
            pc.isInWater = false;
            AudioManager.PlayClip(AudioManager.instance.duckSplash, false);
        }
    }
}
