/*
 * Plays the game's scenes through Game.Run text commands (wait seconds, pointer down/move/up at
 * world points, click a named button, menu items) and checks the text those runs return or that
 * Game.Output gathers. Start begins each scene from a reset Host on this test's own prefs file,
 * with ad loads set to succeed or fail, a fixed random seed and, unless asked, the tutorial marked
 * done. Drag, Fill and Place set up board positions on the 8×8 board reached through the
 * BoardManager singleton. The engine, the singletons, MobileAds.failLoadsForTest and the store's
 * paid set are static and shared, so parallel running is turned off.
 */
using System;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays the start's scenes on a clean engine with its own PlayerPrefs file.</summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets a fresh file name, and Dispose
    /// deletes that file when the test ends.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

    /// <summary>
    /// Runs once, before the first Host.Load, so that every scene name is known by then.
    /// </summary>
    static JobTests() => Scenes.Register();

    public void Dispose() => File.Delete(prefs);

    static BoardManager Board => BoardManager.instance;

    /// <summary>
    /// Joins the output of each command in the given order, so a test can search the text of a
    /// whole sequence at once.
    /// </summary>
    static string Run(params string[] commands) => string.Concat(commands.Select(Game.Run));

    /// <summary>Starts a scene; a game past its tutorial unless tutorial is set, ready to play after 1.5 s.</summary>
    string Start(string scene = "Main", bool tutorial = false, bool video = true, int seed = 1, string wait = "wait 1.5")
    {
        // Host is reset first so that the Tut key below lands in the fresh prefs. The ad flag is
        // set before Load so that loads made while the scene starts already see it.
        Host.Reset(prefs);
        MobileAds.failLoadsForTest = !video;
        UnityEngine.Random.InitState(seed);
        if (!tutorial) PlayerPrefs.SetInt("Tut", 1);
        Host.Load(scene);
        // Game.Output holds what the scene printed while loading, ahead of the wait's own output.
        return Game.Output() + Run(wait);
    }

    /// <summary>Drags the piece so that its cell [0, 0] is over board cell (column, row).</summary>
    static string Drag(BlockDemo piece, int column, int row, string release = "up")
    {
        var from = piece.transform.position;
        // Board cells are 1.1 units apart, so column 2, row 1 is (2.2, 1.1), less the piece
        // content's local offset scaled by 1.05. Invariant formatting keeps a point as the decimal
        // sign whatever the culture.
        var to = new Vector3(1.1f * column, 1.1f * row) - piece.content.transform.localPosition * 1.05f;
        return Run(FormattableString.Invariant($"down {from.x} {from.y}"), FormattableString.Invariant($"move {to.x} {to.y}"), release);
    }

    static void Fill(Func<int, int, bool> where)
    {
        // Each cell is filled and given colour 0, so every fill in the tests looks the same
        // whatever was there before.
        for (int c = 0; c < 8; c++)
            for (int r = 0; r < 8; r++)
                if (where(c, r))
                {
                    Board.matrixMap[c, r].SetFill(true);
                    Board.matrixMap[c, r].SetColor(0);
                }
    }

    /// <summary>Puts the shape in slot 0, fills the board where asked and drops the shape with its cell [0, 0] on (0, 0).</summary>
    static string Place(int shape, Func<int, int, bool> where)
    {
        Board.Replace(0, 0, shape, 0);
        Fill(where);
        // The 1.5 s wait lets the drop take effect, so callers read the state after it.
        return Drag(Board.listDemoBlock[0], 0, 0) + Run("wait 1.5");
    }

    /// <summary>
    /// Counts board cells whose entity holds a block. Cells held in the drag preview are counted
    /// separately as tempBlock.
    /// </summary>
    static int Filled => Board.listAllBlock.Count(b => b.entity.isBlock);

    [Fact]
    public void SplashLoadsMainKeepingOneAdsManager()
    {
        // At 0.9 s the splash scene still runs and there is no board yet. By 1.1 s Main has
        // loaded, with the same AdsManager and only one of them.
        var log = Start("Splash", wait: "wait 0.9");
        var ads = AdsManager.instance;
        Assert.True(Board == null);
        log += Run("wait 0.2");
        Assert.NotNull(Board);
        Assert.True(ads == AdsManager.instance);
        Assert.Single(Host.Objects, g => g.GetComponent<AdsManager>() != null);
        Assert.Contains("ads: banner shown at the Bottom", log);
        Assert.True(AdsManager.instance.interstitial.IsLoaded() && AdsManager.instance.IsRewardVideoLoaded());
    }

    [Fact]
    public void NewGameBuildsBoardThenGrowsPiecesIn()
    {
        // At 0.15 s the board matrix does not exist yet. By 0.25 s all 64 cells do, and the pieces
        // sit on their spawn points, unclickable until they have grown to scale 0.4 a second
        // later.
        Start(wait: "wait 0.15");
        Assert.Null(Board.matrixMap);
        Run("wait 0.1");
        Assert.Equal(64, Board.listAllBlock.Count);
        Assert.Equal(Board.allSpawnPos.Select(p => (Vector2)p.position), Board.listDemoBlock.Select(p => (Vector2)p.transform.position));
        Assert.All(Board.listDemoBlock, p => Assert.False(p.canClick));
        Run("wait 1");
        Assert.All(Board.listDemoBlock, p => Assert.True(p.canClick && p.transform.localScale.x == 0.4f));
    }

    [Fact]
    public void DraggedPieceFillsFreeCellsOrSnapsBack()
    {
        Start();
        var piece = Board.listDemoBlock[0];
        // Releasing with "wait 0" holds the piece over the board, so the preview shows one
        // tempBlock per cell of the piece.
        var log = Drag(piece, 1, 1, "wait 0");
        Assert.Equal(piece.data.listIndex.Count, Board.listAllBlock.Count(b => b.tempBlock));
        log += Run("up");
        Assert.Contains("plays grabBlock", log);
        Assert.Contains("plays dropBlockDirect", log);
        Assert.Equal(piece.data.listIndex.Count, Filled);
        // The used piece compares equal to null once it has been placed.
        Assert.True(piece == null);

        var other = Board.listDemoBlock[0];
        Vector2 home = other.transform.position;
        // Column -6 lies off the board, so the drop is refused and the piece returns to its spawn
        // point.
        Assert.Contains("plays dropBlockWrong", Drag(other, -6, 2));
        Assert.Equal(home, (Vector2)other.transform.position);

        // While the game is paused, a drag picks up no piece and moves nothing.
        Run("click Pause");
        Drag(other, 4, 4);
        Assert.True(RaycastDrag.instance.demo == null);
        Assert.Equal(home, (Vector2)other.transform.position);
    }

    [Theory]
    [InlineData(1, 0, 10)]
    [InlineData(1, 1, 30)]
    [InlineData(2, 1, 50)]
    [InlineData(2, 2, 100)]
    [InlineData(3, 2, 200)]
    [InlineData(3, 3, 500)]
    public void FullLinesClearAndScoreByCombo(int rows, int columns, int score)
    {
        Start();
        // Shape 10 is dropped on the 3×3 corner, which completes the first rows and columns. Cell
        // (7,7) keeps the board from emptying. For rows 2 and columns 1 there are three lines,
        // leaving (3-2)*(3-1)+1 = 3 cells and a score of 50. Only six lines earn a reset item.
        Place(10, (c, r) => (r < rows && c >= 3) || (c < columns && r >= 3) || (c == 7 && r == 7));
        Assert.Equal(score, ScoreManager.instance.currScore);
        Assert.Equal((3 - rows) * (3 - columns) + 1, Filled);
        Assert.Equal(rows + columns == 6 ? 1 : 0, ItemManager.GetItem(EItem.RESET));
        if (rows + columns > 1) Assert.Equal("combo" + (rows + columns), Board.comboImg.sprite.name);
    }

    [Fact]
    public void EmptiedBoardGivesBonusAndScoreIsKept()
    {
        Start();
        // Shape 1 completes row 0, and with that line cleared the board is left empty. The best
        // score is then stored under bestScoreKey.
        var view = Place(1, (c, r) => r == 0 && c > 0);
        Assert.Contains("Score: 310", view);
        Assert.Contains("Best: 310", view);
        Assert.Equal(310, PlayerPrefs.GetInt(Constant.bestScoreKey));
    }

    [Fact]
    public void NewBatchSpawnsWhenAllPiecesAreUsed()
    {
        Start();
        // Shape 1 goes in all three slots, and the pieces are dropped on columns 0, 2 and 4 of row
        // 0, so no line completes. Only after the third drop is a new batch of three spawned.
        for (int i = 0; i < 3; i++) Board.Replace(i, i, 1, 0);
        Drag(Board.listDemoBlock[0], 0, 0);
        Drag(Board.listDemoBlock[0], 2, 0);
        Assert.Single(Board.listDemoBlock);
        Drag(Board.listDemoBlock[0], 4, 0);
        Assert.Equal(3, Board.listDemoBlock.Count);
        Assert.Equal(2, PlayerPrefs.GetInt(Constant.countResetKey));
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(2000, 0)]
    [InlineData(0, 4)]
    public void SpawnDrawsEasyShapesEveryFifthBatchAndAllFromTwoThousand(int score, int batches)
    {
        // Draws the first batch for 20 seeds, each from empty prefs holding only the given score
        // and batch counter. It then collects the distinct shape numbers: shapes from 5 up appear
        // only at a score of 2000, and with the counter at 4 the shapes drawn below 5 are only 1,
        // 2 and 3.
        var shapes = Enumerable.Range(0, 20).SelectMany(seed =>
        {
            File.Delete(prefs);
            Host.Reset(prefs);
            PlayerPrefs.SetInt(Constant.scoreKey, score);
            PlayerPrefs.SetInt(Constant.countResetKey, batches);
            Start(seed: seed, wait: "wait 0.3");
            return Board.listDemoBlock.Select(p => p.demoData.index1);
        }).Distinct().OrderBy(s => s).ToList();
        Assert.Equal(score >= 2000, shapes.Max() >= 5);
        Assert.Equal(batches == 4 ? "1 2 3" : "0 1 2 3 4", string.Join(" ", shapes.Where(s => s < 5)));
    }

    [Fact]
    public void PieceWithoutPlaceTurnsGreyAndLastPieceIsHinted()
    {
        Start();
        Board.Replace(0, 0, 1, 0);
        Board.Replace(1, 1, 1, 0);
        // Two single-cell pieces go to (7,7) and (6,7), and the rest of the board is filled except
        // the 3×3 corner. The square in the last slot then fits only there, and those nine cells
        // are hinted.
        Board.Replace(2, 2, 10, 0);
        Drag(Board.listDemoBlock[0], 7, 7);
        Drag(Board.listDemoBlock[0], 6, 7);
        Fill((c, r) => c > 2 || r > 2);
        Board.CheckCanDropAble();
        Assert.Equal(9, Board.listAllBlock.Count(b => b.suggestRenderer.enabled && b.entity.columnIndex < 3 && b.entity.rowIndex < 3));

        // Filling (1,1) leaves the square no place. It turns grey, with the grey sprite, and a
        // pointer press no longer starts a drag.
        Fill((c, r) => c == 1 && r == 1);
        Board.CheckCanDropAble();
        var square = Board.listDemoBlock[0];
        Assert.True(square.isGray);
        Assert.Equal(PreloadScript.instance.grayBlock, square.listRealBlock[0].ren.sprite);
        Run(FormattableString.Invariant($"down {square.transform.position.x} {square.transform.position.y}"));
        Assert.False(square.isOnDrag);
    }

    [Fact]
    public void MoveIsSavedAndNewStartContinues()
    {
        Start();
        Board.Replace(1, 2, 1, 0);
        Board.Replace(2, 1, 2, 0);
        // The square on row 0 completes that row for a score of 10. A restart with another seed
        // must show the same cells, pieces and score, so they come from the saved prefs and are
        // not drawn again.
        Place(10, (c, r) => r == 0 && c > 2);
        var cells = Board.listAllBlock.Select(b => b.entity.isBlock).ToList();
        var pieces = Board.listDemoBlock.Select(p => (p.demoData.index1, p.demoData.index2, p.transform.position)).ToList();
        Start(seed: 7);
        Assert.Equal(10, ScoreManager.instance.currScore);
        Assert.Equal(cells, Board.listAllBlock.Select(b => b.entity.isBlock));
        Assert.Equal(pieces, Board.listDemoBlock.Select(p => (p.demoData.index1, p.demoData.index2, p.transform.position)));
    }

    [Fact]
    public void StuckWithoutVideoGreysOutAndReplayStartsNewGame()
    {
        // With video loads failing there is no second chance. Within 1 s the music mutes and the
        // buttons are hidden, and the game-over panel follows after 3.5 s more, once every cell
        // has shown grey. By then the saved board and pieces are deleted.
        Start(video: false);
        Fill((c, r) => true);
        Board.CheckCanDropAble();
        var log = Run("wait 1");
        Assert.Contains("Music: muted", log);
        Assert.False(Board.allBtnNeedDisable[0].gameObject.activeInHierarchy);
        Assert.DoesNotContain("[GameOverPanel]", log);
        log = Run("wait 3.5");
        Assert.All(Board.listAllBlock, b => Assert.Equal("Show", b.animGray.lastTrigger));
        Assert.Contains("[GameOverPanel]", log);
        Assert.Contains("FinalScore: 0", log);
        Assert.False(PlayerPrefs.HasKey(Constant.mapKey) || PlayerPrefs.HasKey(Constant.blockDemoKey));

        Run("click Replay", "wait 1.5");
        Assert.Equal(0, Filled);
        Assert.Equal(3, Board.listDemoBlock.Count);
    }

    [Fact]
    public void WatchedVideoClearsCentreAndClosedPopupEndsGame()
    {
        Start();
        Fill((c, r) => true);
        Board.CheckCanDropAble();
        // With a loaded video the second-chance popup opens. Watching it reports the reward and
        // closes the popup, and within 1 s the 4×4 centre (columns and rows 2 to 5) is emptied,
        // leaving 48 filled cells.
        Assert.Contains("[SecondChancePopup]", Run("wait 0.1"));
        var log = Run("click Watch");
        Assert.Contains("ads: rewarded video shown", log);
        Assert.Contains("Fps: SECOND_CHANCE", log);
        Assert.DoesNotContain("[SecondChancePopup]", log);
        Run("wait 1");
        Assert.Equal(64 - 16, Filled);
        Assert.Equal(16, Board.listAllBlock.Count(b => !b.entity.isBlock && b.entity.columnIndex is >= 2 and < 6 && b.entity.rowIndex is >= 2 and < 6));

        // The stub unloads a video once it is shown, so this shows that a new one was loaded after
        // the reward.
        Assert.True(AdsManager.instance.IsRewardVideoLoaded());
        Fill((c, r) => true);
        Board.CheckCanDropAble();
        Assert.Contains("[GameOverPanel]", Run("click Close", "wait 4"));
    }

    [Fact]
    public void ResetUsesItemToReplacePiecesAndNoneDoesNothing()
    {
        Start();
        var pieces = Board.listDemoBlock.ToList();
        // With no reset items, Reset plays nothing and keeps the same three pieces.
        Assert.DoesNotContain("plays reset", Run("click Reset"));
        Assert.Equal(pieces, Board.listDemoBlock);

        // The video reward gives one reset. While one is held, a stuck board opens no
        // second-chance popup, and Reset spends it to put new pieces in slots 0 to 2.
        Assert.Contains("ResetCount: 1", Run("click Video"));
        Fill((c, r) => true);
        Board.CheckCanDropAble();
        Assert.DoesNotContain("[SecondChancePopup]", Run("wait 0.5"));
        Assert.Contains("plays reset", Run("click Reset"));
        Assert.Equal(0, ItemManager.GetItem(EItem.RESET));
        Assert.Equal(new[] { 0, 1, 2 }, Board.listDemoBlock.Select(p => p.myIndexInBoard).OrderBy(i => i));
        Assert.Empty(Board.listDemoBlock.Intersect(pieces));
    }

    [Fact]
    public void InterstitialShowsUntilAdsAreRemoved()
    {
        Start();
        Assert.Contains("ads: interstitial shown", ShowAds());
        Assert.Contains("ads: interstitial shown", ShowAds());
        // Buying remove-ads hides the banner at once and stops interstitials. A later Start on the
        // same prefs file shows no banner either.
        UnityPurchasing.MarkPaidForTest(InappPurchaseManager.removeAdsProduct);
        InappPurchaseManager.instance.BuyProductID(InappPurchaseManager.removeAdsProduct);
        Assert.Contains("ads: banner hidden", Game.Output());
        Assert.DoesNotContain("interstitial", ShowAds());
        Assert.DoesNotContain("banner shown", Start());
    }

    static string ShowAds()
    {
        Board.ShowAds();
        return Game.Output();
    }

    [Fact]
    public void UnpaidPurchaseGrantsNothingAndPaidOneAddsItems()
    {
        Start();
        // The store declines unless the product was marked paid, so nothing is granted. A paid
        // refresh gives five resets.
        Assert.Contains("purchase: refresh failed: PaymentDeclined", Run("click BuyRefresh"));
        Assert.Equal(0, ItemManager.GetItem(EItem.RESET));
        UnityPurchasing.MarkPaidForTest(InappPurchaseManager.refreshProduct);
        Assert.Contains("ResetCount: 5", Run("click BuyRefresh"));
    }

    [Fact]
    public void SoundAndMusicTogglesAreKept()
    {
        Start();
        // With sound off, a drag writes no Sfx line. After a restart, music plays muted and its
        // button shows musicOff.
        var log = Run("click Sound", "click Music");
        Assert.Contains("Sound: soundOff", log);
        Assert.Contains("Music: muted", log);
        Assert.DoesNotContain("Sfx: plays", Drag(Board.listDemoBlock[0], 0, 0));
        log = Start();
        Assert.Contains("Music: plays music (loop) (muted)", log);
        Assert.Contains("Music: musicOff", log);
    }

    [Fact]
    public void TutorialLocksBoardUntilFirstScore()
    {
        // The tutorial leaves only 4 of the 64 cells clickable, with 24 filled and (3,3) and (4,4)
        // empty, and offers shape 5. The hint hand is at another place 0.3 s later.
        var view = Start(tutorial: true, wait: "wait 1");
        Assert.Equal(60, Board.listAllBlock.Count(b => !b.GetComponent<Collider2D>().enabled));
        Assert.Equal(24, Filled);
        Assert.False(Board.matrixMap[3, 3].entity.isBlock || Board.matrixMap[4, 4].entity.isBlock);
        Assert.Equal((5, 0), (Board.listDemoBlock[0].demoData.index1, Board.listDemoBlock[0].demoData.index2));
        Assert.NotEqual(view.Split("Hand at")[1].Split('\n')[0], Run("wait 0.3").Split("Hand at")[1].Split('\n')[0]);

        // Dropping on (3,3) scores, which ends the tutorial. Every cell becomes clickable again,
        // three resets are given and Tut is stored, so the next start shows no hand.
        Drag(Board.listDemoBlock[0], 3, 3);
        Run("wait 0.5");
        Assert.All(Board.listAllBlock, b => Assert.True(b.GetComponent<Collider2D>().enabled));
        Assert.Equal(3, ItemManager.GetItem(EItem.RESET));
        Assert.True(PlayerPrefs.HasKey("Tut"));
        Assert.DoesNotContain("Hand at", Start(tutorial: true));
    }

    [Fact]
    public void DebugFpsShowsFrameRateAndRewardForOneFrame()
    {
        Start();
        // The reward name is shown for one frame, and 0.05 s later the frame rate is shown again.
        Assert.Contains("Fps: RESET_ITEM", Run("click Video"));
        Assert.Contains("Fps: 29.99", Run("wait 0.05"));
    }

    [Fact]
    public void BasicsCubesMoveAndComeBack()
    {
        // Checks the Basics cubes at 1 s and at 2 s after loading.
        Start("Basics", wait: "wait 1");
        Near(-2, 2, "CubeA");
        Near(1, 2, "CubeB");
        Run("wait 1");
        Near(0, 0, "CubeA");
        Near(3, 0, "CubeB");
    }

    /// <summary>
    /// The sum of the x and y gaps must stay under 0.01.
    /// </summary>
    static void Near(float x, float y, string name)
    {
        var position = Host.Objects.First(g => g.name == name).transform.position;
        Assert.True(Math.Abs(position.x - x) + Math.Abs(position.y - y) < 0.01f, name + " at " + position);
    }

    [Fact]
    public void EditorMenusLayOutSaveLoadAndDesignShapes()
    {
        Start();
        // After saving with column 2 filled, loading replaces the column 5 fill with the saved
        // one, so 8 cells are filled.
        Assert.Contains("contentObj: 16 cell backgrounds", Run("menu BoardManager create"));
        Fill((c, r) => c == 2);
        Run("menu BoardManager save data");
        Fill((c, r) => c == 5);
        Run("menu BoardManager load data");
        Assert.Equal(8, Filled);

        File.Delete(prefs);
        Start("Shapes");
        // In the Shapes scene, presses at (0,0), (1.1,0) and (2.2,1.1) pick the cells that the
        // save writes as 0,0 1,0 2,1.
        Run("down 0 0", "up", "down 1.1 0", "up", "down 2.2 1.1", "up");
        Assert.Contains("data: 0,0 1,0 2,1", Run("menu BoardManager save"));
    }
}
