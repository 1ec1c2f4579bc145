/*
 * Drives the look of one board cell from its BlockEntity. LoadData copies entity state onto the
 * renderer, while SetFill and SetColor write isBlock and colorId back, so view and data change
 * together. During a drag, SetPredict draws a translucent preview flagged by tempBlock, and a
 * RESET_SUGGEST post hides the suggestion highlight.
 */
using UnityEngine;
using DG.Tweening;
[System.Serializable]
public class BlockBehaviour : MonoBehaviour, IClickAble
{
    public SpriteRenderer fillColor;
    public SpriteRenderer suggestRenderer;
    public BlockEntity entity;
    public ParticleSystem particleOnEat;
    public bool tempBlock;
    public Animator anim;
    public Animator animGray;
    private void Awake()
    {
        // A RESET_SUGGEST post, such as the one a dropping piece sends, clears the highlight on
        // every registered cell.
        EventDispatcherExtendsion.registerListener(this, EventID.RESET_SUGGEST, delegate (Component sender, object param)
        {
            SetSuggest(false);
        });
    }
    void Start()
    {
    }
    public void LoadData(BlockEntity _entity)
    {
        entity = _entity;
        if (entity.isBlock)
        {
            SetColor(entity.colorId);
            SetFill(true);
        }
        else
        {
            SetFill(false);
        }
    }
    /// <summary>
    /// Plays the Show animation, empties the cell in both view and entity, and bursts the
    /// particles.
    /// </summary>
    public void Scale()
    {
        anim.SetTrigger("Show");
        SetFill(false);
        particleOnEat.Play();
    }
    public void SetSuggest(bool suggest)
    {
        if (suggest)
        {
            suggestRenderer.enabled = true;
        }
        else
        {
            suggestRenderer.enabled = false;
        }
    }
    public void SetColor(int colorId)
    {
        tempBlock = false;
        fillColor.color = PreloadScript.instance.normalBlockColor;
        fillColor.sprite = PreloadScript.instance.allBlockSp[colorId];
        entity.colorId = colorId;
    }
    public void SetColorTemp(int colorId)
    {
        fillColor.color = PreloadScript.instance.normalBlockColor;
        fillColor.sprite = PreloadScript.instance.allBlockSp[colorId];
    }
    public void ResetColor()
    {
        fillColor.sprite = PreloadScript.instance.allBlockSp[entity.colorId];
    }
    /// <summary>
    /// Graying animates occupied cells only, and ungraying restores the sprite from entity.colorId.
    /// </summary>
    public void SetGray(bool isGray)
    {
        if (isGray)
        {
            if (entity.isBlock)
            {
                animGray.SetTrigger("Show");
            }

        }
        else
        {
            fillColor.sprite = PreloadScript.instance.allBlockSp[entity.colorId];
        }
    }
    public void SetFill(bool isDisplay)
    {
        fillColor.enabled = isDisplay;
        entity.isBlock = isDisplay;
        
    }
    public void OnEat()
    {
        SoundManager.instance.PlaySoundByClip(SoundManager.instance.eatSound, 1);
        entity.myItem = EItem.NONE;
    }
    /// <summary>
    /// SetColor also writes colorId into the entity and clears tempBlock, so the translucent color
    /// and tempBlock = true must come after it. Passing -1 hides the fill without touching
    /// entity.isBlock.
    /// </summary>
    public void SetPredict(int colorId)
    {
        if (colorId != -1)
        {
            fillColor.enabled = true;
            SetColor(colorId);
            fillColor.color = PreloadScript.instance.opacityBlockColor;
            tempBlock = true;
        }
        else
        {
            fillColor.color = PreloadScript.instance.normalBlockColor;
            fillColor.enabled = false;
            tempBlock = false;
        }
    }
    public void Click(object obj)
    {
        SetFill(!entity.isBlock);
        // Random.Range with int arguments excludes the maximum, so any index from 0 to Length - 1
        // can come up.
        SetColor(Random.Range(0, PreloadScript.instance.allBlockSp.Length));
    }
}
