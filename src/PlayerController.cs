/*
 * Drives one duck from its own joypad. Each frame while the state is Alive, it resets the
 * rotation, pushes the duck down in air or up in water, moves it sideways, and handles jump and
 * dive presses. A jump needs either water or a surface within jumpSlack below the duck, and a
 * countdown blocks the next jump for maxJumpTime. Kill hands the death to GameManager; the two
 * death methods move the state off Alive, which stops input, and attach their animation component
 * once. Respawn restores pose, material, velocity and state.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Materials swapped onto the duck's renderer: idle normally and after respawn, the other two only
/// during the brief boost flash.
/// </summary>
[System.Serializable]
public struct PLayerMaterials
{
    public Material idleMaterial;
    public Material inBetweenMaterial;
    public Material speedMaterial;
}

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Appended to the GameManager axis and button names so each duck reads only its own
    /// controller's inputs.
    /// </summary>
    public int playerJoypadNumber = 1;

    public float moveAmount = 0;
    public float gravityAmount = 0;
    public float jumpAmount = 0;
    public int numberOfLifesLeft;

    /// <summary>
    /// Input runs only in Alive; the kill methods set the two Dying states, and SubmergeAndKill
    /// sets Dead when its animation ends.
    /// </summary>
    public enum State
    {
        Alive,
        DyingFloor,
        DyingWave,
        Dead
    }

    private Rigidbody rb;
    public State state = State.Alive;
    //the quaternion of the object when it was first instantiated.
    private Quaternion originalRot;
    private Renderer duckyRenderer;

    public PLayerMaterials playerMaterials;
    public float freeMoveAmount = 1;
    public ParticleSystem splashParticles;
    public ParticleSystem bubbleBoostParticles;
    public ParticleSystem bubbleBoostBurstParticles;

    //if the duck is in water or not
    public bool isInWater = false;

    //slack of the duck in meters, how far the player stands above the solid ground and still can boost away
    private float jumpSlack = 2;
    //max time for jump possible to prevent bombering the duck
    public float maxJumpTime = 1;
    //curretn jump time, when surpassing max time, you cant jump anymore
    private float currentJumpTime = 0;

    private bool isMovingLeft = false;


    void Start()
    {
        rb = GetComponent<Rigidbody>();
        duckyRenderer = GetComponentInChildren<Renderer>();
        duckyRenderer.material = playerMaterials.idleMaterial;
        originalRot = transform.rotation;
    }

    private void Update()
    {
        if (state == State.Alive)
        {
            HandleInput();
        }
    }

    private void HandleInput()
    {
        // Facing is rebuilt from scratch each frame: HandleRotation adds a small yaw and the last
        // line flips the duck when it moves left, so neither effect builds up over frames.
        transform.rotation = originalRot;

        if (!isInWater)
        {
            rb.AddForce(Vector3.down * gravityAmount);
        }
        else
        {
            rb.AddForce(Vector3.up * gravityAmount);
        }

        // A centred stick leaves isMovingLeft as it was, so the duck keeps its last facing.
        float joystickInput = Input.GetAxis(GameManager.axisHorizontal + playerJoypadNumber);
        if (joystickInput > 0)
        {
            isMovingLeft = false;
            // Water uses moveAmount and air uses freeMoveAmount.
            rb.AddForce(Vector3.right * (isInWater ? moveAmount : freeMoveAmount));
            HandleRotation();
        }
        else if (joystickInput < 0)
        {
            isMovingLeft = true;
            rb.AddForce(Vector3.left * (isInWater ? moveAmount : freeMoveAmount));
            HandleRotation();
        }

        if (Input.GetButtonDown(GameManager.keyJump + playerJoypadNumber))
        {
            if (currentJumpTime <= 0)
            {
                //we are allowed to jumpin
                bool isNearSolidGround = false;
                RaycastHit hit;
                // The ray has no length limit, so any surface below is hit; the distance check
                // then limits it to jumpSlack.
                if (Physics.Raycast(new Ray(transform.position, Vector3.down), out hit))
                {
                    if (Vector3.Distance(transform.position, hit.point) <= jumpSlack)
                    {
                        Debug.DrawLine(transform.position, hit.point, Color.green, 5.0f);
                        bubbleBoostBurstParticle(transform.position);
                        bubbleBoostParticle(transform.position);
                        isNearSolidGround = true;
                    }
                }

                if (isInWater || isNearSolidGround)
                {
                    //this is because input was vary slow compared to moveAmount and gravity when jumping
                    float jumpInputX = Input.GetAxis(GameManager.axisHorizontal + playerJoypadNumber);
                    float jumpInputY = Input.GetAxis(GameManager.axisVertical + playerJoypadNumber);
                    // The force scales with stick tilt, for example axes (1, 0.5) give
                    // (jumpAmount, jumpAmount/2, 0). With a centred stick, the press adds no force
                    // but still starts the cooldown and plays the sound.
                    rb.AddForce(jumpInputX * jumpAmount, jumpInputY * jumpAmount, 0);
                    currentJumpTime = maxJumpTime;
                    AudioManager.PlayClip(AudioManager.instance.duckRocketJump, false);
                    StartCoroutine(BoostSequence());
                }

                HandleRotation();
            }
        }

        if (Input.GetButtonDown(GameManager.keyDive + playerJoypadNumber) && isInWater)
        {
            rb.AddForce(Vector3.down * jumpAmount);
            HandleRotation();
        }

        // This counts down every Alive frame and may go negative. A jump resets it to maxJumpTime,
        // so presses closer together than that are ignored.
        currentJumpTime -= Time.deltaTime;

        if (isMovingLeft) transform.Rotate(Vector3.forward, 180);
    }

    /// <summary>
    /// Shows the in-between material for 0.2 s, then the speed material for 0.3 s, then idle. The
    /// state checks keep it from overwriting the dead-duck material that SubmergeAndKill applies.
    /// </summary>
    IEnumerator BoostSequence()
    {
        duckyRenderer.material = playerMaterials.inBetweenMaterial;
        yield return new WaitForSeconds(0.2f);
        if (state == State.Alive) duckyRenderer.material = playerMaterials.speedMaterial;
        yield return new WaitForSeconds(0.3f);
        if (state == State.Alive) duckyRenderer.material = playerMaterials.idleMaterial;
    }

    private void HandleRotation()
    {

        var velocity = rb.velocity.normalized;

        // Yaws by a fraction of the velocity's angle: moving straight up (90°) at a 0.016 s frame
        // adds about 4.3°.
        transform.Rotate(Vector3.up, Mathf.Lerp(0, Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg, Time.deltaTime * 3f));
    }

    public void Kill(GameManager.DeathType deathType)
    {
        GameManager.instance.KillPlayer(this, deathType);
    }

    public void SubmergeAndKill()
    {
        state = State.DyingFloor;
        // The guard stops a second animation from stacking if a kill arrives twice.
        if (gameObject.GetComponent<SubmergeAndKill>() == null)
            gameObject.AddComponent<SubmergeAndKill>();
    }

    public void BlastAwayAndKill()
    {
        state = State.DyingWave;
        if (gameObject.GetComponent<BlastAwayAndKill>() == null)
            gameObject.AddComponent<BlastAwayAndKill>();
    }

    public void Respawn(Vector3 position)
    {
        transform.rotation = originalRot;
        duckyRenderer.material = playerMaterials.idleMaterial;
        state = State.Alive;
        transform.position = position;
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        // A respawned duck must wait a full maxJumpTime before jumping.
        currentJumpTime = maxJumpTime;
    }

    private void startParticleSystem(ParticleSystem particleSystem, Vector3 position)
    {
        ParticleSystem splash = Instantiate(particleSystem, position, Quaternion.identity);
        // Each effect is a new instance that is destroyed after its start lifetime in seconds.
        Destroy(splash.gameObject, splash.startLifetime);
    }

    public void splashParticle(Vector3 position)
    {
        startParticleSystem(splashParticles, position);
    }

    public void bubbleBoostParticle(Vector3 position)
    {
        startParticleSystem(bubbleBoostParticles, position);
    }

    public void bubbleBoostBurstParticle(Vector3 position)
    {
        startParticleSystem(bubbleBoostBurstParticles, position);
    }
}
