/// <summary>
/// Serializable record of one cell's block flag, item, row and column position, and color id, which
/// defaults to -1.
/// </summary>
[System.Serializable]
public class BlockEntity {
    public bool isBlock;
    public EItem myItem;
    public int rowIndex;
    public int columnIndex;
    public int colorId = -1;
}
