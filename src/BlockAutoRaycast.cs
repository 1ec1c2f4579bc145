/*
 * Represents one cell of a draggable piece, whose sprite is swapped to the shared block sprite for
 * a color index.
 */
using UnityEngine;

public class BlockAutoRaycast : MonoBehaviour
{
    public SpriteRenderer ren;

    public void SetBlockOn(int color)
    {
        ren.sprite = PreloadScript.instance.allBlockSp[color];
    }
}
