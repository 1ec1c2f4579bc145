using UnityEngine;

/// <summary>
/// A press clicks what is under the pointer on layer; the piece in demo follows the pointer until
/// BlockDemo drops it on release.
/// </summary>
public class RaycastDrag : MonoBehaviour
{
    public static RaycastDrag instance;
    public BlockDemo demo;
    public LayerMask layer;

    private void Awake()
    {
        instance = this;
    }

    void Update()
    {
        Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit2D hit = Physics2D.Raycast(point, Vector2.zero, 0, layer);
            if (hit)
            {
                IClickAble clickAble = hit.collider.GetComponent<IClickAble>();
                if (clickAble != null)
                {
                    clickAble.Click(hit);
                }
            }
        }

        if (demo != null)
        {
            demo.transform.position = new Vector3(point.x, point.y, demo.transform.position.z);
        }
    }
}
