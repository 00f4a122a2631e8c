using UnityEngine;

public class FloorController : MonoBehaviour
{
    /// <summary>
    /// A duck that touches the floor trigger is killed by the floor.
    /// </summary>
    private void OnTriggerEnter(Collider collider)
    {
        PlayerController pc = collider.GetComponent<PlayerController>();

        if (pc != null)
        {
            pc.Kill(GameManager.DeathType.Floor);
        }
    }
}
