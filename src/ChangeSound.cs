/*
 * Drives a toggle button for either sound effects or music, chosen by isSoundCheck. On start and
 * after each click it reads the current state from SoundManager into isOn and shows the matching
 * icon. The icon therefore follows the manager's state rather than flipping locally.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeSound : MonoBehaviour
{
    public bool isSoundCheck = false;
    public bool isOn;
    public Sprite onIcon;
    public Sprite offIcon;
    public Image icon;
    void Awake()
    {
        
    }
    private void Start()
    {
        Check();
        SetIcon();
    }

    public void Click()
    {
        if (isSoundCheck)
        {
            SoundManager.instance.ToggleSound();
        }
        else
        {
            SoundManager.instance.ToggleMusic();
        }
        Check();
        SetIcon();
    }

    void Check()
    {
        if (isSoundCheck)
        {
            isOn = SoundManager.instance.GetSfx();
        }
        else
        {
            isOn = SoundManager.instance.GetMusic();
        }
    }

    void SetIcon()
    {
        if (!isOn)
        {
            icon.sprite = offIcon;
        }
        else
        {
            icon.sprite = onIcon;
        }
    }
}
