/*
 * Passes the link under the last click on uiLabel, along with this component, to callback when
 * both exist.
 */
using System;
using UnityEngine;

public class GUILinkLabelOnClick : MonoBehaviour
{
    public UILabel uiLabel;
	public Action<GUILinkLabelOnClick, string> callback;

    private void OnClick()
    {
        if (null == uiLabel)
            return;

        string url = uiLabel.GetUrlAtPosition(UICamera.lastWorldPosition);
		if (!string.IsNullOrEmpty(url) && null != callback)
			callback(this, url);
    }
}
