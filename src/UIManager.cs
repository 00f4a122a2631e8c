using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public static UIManager instance;

    public enum UIState
    {
        MAIN,
        READY,
        RESULTS
    }

    public static UIState currentState;

    [Header("Prefabs")]
    public GameObject playerSlot;

    [Header("Scene ref")]
    public GameObject mainPanel;
    public GameObject readyPanel;
    public GameObject resultsPanel;
    public Image resultsPanelImage;
    public GameObject playerSlotContainer;
    public Text timeText;
    public Text resultsText;
    /// <summary>
    /// Static so the slot list outlives instance swaps; cleared when entering READY.
    /// </summary>
    private static List<GameObject> playerSlots = new List<GameObject>();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // A duplicate destroys itself, but DontDestroyOnLoad still runs on it below.
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    public static void SwitchState(UIState state)
    {
        currentState = state;
        instance.mainPanel.SetActive(false);
        instance.readyPanel.SetActive(false);
        instance.resultsPanel.SetActive(false);

        switch (currentState)
        {
            case UIState.MAIN:
                instance.mainPanel.SetActive(true);
                break;
            case UIState.READY:
                for (int i = 0; i < playerSlots.Count; i++)
                {
                    Destroy(playerSlots[i]);
                }
                playerSlots = new List<GameObject>();
                instance.readyPanel.SetActive(true);
                break;
            case UIState.RESULTS:
                instance.resultsPanel.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Adds a slot and re-lays out every slot side by side, each one prefab anchor-width wide,
    /// centred on anchor x 0.5.
    /// </summary>
    public void AddPlayer()
    {
        //anchor X delta between one slot
        RectTransform rectT = instance.playerSlot.GetComponent<RectTransform>();
        float anchorMinMaxDiff = (rectT.anchorMax.x - rectT.anchorMin.x);
        GameObject go = Instantiate(instance.playerSlot, instance.playerSlotContainer.transform);
        // The sprite is assigned one frame later by the coroutine; the index is taken before the
        // slot is added.
        StartCoroutine(SetSlotSprite(go, playerSlots.Count));

        //mef, rekening houden met de offset is een tijdsverspilling, zet de anchors en offsets gewoon juist...
        rectT = go.GetComponent<RectTransform>();
        rectT.anchoredPosition = Vector2.zero;
        rectT.sizeDelta = Vector2.zero;

        playerSlots.Add(go);
        // Example with width 0.2: one slot starts at 0.4, two at 0.3, three at 0.2.
        bool isEven = playerSlots.Count % 2 == 0;
        float anchorXToStart = 0.5f - playerSlots.Count / 2 * anchorMinMaxDiff;

        //if we have an even amount of player slots, we ant to center them to the middle
        //ex: 2 slots, so one more player will have 3 slots, we want them to be in the middle
        //this is the anchor while we dont have more than 3 slots
        //we actually supoort more but it looks ugly to boss HUD placement policy
        if (!isEven || playerSlots.Count == 1)
        {
            anchorXToStart -= anchorMinMaxDiff / 2;
        }

        for (int i = 0; i < playerSlots.Count; i++)
        {
            rectT = playerSlots[i].GetComponent<RectTransform>();
            float xAnchor = anchorXToStart + (i * anchorMinMaxDiff);
            rectT.anchorMin = new Vector2(xAnchor, rectT.anchorMin.y);
            rectT.anchorMax = new Vector2(xAnchor + anchorMinMaxDiff, rectT.anchorMax.y);
        }

    }

    IEnumerator SetSlotSprite(GameObject goInstance, int index)
    {
        yield return null;
        // Slot order is the player index passed to GetSkinIndex.
        goInstance.GetComponentInChildren<Image>().sprite = LifesManager.instance.counterSprites[GameManager.instance.GetSkinIndex(index)];
        yield break;
    }

    public static void TogglePlayerReady(int index, bool ready)
    {
        // The index must match the order slots were added after the last switch to READY.
        playerSlots[index].GetComponentInChildren<Text>().text = ready ? "READY!!!" : "No...";
    }

    public static void AdjustTimeText(float time)
    {
        instance.timeText.text = string.Format("{0}", Mathf.RoundToInt(time));
    }

    public void AdjustResultsText(PlayerController pc)
    {
        resultsPanelImage.sprite = LifesManager.instance.counterSprites[GameManager.instance.GetSkinIndex(pc)];
        instance.resultsText.text = string.Format("A winner is you!\nController {0}", pc.playerJoypadNumber);
    }
}
