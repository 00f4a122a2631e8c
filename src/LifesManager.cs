using UnityEngine;

public class LifesManager : MonoBehaviour
{
    public static LifesManager instance;

    /// <summary>
    /// One sprite a skin, indexed by GameManager.GetSkinIndex.
    /// </summary>
    public Sprite[] counterSprites;

    private void Awake()
    {
        instance = this;
    }
}
