/// <summary>
/// Something RaycastDrag can press: a board cell or a piece.
/// </summary>
public interface IClickAble
{
    void Click(object obj);
}
