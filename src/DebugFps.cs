/*
 * Writes the frame rate, taken as 1 / Time.deltaTime, to a text field every frame; an ON_REWARD
 * event briefly shows the reward name instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class DebugFps : MonoBehaviour
{
    public Text txt;

    void Start()
    {
        EventDispatcherExtendsion.registerListener(this, EventID.ON_REWARD,
            ((sender, param) => txt.text = string.Empty + ((EReward)param).ToString()));
    }

    void Update()
    {
        txt.text = string.Empty + 1.0f / Time.deltaTime;
    }
}
