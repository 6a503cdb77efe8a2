/*
 * Places copies of the middle segment at fixed steps up to the end piece's x, then snaps the end
 * piece to the last step; e.g. an End x of 0.5 gives 8 steps, with End moved to about 0.533.
 */
using UnityEngine;

public class MenuFloorDrawer : MonoBehaviour
{
    public Transform Middle;
    public Transform End;

    void Start()
    {
        float step = 0.06666667f;

        int count = Mathf.CeilToInt(End.localPosition.x / step);

        Middle.localPosition = Vector3.zero;

        for (int i = 1; i < count; i++)
        {
            Transform instance = (Transform)Instantiate(Middle);

            instance.parent = transform;
            instance.localPosition = Vector3.right * (step * i);
            instance.localScale = Vector3.one;
        }

        End.localPosition = Vector3.right * count * step;
    }
}
