/*
 * Runs a block-placement puzzle on a square grid of rowCount cells per side. It builds the grid,
 * spawns a set of pieces into spawn slots and checks whether any pending piece still fits. Pieces
 * are shapes given as lists of cell offsets. They are tested against matrixMap by adding each
 * offset to a start cell. CheckEat counts full lines into combo, and EatIE clears them and calls
 * AddScore. Count then removes the piece and either spawns a new set or reruns CheckCanDropAble,
 * which saves progress or ends the game; cells and pending pieces are kept in PlayerPrefs and
 * restored at start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Grid coordinate or shape offset: x is the column and y the row, matching matrixMap[x, y].
/// </summary>
[Serializable]
public class BlockIndex
{
    public int x;
    public int y;

    public BlockIndex(int _x, int _y)
    {
        x = _x;
        y = _y;
    }
}

public class BoardManager : MonoBehaviour
{
    public int rowCount = 8;
    public GameObject blockPrefab;
    public GameObject blockBg;
    public Transform startPos;
    public GameObject board;
    public float spacing = 0.1f;
    public float size = 1;
    /// <summary>
    /// Holds the same cells as matrixMap in column-major order (every row of column 0, then column
    /// 1, and so on); SaveData and LoadData rely on this order matching between save and load.
    /// </summary>
    public List<BlockBehaviour> listAllBlock = new List<BlockBehaviour>();
    public List<BlockDemo> listDemoBlock = new List<BlockDemo>();
    /// <summary>
    /// Kept parallel to listDemoBlock: SpawnOnPos appends to both, Count removes from both and
    /// Replace writes the same position in each, so the saved data describes the pending pieces.
    /// </summary>
    public List<BlockDemoData> listBlockDemoData = new List<BlockDemoData>();
    /// <summary>
    /// Indexed [column, row]; SetUpBoard fills it with rowCount by rowCount cells, and every line
    /// check reads it.
    /// </summary>
    public BlockBehaviour[,] matrixMap;
    public BlockData data;
    public static BoardManager instance;
    public GameObject contentObj;

    public Shape[] allShape;

    public GameObject blockDemoPrefab;
    /// <summary>
    /// Spawn slots; a piece's myIndexInBoard and its BlockDemoData.indexInBoard index into this
    /// array.
    /// </summary>
    public Transform[] allSpawnPos;
    public Transform startSpawnPos;
    public Button[] allBtnNeedDisable;

    public bool isPause = false;

    public Text debugTxt;
    public Tutorial tut;

    List<int> listColNeedCheck = new List<int>();
    List<int> listRowNeedCheck = new List<int>();
    /// <summary>
    /// Rows and columns currently tinted as a preview by CheckEatByMaping; ResetPreMappingColor
    /// restores and empties them.
    /// </summary>
    private List<int> listRowEatPre = new List<int>();
    private List<int> listColEatPre = new List<int>();
    /// <summary>
    /// Number of full lines found by the last CheckEat; AddScore reads it for scoring and sets it
    /// back to zero.
    /// </summary>
    private int combo;
    public Text addedScoreTxt;

    public Animator animCombo;

    public Animator addedScoreAnim;
    public Animator clearAnim;
    public Image comboImg;
    public Sprite[] allComboSprite;

    private void Awake()
    {
        instance = this;
        // Restores how many piece sets have been spawned, which SpawnBlock uses to schedule every
        // fifth set.
        countOfRefresh = PlayerPrefs.GetInt(Constant.countResetKey, 0);
    }

    private void Start()
    {
        Application.targetFrameRate = 30;
        Invoke(nameof(StartBoard), 0.2f);
    }

    private void StartBoard()
    {
        // The grid must exist before LoadData, which writes saved state into its cells; without a
        // saved map a fresh set of pieces is spawned instead.
        SetUpBoard();
        if (PlayerPrefs.HasKey(Constant.mapKey))
        {
            LoadData();
        }
        else
        {
            SpawnBlock();
        }
    }

    public void PauseGame(bool pause)
    {
        isPause = pause;
    }

    public void ShowAds()
    {
        AdsManager.instance.ShowInterstitial();
    }
    
    [ContextMenu("save data")]
    public void SaveData()
    {
        // Cell entities are saved in listAllBlock order, so LoadData can restore them by position.
        List<BlockEntity> listEntity = new List<BlockEntity>();
        for (int i = 0; i < listAllBlock.Count; i++)
        {
            listEntity.Add(listAllBlock[i].entity);
        }

        string str = JSonManager.ToJson(listEntity);
        PlayerPrefs.SetString(Constant.mapKey, str);

        // The pending pieces' shape, variant and slot are saved too, so the same pieces come back
        // on load.
        string demoDataStr = JSonManager.ToJson(listBlockDemoData);
        PlayerPrefs.SetString(Constant.blockDemoKey, demoDataStr);

        PlayerPrefs.Save();
    }

    [ContextMenu("load data")]
    public void LoadData()
    {
        if (PlayerPrefs.HasKey(Constant.mapKey))
        {
            string str = PlayerPrefs.GetString(Constant.mapKey);
            List<BlockEntity> dt = JSonManager.FromJson<BlockEntity>(str);

            // Entity i is restored into cell i, relying on SetUpBoard having rebuilt listAllBlock
            // in the same order.
            for (int i = 0; i < listAllBlock.Count; i++)
            {
                listAllBlock[i].LoadData(dt[i]);
            }
        }

        if (PlayerPrefs.HasKey(Constant.blockDemoKey))
        {
            string demoDataStr = PlayerPrefs.GetString(Constant.blockDemoKey);
            List<BlockDemoData> demoData = JSonManager.FromJson<BlockDemoData>(demoDataStr);

            // ResetSpawn destroys whatever pieces exist and spawns the saved ones in their slots.
            ResetSpawn(demoData);
        }
    }

    [ContextMenu("create")]
    public void CreateData()
    {
        // Lays out a 4 by 4 grid of background cells under contentObj, at local positions spaced
        // size + spacing apart.
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0;  j < 4; j++)
            {
                var move = new Vector2(i * (size + spacing), j * (size + spacing));
                GameObject go = Instantiate(blockBg, contentObj.transform);
                go.transform.localPosition = move;
            }
        }
    }

    public void ResetPreMappingColor()
    {
        // listRowEatPre holds row indices, so each cell of that row is matrixMap[column, row];
        // listColEatPre holds column indices.
        foreach (var index in listRowEatPre)
        {
            for (int i = 0; i < rowCount; i++)
            {
                matrixMap[i, index].ResetColor();
            }
        }

        foreach (var index in listColEatPre)
        {
            for (int i = 0; i < rowCount; i++)
            {
                matrixMap[index, i].ResetColor();
            }
        }
        
        listRowEatPre.Clear();
        listColEatPre.Clear();
    }

    /// <summary>
    /// Previews which lines would clear. A cell counts as filled if it is occupied or marked
    /// tempBlock, and each line reaching rowCount filled cells is tinted with colorId. The previous
    /// preview is undone first, so only lines full in the current state stay tinted.
    /// </summary>
    public void CheckEatByMaping(BlockData dt, int colorId)
    {
        listColNeedCheck.Clear();
        listRowNeedCheck.Clear();
        ResetPreMappingColor();

        // First pass walks each column i through all rows; the second pass below walks each row.
        for (int i = 0; i < rowCount; i++)
        {
            int countCol = 0;
            for (int j = 0; j < rowCount; j++)
            {
                if (matrixMap[i, j].entity.isBlock || matrixMap[i, j].tempBlock)
                {
                    countCol++;
                }
            }

            if (countCol >= rowCount)
            {
                listColEatPre.Add(i);
            }
        }

        for (int i = 0; i < rowCount; i++)
        {
            int countRow = 0;
            for (int j = 0; j < rowCount; j++)
            {
                if (matrixMap[j, i].entity.isBlock || matrixMap[j, i].tempBlock)
                {
                    countRow++;
                }
            }

            if (countRow >= rowCount)
            {
                listRowEatPre.Add(i);
            }
        }

        foreach (var index in listRowEatPre)
        {
            for (int i = 0; i < rowCount; i++)
            {
                matrixMap[i, index].SetColorTemp(colorId);
            }
        }

        foreach (var index in listColEatPre)
        {
            for (int i = 0; i < rowCount; i++)
            {
                matrixMap[index, i].SetColorTemp(colorId);
            }
        }
    }

    /// <summary>
    /// Counts lines full of occupied cells, adding one to combo per full row or column, then hands
    /// both lists to EatIE. Example: filling column 3 and row 5 at once gives combo 2.
    /// </summary>
    public void CheckEat(BlockDemo dm)
    {
        List<int> listEatRow = new List<int>();
        List<int> listEatCol = new List<int>();
        for (int i = 0; i < rowCount; i++)
        {
            int countCol = 0;
            for (int j = 0; j < rowCount; j++)
            {
                if (matrixMap[i, j].entity.isBlock)
                {
                    countCol++;
                }
            }

            if (countCol >= rowCount)
            {
                listEatCol.Add(i);
                combo++;
            }
        }

        for (int i = 0; i < rowCount; i++)
        {
            int countRow = 0;
            for (int j = 0; j < rowCount; j++)
            {
                if (matrixMap[j, i].entity.isBlock)
                {
                    countRow++;
                }
            }

            if (countRow >= rowCount)
            {
                listEatRow.Add(i);
                combo++;
            }
        }

        StartCoroutine(EatIE(listEatRow, listEatCol, dm));
    }

    public void MoreChanceCall()
    {
        StartCoroutine(nameof(MoreChance));
    }

    /// <summary>
    /// After half a second, calls Scale on each cell of the central area with indices 2 to 5 on
    /// both axes, then rechecks which pieces fit.
    /// </summary>
    private IEnumerator MoreChance()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        SoundManager.instance.PlaySoundByClip(SoundManager.instance.relive);
        for (int i = 2; i < 6; i++)
        {
            for (int j = 2; j < 6; j++)
            {
                matrixMap[j, i].Scale();
            }
        }

        CheckCanDropAble();
    }
    
    /// <summary>
    /// Clears the found lines as a wave. The outer loop steps along the line one cell at a time,
    /// clearing that cell in every listed line, with a 0.05 second pause per step; one full column
    /// on an 8-cell board takes 8 steps, about 0.4 seconds.
    /// </summary>
    IEnumerator EatIE(List<int> listRowEat, List<int> listColEat, BlockDemo dm)
    {
        // isPause is held true while lines are being cleared and released before Count runs.
        isPause = true;
        var play = false;
        // Score is added before the cells clear, using combo from CheckEat, and is shown at the
        // placed piece's position.
        AddScore(dm.transform.position);
        for (int row = 0; row < rowCount; row++)
        {
            foreach (var i in listColEat)
            {
                matrixMap[i, row].OnEat();
                matrixMap[i, row].Scale();
                
            }
            if (listColEat.Count > 0)
            {
                play = true;
                yield return new WaitForSeconds(0.05f);
            }
        }

        for (int col = 0; col < rowCount; col++)
        {
            foreach (var i in listRowEat)
            {
                matrixMap[col, i].OnEat();
                matrixMap[col, i].Scale();
                
            }
            if (listRowEat.Count > 0)
            {
                yield return new WaitForSeconds(0.05f);
                play = true;
            }
        }

        isPause = false;

        if (play)
        {
            SoundManager.instance.PlaySoundByClip(SoundManager.instance.addScore);
        }
        
        // Runs after the clear, so the fit checks in Count see the emptied lines.
        Count(dm);
        
        CheckClear();
    }

    private void AddScore(Vector3 pos)
    {
        addedScoreTxt.transform.position = pos;
        // combo picks the reward: 1 line gives 10, 2 give 30, 3 give 50, 4 give 100, 5 give 200
        // and 6 give 500 plus one reset item; combos of 2 to 6 also show combo sprite combo minus
        // 2.
        switch (combo)
        {
            case 0:
                addedScoreTxt.text = String.Empty;
                addedScoreTxt.fontSize = 60;
                break;
            case 1:
                ScoreManager.instance.IncreaseScore(10);
                addedScoreTxt.text = "+10";
                addedScoreTxt.fontSize = 70;
                break;
            case 2:
                ScoreManager.instance.IncreaseScore(30);
                addedScoreTxt.text = "+30";
                addedScoreTxt.fontSize = 80;
                SoundManager.instance.PlaySoundByClip(SoundManager.instance.combo2);
                ShowCombo(0);
                break;
            case 3:
                ShowCombo(1);
                ScoreManager.instance.IncreaseScore(50);
                addedScoreTxt.fontSize = 90;
                addedScoreTxt.text = "+50";
                SoundManager.instance.PlaySoundByClip(SoundManager.instance.combo3);
                break;
            case 4:
                ShowCombo(2);
                ScoreManager.instance.IncreaseScore(100);
                addedScoreTxt.fontSize = 100;
                addedScoreTxt.text = "+100";
                SoundManager.instance.PlaySoundByClip(SoundManager.instance.combo4);
                break;
            case 5:
                ShowCombo(3);
                ScoreManager.instance.IncreaseScore(200);
                addedScoreTxt.fontSize = 110;
                addedScoreTxt.text = "+200";
                SoundManager.instance.PlaySoundByClip(SoundManager.instance.combo5);
                break;
            case 6:
                ShowCombo(4);
                ScoreManager.instance.IncreaseScore(500);
                addedScoreTxt.fontSize = 120;
                addedScoreTxt.text = "+500";
                ResetButton.instance.AddResetItem(1);
                SoundManager.instance.PlaySoundByClip(SoundManager.instance.combo6);
                break;
        }
            
        addedScoreAnim.SetTrigger("Show");
        // Reset here so the next CheckEat starts counting from zero.
        combo = 0;
    }
    
    /// <summary>
    /// Awards a 300 bonus only when no cell on the board is occupied; the first occupied cell found
    /// ends the check.
    /// </summary>
    void CheckClear()
    {
        foreach (var item in listAllBlock)
        {
            if (item.entity.isBlock)
            {
                return;
            }
        }

        clearAnim.SetTrigger("Show");
        ScoreManager.instance.IncreaseScore(300);
        SoundManager.instance.PlaySoundByClip(SoundManager.instance.combo6);
    }

    void ShowCombo(int comboImage)
    {
        comboImg.sprite = allComboSprite[comboImage];
        comboImg.SetNativeSize();
        animCombo.SetTrigger("Show");
    }

    /// <summary>
    /// Records the board's occupied cells into data.listIndex as (column, row) pairs, the offset
    /// form CheckBlockByMapping reads for shapes.
    /// </summary>
    [ContextMenu("save")]
    public void SaveShape()
    {
        data.listIndex = new List<BlockIndex>();
        foreach (var item in listAllBlock)
        {
            if (item.entity.isBlock)
            {
                BlockIndex bi = new BlockIndex(item.entity.columnIndex, item.entity.rowIndex);
                data.listIndex.Add(bi);
            }
        }
    }

    [ContextMenu("on board")]
    public void SetUpBoard()
    {
        listAllBlock = new List<BlockBehaviour>();
        matrixMap = new BlockBehaviour[rowCount, rowCount];
        for (int i = 0; i < rowCount; i++)
        {
            for (int j = 0;  j < rowCount; j++)
            {
                // Cell (i, j) sits i steps right and j steps up from startPos, each step size +
                // spacing; with the defaults, cell (2, 3) lands at startPos + (2.2, 3.3).
                var pos = new Vector2(startPos.position.x + i * (size + spacing), startPos.position.y + j * (size + spacing));
                GameObject go = Instantiate(blockBg, pos, Quaternion.identity);
                go.transform.SetParent(board.transform);
                BlockBehaviour block = go.GetComponent<BlockBehaviour>();
                block.SetFill(false);
                go.name = "Block " + i + "-" + j;
                matrixMap[i, j] = block;
                // Cells store their own column and row so SaveShape can rebuild coordinates from
                // listAllBlock.
                block.entity.rowIndex = j;
                block.entity.columnIndex = i;
                listAllBlock.Add(block);
            }
        }
    }

    [ContextMenu("test")]
    public bool CheckShape(BlockData data, bool isOnlyOne)
    {
        List<BlockIndex> dt = data.listIndex;

        int countSuggest = 0;
        var hasFit = false;
        List<BlockBehaviour> listCheck = new List<BlockBehaviour>();
        for (int i = 0; i < rowCount; i++)
        {
            for (int j = 0; j < rowCount; j++)
            {
                // Each call also undoes the line preview tint through ResetPreMappingColor and
                // refills the same shared list, so listCheck is only valid until the next call.
                listCheck = CheckBlockByMapping(dt, new BlockIndex(i, j));
                if (listCheck.Count == data.listIndex.Count)
                {
                    hasFit = true;
                    if (!isOnlyOne)
                    {
                        return true;
                    }

                    foreach (var block in listCheck)
                    {
                        block.SetSuggest(true);
                    }

                    countSuggest++;
                    if (countSuggest >= 2)
                    {
                        EventDispatcherExtendsion.postEvent(this, EventID.RESET_SUGGEST);
                        return true;
                    }
                }
            }
        }

        return hasFit;
    }

    /// <summary>
    /// Shared result list of CheckBlockByMapping, cleared and refilled on each call.
    /// </summary>
    private List<BlockBehaviour> listBlock = new List<BlockBehaviour>();

    private int x;
    private int y;

    /// <summary>
    /// Adds each shape offset to startIndex and collects the covered cells, returning early with a
    /// shorter list as soon as a cell falls off the board or is occupied. Example: offsets (0,0)
    /// and (1,0) from start (7,3) on an 8-wide board give x = 8 for the second cell, so the list
    /// holds one cell and the caller sees no fit.
    /// </summary>
    public List<BlockBehaviour> CheckBlockByMapping(List<BlockIndex> blocks, BlockIndex startIndex)
    {
        listBlock.Clear();
        ResetPreMappingColor();
        for (int i = 0; i < blocks.Count; i++)
        {
            x = startIndex.x + blocks[i].x;
            y = startIndex.y + blocks[i].y;

            if (x >= rowCount | x < 0 | y >= rowCount | y < 0)
            {
                return listBlock;
            }

            if (matrixMap[x, y].entity.isBlock)
            {
                return listBlock;
            }

            listBlock.Add(matrixMap[x, y]);
        }

        return listBlock;
    }

    /// <summary>
    /// Bounds for the usual shape index draw; Random.Range with ints excludes the maximum, so the
    /// defaults give indices 0 to 4.
    /// </summary>
    public int minRandom = 0;
    public int maxRandom = 5;
    /// <summary>
    /// Shape indices chosen for the set being spawned.
    /// </summary>
    private List<int> listRd = new List<int>();
    /// <summary>
    /// Number of sets spawned so far, persisted under Constant.countResetKey.
    /// </summary>
    public int countOfRefresh;

    public bool CheckBlock(int type)
    {
        return true;
    }

    /// <summary>
    /// Marks each pending piece as draggable only if it fits somewhere. If none fits, the game ends
    /// only when no reset items remain, leaving the player a reset otherwise; if at least one fits,
    /// progress is saved.
    /// </summary>
    public void CheckCanDropAble()
    {
        bool gameOver = true;
        // With a single piece left, CheckShape also shows placement suggestions.
        var isOnlyOne = listDemoBlock.Count == 1;
   
        foreach (var dm in listDemoBlock)
        {
            var canDrop = CheckShape(dm.data, isOnlyOne);
            dm.SetCanDrag(canDrop);
            if (canDrop)
            {
                gameOver = false;
            }
        }

        if (gameOver)        
        {
            if (ItemManager.GetItem(EItem.RESET) <= 0)
            {
                EndGame();
            }
        }
        else
        {
            SaveData();
        }
    }

    public void EndGame()
    {
        // A loaded rewarded video offers the second-chance popup; otherwise the game-over sequence
        // runs.
        if (AdsManager.instance.rewardBasedVideo.IsLoaded())
        {
            SecondChance.instance.ShowPopup();
        }
        else
        {
            StartCoroutine(nameof(GameOverIE));
        }
    }

    /// <summary>
    /// Hides the listed buttons and greys the cells one by one, 0.02 seconds apart; after a further
    /// 1.5 seconds it hands over to GameOver.
    /// </summary>
    public IEnumerator GameOverIE()
    {
        foreach (var btn in allBtnNeedDisable)
        {
            btn.gameObject.SetActive(false);
        }
        yield return new WaitForSeconds(0.2f);
        SoundManager.instance.PlaySoundByClip(SoundManager.instance.graySound);
        SoundManager.instance.MuteBGmusic(true);
        foreach (var block in listAllBlock)
        {
            block.SetGray(true);
            yield return new WaitForSeconds(0.02f);
        }

        yield return new WaitForSeconds(1.5f);
        GameOver.instance.SetGameOverCount();
    }

    /// <summary>
    /// Maps each shape index of the previous set to the variant it used, so SpawnBlock can avoid
    /// repeating it.
    /// </summary>
    private Dictionary<int, int> listOld = new Dictionary<int, int>();

    /// <summary>
    /// Drops the used piece from both parallel lists; an empty list triggers a new set, otherwise
    /// the remaining pieces are rechecked.
    /// </summary>
    public void Count(BlockDemo sender)
    {
        listDemoBlock.Remove(sender);
        listBlockDemoData.Remove(sender.demoData);
        if  (listDemoBlock.Count <= 0)
        {
            SpawnBlock();
        }
        else
        {
            CheckCanDropAble();
        }
    }

    public void ResetBtnClick()
    {
        ResetSpawn(null);
    }

    /// <summary>
    /// Destroys all pending pieces and replaces them. With listDm, exactly those pieces are
    /// respawned, as LoadData does; with null, new random pieces are drawn for the slots that were
    /// occupied.
    /// </summary>
    public void ResetSpawn(List<BlockDemoData> listDm = null)
    {
        // Iterates over a copy because pieces are removed from listDemoBlock inside the loop.
        List<BlockDemo> currentListCheck = new List<BlockDemo>(listDemoBlock);
        List<int> listIndex = new List<int>();
        listBlockDemoData.Clear();
        EventDispatcherExtendsion.postEvent(this, EventID.RESET_SUGGEST);

        for (int i = 0; i < currentListCheck.Count; i++)
        {
            listIndex.Add(currentListCheck[i].myIndexInBoard);

            Destroy(currentListCheck[i].gameObject);
            listDemoBlock.Remove(currentListCheck[i]);
        }

        if (listDm != null)
        {
            foreach (var dm in listDm)
            {
                SpawnOnPos(dm);
            }

            StartCoroutine(nameof(SpawnEffect));
            CheckCanDropAble();
        }
        else
        {
            SpawnBlock(listIndex);
        }

        SoundManager.instance.PlaySoundByClip(SoundManager.instance.reset);
    }

    /// <summary>
    /// Swaps the piece at list position indexCol for variant indexBlock2 of shape indexBlock in
    /// spawn slot indexInBoard, keeping listBlockDemoData aligned. Unlike SpawnOnPos, it uses
    /// colour 1 and the piece appears at 0.4 scale and clickable at once, without SpawnEffect.
    /// </summary>
    public void Replace(int indexCol, int indexInBoard, int indexBlock, int indexBlock2)
    {
        Destroy(listDemoBlock[indexCol].gameObject);
        GameObject demoBlockGo = Instantiate(blockDemoPrefab, allSpawnPos[indexInBoard].position, Quaternion.identity);
        var shapeData = allShape[indexBlock].listData[indexBlock2];
        BlockDemo demoBlock = demoBlockGo.GetComponent<BlockDemo>();
        demoBlock.myIndexInBoard = indexInBoard;

        listDemoBlock[indexCol] = demoBlock;
        var dt = new BlockDemoData(indexBlock, indexBlock2, indexInBoard);
        demoBlock.demoData = dt;
        demoBlock.SetData(shapeData, 1);
        listBlockDemoData[indexCol] = dt;
        demoBlockGo.transform.localScale = Vector3.one * 0.4f;
        demoBlock.canClick = true;
    }
    /// <summary>
    /// Draws distinct shapes for the given slots, or for every spawn slot when listPos is null,
    /// then a variant for each. It then spawns the pieces and rechecks fits.
    /// </summary>
    private void SpawnBlock(List<int> listPos = null)
    {
        // The count is persisted before drawing, so the every-fifth-set schedule carries across
        // restarts.
        countOfRefresh++;
        PlayerPrefs.SetInt(Constant.countResetKey, countOfRefresh);
        PlayerPrefs.Save();

        listRd.Clear();
        if (listPos == null)
        {
            listPos = new List<int>();
            for (int i = 0; i < allSpawnPos.Length; i++)
            {
                listPos.Add(i);
            }
        }

        int wideRangeSlot = -1;
        // From 2000 points, one random slot draws from shapes 0 to 12 instead of the usual range.
        if (ScoreManager.instance.currScore >= 2000)
        {
            wideRangeSlot = Random.Range(0, listPos.Count);
        }
        var type = Random.Range(0, 100) <= 50 ? 0 : 1;

        // On every fifth set the memory of the previous set is dropped, and all shapes come from
        // indices 1 to 3.
        if (countOfRefresh%5==0 && countOfRefresh != 0)
        {
            listOld.Clear();
        }

        for (int i = 0; i < listPos.Count; i++)
        {
            int rd;
            bool contains;
            
            do
            {
                rd = Random.Range(minRandom, maxRandom);
                if (wideRangeSlot == i)
                {
                    rd = Random.Range(0, 13);
                }

                if (countOfRefresh%5==0 && countOfRefresh != 0)
                {
                    rd = Random.Range(1, 4);
                }
                // A shape is redrawn if it is already in this set, or if it appeared in the
                // previous set and has only one variant, since that piece would repeat exactly.
                contains = listOld.ContainsKey(rd) && allShape[rd].listData.Count == 1;
            } while (listRd.Contains(rd) || contains);

            listRd.Add(rd);
        }

        // Copy of the previous set, needed because listOld is rebuilt for this set below.
        var dic = new Dictionary<int, int>();
        foreach (var pair in listOld)
        {
            dic.Add(pair.Key, pair.Value);
        }
        listOld.Clear();
        for (int i = 0; i < listPos.Count; i++)
        {

            bool oldVal = false;
            int variant;
            do
            {
                // A shape kept from the previous set must take a different variant, and the
                // one-variant case was excluded above, so another variant exists. Example: if the
                // last set used shape 2 variant 1, shape 2 now redraws until it gets any variant
                // but 1.
                variant = Random.Range(0, allShape[listRd[i]].listData.Count);
                if (dic.ContainsKey(listRd[i]))
                {
                    oldVal = dic[listRd[i]] == variant;
                }
            } while (oldVal);

            listOld.Add(listRd[i], variant);

            var dm = new BlockDemoData(listRd[i], variant, listPos[i]);
            SpawnOnPos(dm);
        }

        CheckCanDropAble();

        StartCoroutine(nameof(SpawnEffect));
    }

    public void SpawnOnPos(BlockDemoData dt)
    {
        GameObject demoBlockGo = Instantiate(blockDemoPrefab, allSpawnPos[dt.indexInBoard].position, Quaternion.identity);
        // Colour is drawn at random from the loaded block sprites.
        var colorId = Random.Range(0, PreloadScript.instance.allBlockSp.Length);
        BlockDemo demoBlock = demoBlockGo.GetComponent<BlockDemo>();
        demoBlock.myIndexInBoard = dt.indexInBoard;
        listDemoBlock.Add(demoBlock);
        demoBlock.demoData = dt;
        demoBlock.SetData(allShape[dt.index1].listData[dt.index2], colorId);
        listBlockDemoData.Add(dt);
        // Starts almost invisible; SpawnEffect grows it and enables clicking.
        demoBlockGo.transform.localScale = Vector3.one * 0.01f;
    }

    IEnumerator SpawnEffect()
    {
        // Each piece tweens to 0.4 scale over 0.5 seconds, starting 0.1 seconds after the previous
        // one, and becomes clickable when its tween completes.
        foreach (var blockDemo in listDemoBlock)
        {
            blockDemo.transform.DOScale(0.4f, 0.5f).OnComplete((() => blockDemo.canClick = true)).SetEase(Ease.InOutCubic);
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.5f);
    }
}
