/*
 * Shows a low-health warning. While the panel is shown, a coroutine checks the local player's HP
 * every 0.1 s. It fades the tweened object in when HP is under 25% of max, and fades it out on
 * recovery or death. OnEndTweenAlpha deactivates the object once a reverse fade ends, which lets a
 * later low-HP check start the fade-in again.
 */
using UnityEngine;
using System.Collections;

public class SAUIPlayWarning : GUIBase
{
    public TweenAlpha tweenAlpha;
    public UISprite uiSpriteWarningBg;

    //=========================================================
    // <private Variable>
    //=========================================================
    Coroutine m_coroutineUpdate;

    public int nSidePad = 2;

    //=========================================================
    // <super Member Function>
    //=========================================================
    public override void Awake()
    {
        base.Awake();
        _ResizeSprite();
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if(false == base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        if(true == IsShow)
        {
            // Each show starts with the warning rewound and hidden.
            tweenAlpha.ResetToBeginning();
            tweenAlpha.gameObject.SetActive(false);

            // The null check prevents a second polling loop.
            if(null == m_coroutineUpdate)
            {
                m_coroutineUpdate = StartCoroutine(OnUpdate());
            }
        }
        else
        {
            if(null != m_coroutineUpdate)
            {
                StopCoroutine(m_coroutineUpdate);
                m_coroutineUpdate = null;
            }
        }

        return true;
    }

    //=========================================================
    IEnumerator OnUpdate()
    {
        var delay = new WaitForSeconds(0.1f);

        // The loop stops once the panel is hidden.
        while(true == isShow)
        {
            if(null != GSingletonMono<SAPlayManager>.Inst.myPlayer)
            {
                // 죽었을때 처리
                if(0 >= GSingletonMono<SAPlayManager>.Inst.myPlayer.hp)
                {
                    tweenAlpha.PlayReverse();
                }
                else
                {
                    // For example, 20 of 100 HP gives 0.2, which is under 0.25 and shows the
                    // warning.
                    var fRatio = ((float)(GSingletonMono<SAPlayManager>.Inst.myPlayer.hp) / (float)(GSingletonMono<SAPlayManager>.Inst.myPlayer.maxHP));

                    // 25% 이하일 경우
                    if(0.25f > fRatio)
                    {
                        // The active check starts the fade-in only once, instead of restarting it
                        // on every poll.
                        if(false == tweenAlpha.gameObject.activeSelf)
                        {
                            tweenAlpha.gameObject.SetActive(true);
                            tweenAlpha.PlayForward();
                        }
                    }
                    else
                    {
                        if(true == tweenAlpha.gameObject.activeSelf)
                        {
                            tweenAlpha.PlayReverse();
                        }
                    }
                }
            }

            yield return delay;
        }

        m_coroutineUpdate = null;
    }

    //=========================================================
    // <Public Callback Member Function>
    //=========================================================
    public void OnEndTweenAlpha()
    {
        // Only the end of a reverse fade deactivates the object, which arms the next fade-in.
        switch(tweenAlpha.direction)
        {
            case AnimationOrTween.Direction.Reverse:
            tweenAlpha.gameObject.SetActive(false);
            break;
        }
    }

    //=========================================================
    void _ResizeSprite()
    {
        // Sizes the sprite the same way as the vision overlay: screen width in UI units plus
        // padding.
        uiSpriteWarningBg.width = (int)(Screen.width * UIRoot.list[0].pixelSizeAdjustment) + nSidePad;
        uiSpriteWarningBg.height = UIRoot.list[0].activeHeight + nSidePad;
    }
}
