using UnityEngine;

/// <summary>
/// The block art shared by board cells and pieces.
/// </summary>
public class PreloadScript : MonoBehaviour
{
    public static PreloadScript instance;
    public Sprite[] allBlockSp;
    public Sprite grayBlock;
    public Color normalBlockColor = Color.white;
    public Color opacityBlockColor = new Color(1, 1, 1, 0.5f);

    private void Awake()
    {
        instance = this;
    }
}
