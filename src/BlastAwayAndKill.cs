using UnityEngine;

/// <summary>
/// Death animation for a duck killed by a wave: swap to the dead material, get blown up and away
/// while spinning, then hand over to GameManager.
/// </summary>
public class BlastAwayAndKill : MonoBehaviour
{
    private Rigidbody rigidBody;
    private Vector3 blastDirection;

    private void Start()
    {
        rigidBody = GetComponent<Rigidbody>();
        rigidBody.isKinematic = true;
        GetComponentInChildren<Renderer>().material = GameManager.instance.GetDeadDuckMaterial();
        blastDirection = new Vector3(transform.position.x < 0 ? -1 : 1, 1).normalized;
    }

    private void Update()
    {
        transform.position += blastDirection * 20 * Time.deltaTime;
        transform.Rotate(Vector3.forward, 20);
        if (transform.position.y > 15)
        {
            // Parks the dead duck far off to the side until it is respawned.
            transform.position = new Vector3(1000f, 0);
            PlayerController pc = GetComponent<PlayerController>();
            pc.state = PlayerController.State.Dead;
            rigidBody.isKinematic = false;
            Destroy(this);
            GameManager.instance.CheckVictoryConditions(pc);
        }
    }
}
