/*
 * Runs a one-time guided first move unless the "Tut" flag is saved. It locks every board cell
 * outside the centre 2x2 block, pre-fills the arms around that block, loops a hand pointer, and
 * waits for a score of 10. It then unlocks the cells and buttons, grants three reset items, and
 * saves the flag.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{

    public Transform startPos;
    public Transform endPos;

    public GameObject hand;

    public Button btnReset;
    public Button btnPause;
    public Button videoBtn;

    /// <summary>
    /// Destroying here means Start never runs, so the coroutine is skipped once the flag exists.
    /// </summary>
    void Awake()
    {
        if (PlayerPrefs.HasKey("Tut"))
        {
            Destroy(hand);
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        StartCoroutine(StartTutorial());
    }

    IEnumerator StartTutorial()
    {
        hand.SetActive(true);

        // Disabling the Button components blocks presses while the buttons stay visible.
        btnReset.enabled = false;
        btnPause.enabled = false;
        videoBtn.enabled = false;

        List<BlockBehaviour> lockedCells = new List<BlockBehaviour>();

        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < BoardManager.instance.rowCount; i++)
        {
            for (int j = 0; j < BoardManager.instance.rowCount; j++)
            {
                // Only rows and columns 3 and 4 pass both checks, so just that 2x2 centre stays
                // clickable; corner cells fail both and are added to the list twice.
                if (i < 3 || i >= 5)
                {
                    lockedCells.Add(BoardManager.instance.matrixMap[i, j]);
                    BoardManager.instance.matrixMap[i, j].GetComponent<Collider2D>().enabled = false;
                }

                if (j < 3 || j >= 5)
                {
                    lockedCells.Add(BoardManager.instance.matrixMap[i, j]);
                    BoardManager.instance.matrixMap[i, j].GetComponent<Collider2D>().enabled = false;
                }

                // Cells in the centre rows or columns but outside the centre, such as (3,0) or
                // (0,3), are filled with colour 1.
                if (i >= 3 && i < 5)
                {
                    if (j < 3 || j >= 5)
                    {
                        BoardManager.instance.matrixMap[i, j].SetFill(true);
                        BoardManager.instance.matrixMap[i, j].SetColor(1);
                    }
                }

                if (j >= 3 && j < 5)
                {
                    if (i < 3 || i >= 5)
                    {
                        BoardManager.instance.matrixMap[i, j].SetFill(true);
                        BoardManager.instance.matrixMap[i, j].SetColor(1);
                    }
                }
            }
        }

        BoardManager.instance.Replace(0, 0, 5, 0);

        DoHand();

        // Checked each frame; the unlock steps below run only after the score reaches 10.
        yield return new WaitUntil(() => ScoreManager.instance.currScore >= 10);

        for (int i = 0; i < lockedCells.Count; i++)
        {
            lockedCells[i].GetComponent<Collider2D>().enabled = true;
        }

        btnReset.enabled = true;
        btnPause.enabled = true;
        videoBtn.enabled = true;

        ResetButton.instance.AddResetItem(3);

        PlayerPrefs.SetInt("Tut", 1);
        PlayerPrefs.Save();
        hand.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each completed one-second move calls this again, restarting from startPos so the pointer
    /// loops.
    /// </summary>
    public void DoHand()
    {
        hand.transform.position = startPos.position;
        hand.transform.DOMove(endPos.position, 1.0f, false).OnComplete(() =>
        {
            DoHand();
        });
    }
}
