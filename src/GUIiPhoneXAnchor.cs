/*
 * At startup, on screens whose short side is less than half the long side, shifts this object by
 * DISTANCE, through its anchors if it is anchored or else through its local position.
 */
using UnityEngine;

public class GUIiPhoneXAnchor : MonoBehaviour
{
    public int DISTANCE = -54;

    private void Awake()
    {
        if (!IsiPhoneX())
            return;

        UIWidget uiWidget = GetComponent<UIWidget>();
        if (null != uiWidget && uiWidget.isAnchored)
        {
            // Landscape subtracts DISTANCE from both horizontal anchors, adding 54 with the
            // default; portrait adds it to top and bottom.
            if (Screen.width > Screen.height)
            {
                uiWidget.leftAnchor.absolute -= DISTANCE;
                uiWidget.rightAnchor.absolute -= DISTANCE;
            }
            else
            {
                uiWidget.topAnchor.absolute += DISTANCE;
                uiWidget.bottomAnchor.absolute += DISTANCE;
            }
        }
        else
        {
            Vector3 pos = transform.localPosition;
            if (Screen.width > Screen.height)
                pos.x -= DISTANCE;
            else
                pos.y += DISTANCE;
            transform.localPosition = pos;
        }
    }

    public static bool IsiPhoneX()
    {
        // Example: 1125x2436 gives about 0.46 and returns true; 1080x1920 gives 0.5625, and
        // exactly 0.5, both return false.
        if (Screen.width < Screen.height)
        {
            if (Screen.width / (float)Screen.height >= 0.5f)
                return false;
        }
        else
        {
            if (Screen.height / (float)Screen.width >= 0.5f)
                return false;
        }
        return true;
    }
}
