/*
 * Implements a draggable piece. SetData builds it from a BlockData shape, Click starts a drag
 * through RaycastDrag, Update follows it each frame, and Drop places it or sends it back. While
 * dragging, CastFromPoint finds the board cell under raycastPoint, asks BoardManager which cells
 * the shape would cover there, and previews them and sets canDrop when all fit. old remembers the
 * previewed anchor so its preview can be cleared when the target moves.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
[System.Serializable]
public class BlockDemoData
{
    public int index1;
    public int index2;
    public int indexInBoard;
    public BlockDemoData(int i1, int i2, int _indexBoard)
    {
        index1 = i1;
        index2 = i2;
        indexInBoard = _indexBoard;
    }
}
public class BlockDemo : MonoBehaviour, IClickAble
{
    public BlockDemoData demoData;

    public bool canDrag = true;
    public BlockData data;

    public BlockAutoRaycast[,] allBlockRaycast;

    public GameObject content;


    public bool isOnDrag;

    public Transform raycastPoint;
    private RaycastHit2D hit;
    private Collider2D col;
    public LayerMask layer;
    public List<BlockBehaviour> list = new List<BlockBehaviour>();
    public Vector2 originalPos;


    public bool canDrop;
    private bool needChange = true;

    public BlockBehaviour old;
    public BlockBehaviour targetBlock;
    private List<BlockBehaviour> oldList = new List<BlockBehaviour>();

    public List<BlockAutoRaycast> listRealBlock = new List<BlockAutoRaycast>();

    public int myColor;

    public bool isGray;

    public int myIndexInBoard;

	public bool canClick;


    /// <summary>
    /// Gray pieces are rejected by Click through isGray; colored cells get the sprite of myColor
    /// back.
    /// </summary>
    public void SetCanDrag(bool isCan)
    {
        canDrag = isCan;
        if (canDrag)
        {
            foreach (var a in listRealBlock)
            {
                a.ren.sprite = PreloadScript.instance.allBlockSp[myColor];
                isGray = false;
            }
        }
        else
        {
            foreach (var a in listRealBlock)
            {
                a.ren.sprite = PreloadScript.instance.grayBlock;
                isGray = true;
            }
        }
    }
    /// <summary>
    /// A drag starts only when the board is not paused, the piece is clickable and colored, and
    /// RaycastDrag holds no other piece.
    /// </summary>
    public void Click(object obj)
    {
		if (BoardManager.instance.isPause )return;
		if (!canClick)return;
        if (isGray)return;
        if (RaycastDrag.instance.demo == null)
        {
            transform.localScale = Vector3.one * 1.05f;
            RaycastDrag.instance.demo = this;
            isOnDrag = true;
            SoundManager.instance.PlaySoundByClip(SoundManager.instance.grabBlock, 1);
        }
    }

    public void SetData(BlockData dt, int colorId)
    {
		data = dt;
        myColor = colorId;
        // Needs at least 16 BlockAutoRaycast children, taken in child order with the first index
        // in the outer loop; fewer makes list[0] throw.
        allBlockRaycast = new BlockAutoRaycast[4, 4];
        List<BlockAutoRaycast> list = GetComponentsInChildren<BlockAutoRaycast>().ToList();

        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                allBlockRaycast[i, j] = list[0];
                list.RemoveAt(0);
            }
        }

        // Tracks the shape's extent to center it. A shape reaching x = 2 and y = 1 gives maxColumn
        // 3 and maxRow 2, so content sits at (-1, -0.5).
        int maxRow = 1;
        int maxColumn = 1;
        for (int i = 0; i < data.listIndex.Count; i++)
        {
            BlockIndex a = data.listIndex[i];
            if ((a.x + 1) > maxColumn)
            {
                maxColumn = a.x + 1;
            }
            if ((a.y + 1) > maxRow)
            {
                maxRow = a.y + 1;
            }
            allBlockRaycast[a.x, a.y].SetBlockOn(myColor);
            listRealBlock.Add(allBlockRaycast[a.x, a.y]);
        }

        content.transform.localPosition = new Vector2(-(maxColumn - 1) * .5f, -(maxRow - 1) * .5f);

        // Taken from where the piece stands when SetData runs, and used by Drop to return a
        // rejected piece.
        originalPos = new Vector2(this.transform.position.x, this.transform.position.y);
    }
    void Start()
    {

    }
    void Update()
    {
        if (isOnDrag)
        {
            CastFromPoint();
            if (Input.GetMouseButtonUp(0))
            {
                // 0.4 is the resting scale, compared with 1.05 while the piece is held.
                transform.localScale = Vector3.one * 0.4f;
                RaycastDrag.instance.demo = null;
                isOnDrag = false;
                Drop();
            }
            return;
        }
    }
    private void Drop()
    {
        col = null;
        // targetBlock is null after a cast that hit nothing, so a leftover canDrop alone cannot
        // place the piece.
        if (canDrop && targetBlock != null)
        {
            EventDispatcherExtendsion.postEvent(this, EventID.RESET_SUGGEST);
            // list holds the cells of the last full preview. SetColor restores the opaque look
            // before SetFill marks each cell occupied.
            for (int i = 0; i < list.Count; i++)
            {
                BlockBehaviour b = list[i];
                b.SetColor(myColor);
                b.SetFill( true);
            }
            BoardManager.instance.CheckEat(this);
            SoundManager.instance.PlaySoundByClip(SoundManager.instance.dropBlockDirect, 1);
            Destroy(this.gameObject);
            return;
        }
        transform.position = originalPos;
        SoundManager.instance.PlaySoundByClip(SoundManager.instance.dropBlockWrong, 1);
    }
    private void CastFromPoint()
    {
        hit = Physics2D.Raycast(raycastPoint.transform.position, Vector2.down, 1, layer);
        if (hit)
        {
            // On the same collider as before, col is cleared and the method returns. The next
            // frame then stops at the old == targetBlock check until the target changes.
            if (col == hit.collider)
            {
                col = null;
                return;
            }

            col = hit.collider;
            targetBlock = col.GetComponent<BlockBehaviour>();
            if (old == targetBlock)
            {
                return;
            }
            needChange = true;
            // The old preview is cleared by remapping the shape at the previous anchor's column
            // and row.
            if (old != null)
            {
               oldList = BoardManager.instance.CheckBlockByMapping(data.listIndex, new BlockIndex(old.entity.columnIndex, old.entity.rowIndex));
                foreach (BlockBehaviour b in oldList)
                {
                    b.SetPredict(-1);
                }
            }

            old = targetBlock;
            if (targetBlock != null && needChange)
            {
                list = BoardManager.instance.CheckBlockByMapping(data.listIndex, new BlockIndex(targetBlock.entity.columnIndex, targetBlock.entity.rowIndex));

                // Every shape cell must map onto the board. A partial fit shows no preview and
                // blocks the drop.
                if (list.Count == data.listIndex.Count)
                {
                    canDrop = true;
                    foreach (BlockBehaviour b in list)
                    {
                        b.SetPredict(myColor);
                    }
                    BoardManager.instance.CheckEatByMaping(data, myColor);
                }
                else
                {
                    canDrop = false;
                }
                needChange = false;
            }
            return;
        }

        // When nothing is under the piece, the target is dropped and any preview is cleared.
        col = null;
        targetBlock = null;
        if (old != null)
        {
            oldList = BoardManager.instance.CheckBlockByMapping(data.listIndex, new BlockIndex(old.entity.columnIndex, old.entity.rowIndex));
            foreach (BlockBehaviour b in oldList)
            {
                b.SetPredict(-1);
            }
            old = null;
        }
    }
}
