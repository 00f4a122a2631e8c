/*
 * A moving kill zone that travels along local x toward x 0, keeping its y and z, at speed units
 * per second, and destroys itself ten seconds after Start. Each duck it touches is killed through
 * Kill with the Lava death type, at most once per wave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaveController : MonoBehaviour
{
    [SerializeField]
    private float speed;

    private Vector3 direction;
    private List<PlayerController> wasAlreadyKilled;

    private void Awake()
    {
        wasAlreadyKilled = new List<PlayerController>();
    }

    private IEnumerator Start()
    {
        // Yields (-x, 0, 0) before normalizing: local x 8 gives (-1, 0, 0). At x 0 the vector
        // stays zero and the wave does not move.
        direction = new Vector3(0, transform.localPosition.y, transform.localPosition.z) - transform.localPosition;
        direction.Normalize();
        yield return new WaitForSeconds(10f);
        Destroy(gameObject);
    }

    private void Update()
    {
        transform.localPosition += direction * Time.deltaTime * speed;
    }

    private void OnTriggerEnter(Collider other)
    {
        PlayerController pc = other.GetComponent<PlayerController>();

        if (pc != null)
        {
            // Re-entering the trigger must not count the same duck's death twice.
            if (wasAlreadyKilled.Contains(pc))
                return;

            pc.Kill(GameManager.DeathType.Lava);
            wasAlreadyKilled.Add(pc);
        }
    }
}
