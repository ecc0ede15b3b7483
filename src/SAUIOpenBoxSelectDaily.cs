/*
 * Works like its base popup, but confirming sends the choice as a daily box reward selection, read
 * through the `data` property.
 */
using UnityEngine;

public class SAUIOpenBoxSelectDaily : SAUIOpenBoxSelect
{
    public override void OnClickSelect()
    {
        if ( -1 == selectIndex )
        {
            return;
        }
        
        SAWeb.Request<NetBase.DailyBoxRewardSelect.Req>(SAWeb.OnWebResponseCB, new NetBase.DailyBoxRewardSelect.Req((int)data.type.value, data.id[selectIndex].value, data.amount[selectIndex].value));

        Show(false, E_POPUP_TYPE.Total);
    }
}
