/*
 * Animates a floor death after PlayerController attaches it. The body goes kinematic so physics no
 * longer moves it. It sinks at 5 units per second below y -10, takes the dead material, spins up
 * at 15 per second until above y 0, then spins back down below -10. At the end it parks the duck
 * far aside, marks it Dead, restores physics, removes itself and asks GameManager to check for a
 * winner.
 */
using UnityEngine;

public class SubmergeAndKill : MonoBehaviour
{
    private enum DeadByFloor
    {
        Submerging,
        SpinningUp,
        SpinningDown,
    }

    private Rigidbody rigidBody;
    private DeadByFloor state = DeadByFloor.Submerging;

    private void Start()
    {
        rigidBody = GetComponent<Rigidbody>();
        rigidBody.isKinematic = true;
    }

    private void Update()
    {
        switch (state)
        {
            case DeadByFloor.Submerging:
                transform.position += Vector3.down * 5 * Time.deltaTime;
                if (transform.position.y < -10)
                {
                    GetComponentInChildren<Renderer>().material = GameManager.instance.GetDeadDuckMaterial();
                    state = DeadByFloor.SpinningUp;
                }

                break;
            case DeadByFloor.SpinningDown:
                transform.position += Vector3.down * 15 * Time.deltaTime;
                // Turns 20 degrees per frame, not scaled by deltaTime.
                transform.Rotate(Vector3.up, 20);
                if (transform.position.y < -10)
                {
                    transform.position = new Vector3(1000f, 0);
                    PlayerController pc = GetComponent<PlayerController>();
                    pc.state = PlayerController.State.Dead;
                    rigidBody.isKinematic = false;
                    // This removes only this component, and the next call still runs. Because
                    // PlayerController adds one only when none exists, the removal lets a later
                    // death start a fresh animation.
                    Destroy(this);
                    GameManager.instance.CheckVictoryConditions(pc);
                }
                break;
            case DeadByFloor.SpinningUp:
                transform.position += Vector3.up * 15 * Time.deltaTime;
                transform.Rotate(Vector3.up, 20);
                if (transform.position.y > 0)
                {
                    state = DeadByFloor.SpinningDown;
                }

                break;
        }
    }
}
