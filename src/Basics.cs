/*
 * A DOTween demo in which both cubes move by (-2, 2, 0) from their start over one second and back,
 * endlessly. cubeA uses the DOMove shortcut, while cubeB uses a getter and setter tween.
 */
using UnityEngine;

using DG.Tweening;

public class Basics : MonoBehaviour
{
	public Transform cubeA;
	public Transform cubeB;

	void Start()
    {
		DOTween.Init(recycleAllByDefault: false, useSafeMode: true, logBehaviour: LogBehaviour.ErrorsOnly);

		// Use defaults
		cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
		DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
	}
}
