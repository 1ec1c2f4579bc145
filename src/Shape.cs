using System.Collections.Generic;

/// <summary>
/// One shape; each BlockData in listData is one of its variants.
/// </summary>
[System.Serializable]
public class Shape
{
    public List<BlockData> listData;
}
