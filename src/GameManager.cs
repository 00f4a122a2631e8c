/*
 * Drives a match through the three UIManager states: a pad's jump moves MAIN to READY, READY runs
 * the lobby until ducks are spawned and then runs the round, and a jump in RESULTS destroys the
 * ducks and returns to MAIN. The lists joinedPads, readyPlayers and players share one index, the
 * join order, which also picks a duck's spawn point and skin. A kill goes through KillPlayer,
 * which takes a life and starts a death animation; the animation later calls
 * CheckVictoryConditions, which respawns the duck or ends the round.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs the menu, the lobby and the round: joins pads, spawns ducks and waves, takes lives.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public const string axisHorizontal = "Horizontal";
    public const string axisVertical = "Vertical";
    public const string keyJump = "Jump";
    public const string keyDive = "Dive";

    public enum DeathType
    {
        Lava,
        Floor
    }

    public PlayerController duckPrefab;
    public Transform[] spawnPoints;
    public GameObject wavePrefab;
    public Transform[] waveSpawnPoints;
    public float waveInterval = 5;
    public int numberOfLifes = 3;
    public Material deadDuckMaterial;
    public int maxPlayers = 4;

    //pads in the order they joined, the player index
    private List<int> joinedPads = new List<int>();
    private List<bool> readyPlayers = new List<bool>();
    private List<PlayerController> players = new List<PlayerController>();
    private float roundTime;
    private int wavesSpawned;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        UIManager.SwitchState(UIManager.UIState.MAIN);
    }

    private void Update()
    {
        // Buttons are named Jump1 to JumpN for pads 1 to maxPlayers. The press that leaves MAIN
        // does not also join that pad, since only one branch runs per frame.
        bool isJumpPressed = Enumerable.Range(1, maxPlayers).Any(pad => Input.GetButtonDown(keyJump + pad));
        if (UIManager.currentState == UIManager.UIState.MAIN && isJumpPressed)
        {
            UIManager.SwitchState(UIManager.UIState.READY);
        }
        else if (UIManager.currentState == UIManager.UIState.RESULTS && isJumpPressed)
        {
            // Clearing all three lists lets the next lobby start with no pads, and an empty
            // players list puts READY back into lobby mode.
            players.ForEach(pc => Destroy(pc.gameObject));
            players.Clear();
            joinedPads.Clear();
            readyPlayers.Clear();
            UIManager.SwitchState(UIManager.UIState.MAIN);
        }
        else if (UIManager.currentState == UIManager.UIState.READY)
        {
            // StartRound fills players, so an empty list means the round has not begun.
            if (players.Count == 0)
                UpdateLobby();
            else
                UpdateRound();
        }
    }

    /// <summary>
    /// A pad's first jump joins it as not ready and adds its UI slot; each later jump flips its
    /// ready flag.
    /// </summary>
    private void UpdateLobby()
    {
        for (int pad = 1; pad <= maxPlayers; pad++)
        {
            if (!Input.GetButtonDown(keyJump + pad))
                continue;

            int index = joinedPads.IndexOf(pad);
            if (index < 0)
            {
                joinedPads.Add(pad);
                readyPlayers.Add(false);
                UIManager.instance.AddPlayer();
                UIManager.TogglePlayerReady(joinedPads.Count - 1, false);
            }
            else
            {
                readyPlayers[index] = !readyPlayers[index];
                UIManager.TogglePlayerReady(index, readyPlayers[index]);
            }
        }

        // A round needs at least two pads, all of them ready; a pad that joins in this frame is
        // not ready, so it holds back the start.
        if (joinedPads.Count >= 2 && !readyPlayers.Contains(false))
            StartRound();
    }

    private void StartRound()
    {
        UIManager.instance.readyPanel.SetActive(false);
        for (int i = 0; i < joinedPads.Count; i++)
        {
            // Duck i spawns at spawnPoints[i], so there must be at least as many points as joined
            // pads.
            PlayerController pc = Instantiate(duckPrefab, spawnPoints[i].position, spawnPoints[i].rotation);
            pc.playerJoypadNumber = joinedPads[i];
            pc.numberOfLifesLeft = numberOfLifes;
            players.Add(pc);
        }
        roundTime = 0;
        wavesSpawned = 0;
    }

    private void UpdateRound()
    {
        roundTime += Time.deltaTime;
        UIManager.AdjustTimeText(roundTime);
        // Waves come at whole multiples of waveInterval, so with 5 s they come at 5, 10 and 15 s.
        // They take the spawn points in turn: with two points the first wave uses index 0, the
        // second index 1 and the third index 0 again. At most one wave spawns per frame.
        if (roundTime >= (wavesSpawned + 1) * waveInterval)
        {
            Transform spawnPoint = waveSpawnPoints[wavesSpawned % waveSpawnPoints.Length];
            Instantiate(wavePrefab, spawnPoint.position, spawnPoint.rotation);
            wavesSpawned++;
        }
    }

    public void KillPlayer(PlayerController pc, DeathType deathType)
    {
        // Only a living duck in a running round can lose a life.
        if (pc.state != PlayerController.State.Alive || UIManager.currentState != UIManager.UIState.READY)
            return;

        // The life is taken now, before the animation, and CheckVictoryConditions reads the new
        // count when the animation ends.
        pc.numberOfLifesLeft--;
        if (deathType == DeathType.Lava)
            pc.BlastAwayAndKill();
        else
            pc.SubmergeAndKill();
    }

    /// <summary>
    /// With lives left, the duck respawns at its join-order spawn point. Otherwise the round ends
    /// once at most one duck has lives. With three ducks at 1, 1 and 3 lives, the first loss leaves
    /// two survivors and play goes on; the second leaves only the third duck, which is named the
    /// winner.
    /// </summary>
    public void CheckVictoryConditions(PlayerController pc)
    {
        if (pc.numberOfLifesLeft > 0)
        {
            pc.Respawn(spawnPoints[players.IndexOf(pc)].position);
            return;
        }

        List<PlayerController> survivors = players.FindAll(p => p.numberOfLifesLeft > 0);
        if (survivors.Count <= 1)
        {
            UIManager.SwitchState(UIManager.UIState.RESULTS);
            //with nobody left, the last duck to go down wins
            UIManager.instance.AdjustResultsText(survivors.Count == 1 ? survivors[0] : pc);
        }
    }

    public Material GetDeadDuckMaterial()
    {
        return deadDuckMaterial;
    }

    /// <summary>
    /// Wraps the index by the sprite count, so with four sprites index 5 gives 1.
    /// </summary>
    public int GetSkinIndex(int index)
    {
        return index % LifesManager.instance.counterSprites.Length;
    }

    public int GetSkinIndex(PlayerController pc)
    {
        return GetSkinIndex(players.IndexOf(pc));
    }
}
