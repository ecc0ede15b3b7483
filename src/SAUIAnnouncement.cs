/*
 * Shows announcement messages one after another, each scrolling across a background strip.
 * EnqueueMessage adds a message to a queue and, if nothing is scrolling, starts
 * _PlayTraversalQueue, which takes the next message and tweens its label from right to left across
 * the background. OnEndTweenPosition pulls the next message, and when the queue is empty the
 * background alpha tween plays back and OnEndTweenAlpha hides the panel. m_IsPlaying is the shared
 * flag that stops a second chain from starting, while the static Flush empties the queue and
 * rewinds the tweens on the last instance that ran Awake. Screen-fade callbacks hide the panel
 * while a popup opens and bring it back when the popup closes, if messages are still playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAUIAnnouncement : GUIBase
{
    public GameObject goText;
    public Transform tmAnchor;
    public UILabel uiLabelText;
    public UISprite uiSpriteBg;
    public TweenPosition tweenPosition;
    public TweenAlpha tweenAlphaBg;
    public bool InGame
    {
        // True lifts the text 32 units; z stays at -100 either way.
        set { goText.transform.localPosition = (true == value) ? new Vector3(0, 32, -100) : new Vector3(0, 0, -100); }
    }

    private Queue<string> m_queueNotice = new Queue<string>();
    /// <summary>
    /// Read once in Awake, so later changes to the background sprite's width are not picked up.
    /// </summary>
    private float m_fHalfSpriteWidth;
    /// <summary>
    /// Set by the first EnqueueMessage and cleared only when _PlayTraversalQueue finds the queue
    /// empty or _Flush runs.
    /// </summary>
    private bool m_IsPlaying;

    /// <summary>
    /// Set in Awake; until then Flush does nothing.
    /// </summary>
    private static SAUIAnnouncement internalLocater = null;

    public static void Flush()
    {
        if(null != internalLocater)
        {
            internalLocater._Flush();
        }
    }

    public override void Awake()
    {
        base.Awake();

        internalLocater = this;
        
        // Fade-in (popup closing) reshows the panel if messages are playing, and fade-out (popup
        // opening) hides it. Plain assignment replaces any callbacks already on the fade screen.
        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().callbackFadeIn  = OnPopupCloseCB;
        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().callbackFadeOut = OnPopupOpenCB;

        this.m_fHalfSpriteWidth = this.uiSpriteBg.width / 2.0f;

        this.tmCache.parent = GSingletonMono<SAUIManager>.Inst.tmTop;

        GLayer.SetLayer(this.gameObject, SAObject.layerMask[14]);

        _FitPosition();
        // Keeps the anchor height right after every screen resize.
        GSingletonMono<SAUIFitManager>.Inst.callbackResize += this._FitPosition;
    }

    public void EnqueueMessage(string msg)
    {
        Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

        this.m_queueNotice.Enqueue(msg);

        if(false == this.m_IsPlaying)
        {
            Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

            this.m_IsPlaying = true;

            this._PlayTraversalQueue();
        }
    }

    private void _Flush()
    {
        this.m_queueNotice.Clear();
        this.m_IsPlaying = false;

        this.tweenAlphaBg.ResetToBeginning();
        this.tweenPosition.ResetToBeginning();
    }

    private void _FitPosition()
    {
        // Anchor height per aspect ratio; any ratio not listed uses 356.
        switch (SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._16x10:
                this.tmAnchor.localPosition = new Vector3(0, 405, 0);
                break;
            case SAUIFitManager.E_RATIO._18x9:
                this.tmAnchor.localPosition = new Vector3(0, 360, 0);
                break;
            case SAUIFitManager.E_RATIO._4x3:
                this.tmAnchor.localPosition = new Vector3(0, 480, 0);
                break;
            case SAUIFitManager.E_RATIO._IPhoneX:
                this.tmAnchor.localPosition = new Vector3(0, 360, 0);
                break;
            default:
                this.tmAnchor.localPosition = new Vector3(0, 356, 0);
                break;
        }
    }

    private void _PlayTraversalQueue()
    {
        if (0 < this.m_queueNotice.Count)
        {
            // Clamping speed to at least 1 means the duration is never longer than at speed 1 and
            // is never divided by zero or a negative.
            var speed = Mathf.Max(SAConfig.ANNOUNCEMENT_SPEED, 1.0f);

            this.uiLabelText.text = this.m_queueNotice.Dequeue();

            // The text starts just past the right edge of the background (its full width clear)
            // and ends with its left edge at the background's left edge.
            this.tweenPosition.from = new Vector3(this.m_fHalfSpriteWidth + this.uiLabelText.width, -111, 0);
            this.tweenPosition.to = new Vector3(-this.m_fHalfSpriteWidth, -111, 0);

            // Worked example: background 800, label 300, speed 1 gives 800 × 0.1 = 80 seconds;
            // speed 2 gives 40.
            this.tweenPosition.duration = Mathf.Max(this.uiSpriteBg.width,
                                                    this.uiLabelText.width) * 0.1f * (1.0f / speed);

            // Rewinding first makes each message start at the new from point, since the previous
            // tween ended at its to point.
            this.tweenPosition.ResetToBeginning();
            this.tweenPosition.PlayForward();

            // 배경 투명도 처리.
            this.tweenAlphaBg.PlayForward();
        }
        else
        {
            // Cleared before the reverse fade so that OnEndTweenAlpha sees false and hides the
            // panel.
            this.m_IsPlaying = false;

            this.tweenAlphaBg.PlayReverse();
        }
    }
    
    private void OnPopupOpenCB()
    {
        Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
    }

    private void OnPopupCloseCB()
    {
        // Reshows only while a message chain is running; an idle announcement stays hidden.
        if(this.m_IsPlaying)
        {
            Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
        }
    }

    public void OnEndTweenAlpha()
    {
        // The alpha tween also ends after fading in, and that case must not hide the panel; it
        // hides only once the queue has run dry.
        if(false == this.m_IsPlaying)
        {
            Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        }
    }

    public void OnEndTweenPosition()
    {
        _PlayTraversalQueue();
    }
}
