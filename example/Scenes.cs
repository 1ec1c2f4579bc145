// The scenes, built in code as Unity would load them: blank placeholder sprites, named placeholder clips.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds every scene from code and registers each builder with Host under its scene name.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// These are layer indexes; masks are 1 &lt;&lt; layer, so cellLayer 8 gives mask 256.
    /// </summary>
    public const int cellLayer = 8, pieceLayer = 9;

    public static void Register()
    {
        // Splash holds only the scene changer and the ads manager.
        Host.Register("Splash", () =>
        {
            Add<ChangeScene>("ChangeScene");
            Add<AdsManager>("AdsManager");
        });
        // Main and Shapes share one builder. The flag picks the raycast layer, gives Shapes a
        // BlockData and leaves out the tutorial.
        Host.Register("Main", () => MainScene(false));
        Host.Register("Shapes", () => MainScene(true));
        Host.Register("Basics", () =>
        {
            var basics = Add<Basics>("Basics");
            basics.cubeA = Go("CubeA").transform;
            basics.cubeB = Go("CubeB", null, new Vector3(3, 0)).transform;
        });
    }

    /// <summary>
    /// worldPositionStays false makes position local to the parent. The object is activated last;
    /// while Host is building, Wake returns early, so Awake waits until Load wakes the roots.
    /// </summary>
    static GameObject Go(string name, Transform parent = null, Vector3 position = default, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// AddComponent calls Wake, which does nothing during a build, so components built here are all
    /// woken together afterwards.
    /// </summary>
    static T Add<T>(string name, Transform parent = null, Vector3 position = default) where T : Component, new() =>
        Go(name, parent, position).AddComponent<T>();

    /// <summary>
    /// This is a sprite with only a name; the view prints that name.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };

    /// <summary>
    /// The button is found by the click command through the object's name, so each clickable
    /// object's name must be unique among active buttons.
    /// </summary>
    static Button Click(GameObject go, Action click)
    {
        var button = go.AddComponent<Button>();
        button.onClick.AddListener(click);
        return button;
    }

    /// <summary>Main, or Shapes: Main without the tutorial, where the pointer clicks board cells into BoardManager.data.</summary>
    static void MainScene(bool shapes)
    {
        var preload = Add<PreloadScript>("PreloadScript");
        // Seven sprites, block0 to block6. Game.Cell reads a cell's colour as an index into this
        // array, so colour digits run 0 to 6.
        preload.allBlockSp = Enumerable.Range(0, 7).Select(i => Art("block" + i)).ToArray();
        preload.grayBlock = Art("gray");

        var sound = Add<SoundManager>("SoundManager");
        // Every public AudioClip field of SoundManager is found by reflection and given a clip
        // named after the field, so a new clip field needs no change here.
        foreach (var clip in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            clip.SetValue(sound, new AudioClip { name = clip.Name });
        sound.sfxSource = Add<AudioSource>("Sfx", sound.transform);
        sound.musicSource = Add<AudioSource>("Music", sound.transform);
        sound.musicSource.clip = new AudioClip { name = "music" };

        var score = Add<ScoreManager>("ScoreManager");
        score.scoreTxt = Add<Text>("Score");
        score.bestScoreTxt = Add<Text>("Best");
        // In Shapes the press raycast hits board cells, and in Main it hits pieces.
        Add<RaycastDrag>("RaycastDrag").layer = 1 << (shapes ? cellLayer : pieceLayer);
        Add<AdsManager>("AdsManager");
        Add<InappPurchaseManager>("InappPurchaseManager");
        // The assignment both creates the Fps Text and stores it in DebugFps.txt.
        Add<DebugFps>("DebugFps").txt = Add<Text>("Fps");

        var board = Add<BoardManager>("BoardManager");
        board.startPos = Go("StartPos").transform;
        board.board = Go("Board");
        // Placed at x -6, away from the board cells.
        board.contentObj = Go("ContentObj", null, new Vector3(-6, 0));
        // Prefab removes the built cell from the scene list, so it does not appear in the view and
        // lives on only through Instantiate copies.
        board.blockBg = CellPrefab();
        board.blockDemoPrefab = PiecePrefab();
        // Shapes.json is read from the program's base directory. A missing or malformed file
        // throws out of the scene build.
        board.allShape = JsonConvert.DeserializeObject<Shape[]>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Shapes.json")));
        // There are three spawn points at x 1.5, 4 and 6.5 on y -2.5; the Select index names them
        // Spawn0 to Spawn2.
        board.allSpawnPos = new[] { 1.5f, 4, 6.5f }.Select((x, i) => Go("Spawn" + i, null, new Vector3(x, -2.5f)).transform).ToArray();
        board.addedScoreTxt = Add<Text>("AddedScore");
        board.addedScoreAnim = board.addedScoreTxt.gameObject.AddComponent<Animator>();
        board.comboImg = Add<Image>("Combo");
        board.animCombo = board.comboImg.gameObject.AddComponent<Animator>();
        // Range(2, 5) yields 2 to 6, so the sprites are combo2 to combo6.
        board.allComboSprite = Enumerable.Range(2, 5).Select(i => Art("combo" + i)).ToArray();
        board.clearAnim = Add<Animator>("Clear");
        // Only Shapes gets an empty BlockData, which the view then prints under "data".
        if (shapes) board.data = ScriptableObject.CreateInstance<BlockData>();

        var reset = Add<ResetButton>("Reset");
        reset.countTxt = Add<Text>("ResetCount", reset.transform);
        var resetButton = Click(reset.gameObject, reset.Click);
        var videoButton = Click(Go("Video"), reset.VideoClick);
        // PausePanel starts inactive, so Resume cannot be clicked until Pause shows the panel.
        var pausePanel = Go("PausePanel", null, default, false);
        var pauseButton = Click(Go("Pause"), () =>
        {
            pausePanel.SetActive(true);
            board.PauseGame(true);
        });
        Click(Go("Resume", pausePanel.transform), () =>
        {
            pausePanel.SetActive(false);
            board.PauseGame(false);
        });
        // These are the three buttons handed to the board for disabling.
        board.allBtnNeedDisable = new[] { resetButton, videoButton, pauseButton };
        // The Sound and Music toggles share this code. isSoundCheck is true only for Sound, and
        // the icons are soundOn, soundOff, musicOn and musicOff.
        foreach (var name in new[] { "Sound", "Music" })
        {
            var toggle = Add<ChangeSound>(name);
            toggle.isSoundCheck = name == "Sound";
            toggle.icon = toggle.gameObject.AddComponent<Image>();
            toggle.onIcon = Art(name.ToLower() + "On");
            toggle.offIcon = Art(name.ToLower() + "Off");
            Click(toggle.gameObject, toggle.Click);
        }
        var buy = Add<BuyRefreshBtn>("BuyRefresh");
        buy.myProductName = InappPurchaseManager.refreshProduct;
        Click(buy.gameObject, buy.Buy);

        var secondChance = Add<SecondChance>("SecondChance");
        // The popup starts hidden, so Watch and Close are clickable only after ShowPopup.
        secondChance.popup = Go("SecondChancePopup", secondChance.transform, default, false);
        Click(Go("Watch", secondChance.popup.transform), secondChance.WatchClick);
        Click(Go("Close", secondChance.popup.transform), secondChance.CloseClick);

        var gameOver = Add<GameOver>("GameOver");
        gameOver.panel = Go("GameOverPanel", gameOver.transform, default, false);
        gameOver.scoreTxt = Add<Text>("FinalScore", gameOver.panel.transform);
        gameOver.bestScoreTxt = Add<Text>("FinalBest", gameOver.panel.transform);
        // Both calls run in the same frame. The load of Main that Replay asks for happens at that
        // frame's end.
        Click(Go("Replay", gameOver.panel.transform), () =>
        {
            board.ShowAds();
            gameOver.Replay();
        });

        // Shapes stops here, so board.tut stays unset.
        if (shapes) return;
        var tutorial = Add<Tutorial>("Tutorial");
        tutorial.hand = Go("Hand", null, default, false);
        tutorial.hand.AddComponent<SpriteRenderer>();
        // The tutorial object sits at the origin, so this local position equals the first spawn
        // point's world position.
        tutorial.startPos = Go("HandStart", tutorial.transform, board.allSpawnPos[0].position).transform;
        tutorial.endPos = Go("HandEnd", tutorial.transform, new Vector3(3.85f, 3.85f)).transform;
        tutorial.btnReset = resetButton;
        tutorial.btnPause = pauseButton;
        tutorial.videoBtn = videoButton;
        board.tut = tutorial;
    }

    static GameObject CellPrefab()
    {
        var cell = Add<BlockBehaviour>("Block");
        // The cell layer lets the Shapes raycast and the pieces' cell mask hit cells. The
        // collider's enabled flag is what the view reads to tell empty from locked.
        cell.gameObject.layer = cellLayer;
        cell.gameObject.AddComponent<BoxCollider2D>();
        cell.entity = new BlockEntity();
        cell.fillColor = Add<SpriteRenderer>("Fill", cell.transform);
        cell.suggestRenderer = Add<SpriteRenderer>("Suggest", cell.transform);
        // The hint renderer starts off so new cells do not print as '*'.
        cell.suggestRenderer.enabled = false;
        cell.particleOnEat = cell.gameObject.AddComponent<ParticleSystem>();
        cell.anim = cell.gameObject.AddComponent<Animator>();
        cell.animGray = cell.fillColor.gameObject.AddComponent<Animator>();
        return Host.Prefab(cell.gameObject);
    }

    /// <summary>A piece: 16 cells, [x, y] at (x, y), under content; RaycastPoint sits on cell [0, 0].</summary>
    static GameObject PiecePrefab()
    {
        var piece = Add<BlockDemo>("Piece");
        piece.gameObject.layer = pieceLayer;
        // A 4 by 4 collider covers the piece's 4 by 4 grid of cells.
        piece.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4, 4);
        // A piece's own mask targets board cells.
        piece.layer = 1 << cellLayer;
        piece.content = Go("Content", piece.transform);
        for (int i = 0; i < 16; i++)
        {
            // Integer division gives the column and the remainder the row, so Cell6 sits at (1,
            // 2).
            var cell = Add<BlockAutoRaycast>("Cell" + i, piece.content.transform, new Vector3(i / 4, i % 4));
            cell.ren = cell.gameObject.AddComponent<SpriteRenderer>();
        }
        // RaycastPoint sits at the content's origin, the same place as Cell0.
        piece.raycastPoint = Go("RaycastPoint", piece.content.transform).transform;
        return Host.Prefab(piece.gameObject);
    }
}
