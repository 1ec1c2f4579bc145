// The start's commands (pointer, time, buttons, editor menu, scenes) and its text view of the screen.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Turns one text command into pointer, time, click, menu or scene actions on Host, then describes
/// the live objects as text.
/// </summary>
public static class Game
{
    /// <summary>Runs one command and returns what was logged and the view.</summary>
    public static string Run(string line)
    {
        // RemoveEmptyEntries collapses repeated spaces, so "move  3 4" still has its coordinates
        // in words[1] and words[2]. A blank line would leave words empty and words[0] would throw,
        // which is why the start skips blank lines.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The invariant culture makes "1.5" parse the same under any locale. A missing or
        // non-numeric argument throws out of Run.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            // Both set the pointer as pressed at (x, y). Input.Advance turns the first pressed
            // frame after a release into a button-down and later ones into a hold, so a "move"
            // right after "up" also counts as a press.
            case "down":
            case "move":
                Host.Pointer(new Vector3(Number(1), Number(2)), true);
                Host.Frame();
                break;
            case "up":
                // The pointer keeps its last position, so the release happens where the drag
                // ended.
                Host.Pointer(Input.mousePosition, false);
                Host.Frame();
                break;
            case "wait":
                // At time 1.00, "wait 0.5" runs frames until Time.time reaches 1.50, which is 15
                // frames at the default 30 a second. The 1e-4 margin keeps float rounding in the
                // summed time from adding an extra frame.
                var end = Time.time + Number(1);
                while (Time.time < end - 1e-4f) Host.Frame();
                break;
            case "click":
                // Only buttons on active objects with this exact name and enabled are searched.
                // When names repeat, the first match wins.
                var button = Active<Button>().FirstOrDefault(b => b.name == words[1] && b.enabled);
                // Otherwise the listeners run inside a frame as its UI step, after Update and
                // before coroutines, and any exception they throw is logged.
                if (button == null) Debug.Log(words[1] + " can't be clicked");
                else Host.Frame(button.onClick.Invoke);
                break;
            case "menu":
                // The label is everything after the component name, so a menu label may contain
                // spaces.
                var label = string.Join(" ", words.Skip(2));
                // Searches every root object and its descendants, active or not, and takes the
                // first MonoBehaviour whose type name matches exactly.
                var component = Host.Objects.Where(g => g.transform.parent == null).SelectMany(g => g.GetComponentsInChildren<MonoBehaviour>()).FirstOrDefault(c => c.GetType().Name == words[1]);
                // GetMethods without flags sees only public methods, and the ContextMenu text must
                // equal the label.
                var method = component?.GetType().GetMethods().FirstOrDefault(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == label);
                // The method is invoked with no arguments, so it must take none.
                if (method == null) Debug.Log($"no menu {words[1]} {label}");
                else Host.Frame(() => method.Invoke(component, null));
                break;
            case "scene":
                // This only records the name. The frame's end destroys the objects that are not
                // kept and builds and wakes the new scene, so the returned view shows it after
                // Awake and before any Start.
                SceneManager.LoadScene(words[1]);
                Host.Frame();
                break;
            default:
                Debug.Log("unknown command: " + line);
                break;
        }
        // Every command, known or not, returns the log and the view.
        return Output();
    }

    public static string Output()
    {
        // Each log entry becomes one "> " line ahead of the view. Clearing afterwards means each
        // message is printed once.
        var text = string.Concat(Host.log.Select(l => "> " + l + "\n")) + View();
        Host.log.Clear();
        return text;
    }

    /// <summary>
    /// Gives one component per active object, because GetComponent returns only the first of type T
    /// on it.
    /// </summary>
    static T[] Active<T>() => Host.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();

    public static string View()
    {
        var view = new StringBuilder($"time {Time.time:0.00} s\n");
        var board = BoardManager.instance;
        // The board section is skipped where no BoardManager exists, as in Splash, or before
        // matrixMap is set.
        if (board != null && board.matrixMap != null)
        {
            // With size 1 and spacing 0.1 the step is 1.1, so cell (2, 3) sits at startPos x +
            // 2.2, y + 3.3.
            var step = board.size + board.spacing;
            view.AppendLine($"board: cell (column c, row r) at x = {board.startPos.position.x} + {step}c, y = {board.startPos.position.y} + {step}r");
            view.AppendLine("  digit: colour, p: preview, L: in a line the piece would clear, *: hint, g: grey, -: locked, .: empty");
            // The top row is printed first so the text reads like the screen. matrixMap is indexed
            // [column, row], and the columns are also counted with rowCount.
            for (int r = board.rowCount - 1; r >= 0; r--)
                view.AppendLine($"  r{r} " + string.Concat(Enumerable.Range(0, board.rowCount).Select(c => " " + Cell(board.matrixMap[c, r]))));
            view.AppendLine("     " + string.Concat(Enumerable.Range(0, board.rowCount).Select(c => " " + c)));
            // Empty piece slots are null and are skipped.
            foreach (var piece in board.listDemoBlock.Where(p => p != null))
                view.AppendLine($"piece in slot {piece.myIndexInBoard} at {(Vector2)piece.transform.position} scale {piece.transform.localScale.x:0.##}: "
                    + $"shape {piece.demoData.index1}.{piece.demoData.index2}, colour {piece.myColor}, cells "
                    + string.Join(" ", piece.data.listIndex.Select(i => $"{i.x},{i.y}"))
                    + (piece.isGray ? ", grey" : "") + (piece.canClick ? "" : ", not ready") + (piece.isOnDrag ? ", dragged" : ""));
            if (board.contentObj.transform.childCount > 0)
                view.AppendLine($"contentObj: {board.contentObj.transform.childCount} cell backgrounds");
            if (board.data != null && board.data.listIndex != null)
                view.AppendLine("data: " + string.Join(" ", board.data.listIndex.Select(i => $"{i.x},{i.y}")));
        }
        // Each Image prints its sprite through Object.ToString, which gives the sprite's name.
        foreach (var text in Active<Text>()) view.AppendLine($"{text.name}: {text.text}");
        foreach (var image in Active<Image>()) view.AppendLine($"{image.name}: {image.sprite}");
        foreach (var go in Host.Objects.Where(g => g.activeInHierarchy))
        {
            // Panels and popups appear in brackets only while active in the hierarchy.
            if (go.name.EndsWith("Panel") || go.name.EndsWith("Popup")) view.AppendLine($"[{go.name}]");
            if (go.name is "Hand" or "CubeA" or "CubeB") view.AppendLine($"{go.name} at {go.transform.position}");
        }
        return view.ToString();
    }

    /// <summary>
    /// The checks run in priority order, and the first match wins: hint, then preview, then empty
    /// or locked, then grey, then colour.
    /// </summary>
    static char Cell(BlockBehaviour cell)
    {
        if (cell.suggestRenderer.enabled) return '*';
        if (cell.tempBlock) return 'p';
        // With no fill shown, an enabled collider marks a free cell and a disabled one marks a
        // locked cell.
        if (!cell.fillColor.enabled) return cell.GetComponent<Collider2D>().enabled ? '.' : '-';
        // Any trigger ever set on the grey animator counts as grey.
        if (cell.animGray.lastTrigger != null) return 'g';
        // The colour is the index of the shown sprite in allBlockSp. A sprite not in the array
        // gives -1.
        var colour = Array.IndexOf(PreloadScript.instance.allBlockSp, cell.fillColor.sprite);
        // If the shown sprite differs from the cell's own colorId, the cell prints 'L'. For
        // example, colorId 2 showing block5 prints 'L', and showing block2 prints '2'.
        return colour != cell.entity.colorId ? 'L' : (char)('0' + colour);
    }
}
