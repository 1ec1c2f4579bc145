/*
 * An asset, creatable from the editor's Create menu, that lists the cell offsets of one piece
 * shape with an image.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu()]
[SerializeField]
public class BlockData : ScriptableObject
{
    public List<BlockIndex> listIndex;
    public Texture2D img;
}
