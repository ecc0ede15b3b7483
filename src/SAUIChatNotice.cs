/*
 * Shows one chat notice at a time. SetText fades and slides the message in; when the position
 * tween ends, the message waits duration seconds, then OnEndMessage plays both tweens back. The
 * end of that reverse hides the message and lets SetText work again. A message that arrives while
 * another is showing is dropped, not queued.
 */
using UnityEngine;

public class SAUIChatNotice : GUIBase
{
    public UILabel uiLabelMessage;
    public TweenAlpha tweenAlpha;
    public TweenPosition tweenPosition;
    public GUILinkLabelOnClick uiLinkLabelOnClick;
    public GameObject goMessage;
    /// <summary>
    /// Seconds the message stays fully shown between the forward and reverse tweens.
    /// </summary>
    public float duration = 3.0f;

    /// <summary>
    /// Set to false while a notice is showing; only the end of the reverse tween sets it back to
    /// true.
    /// </summary>
    private bool m_IsEnabled = true;
    
    public override void Awake()
    {
        base.Awake();

        uiLinkLabelOnClick.callback = SAUILobbyChat.OnLinkOnClick;

        // Leaves both tweens set to the reverse direction, so the direction check in
        // OnEndTweenPosition starts from a known state.
        tweenAlpha.PlayReverse();
        tweenAlpha.ResetToBeginning();
        tweenPosition.PlayReverse();
        tweenPosition.ResetToBeginning();

        goMessage.SetActive(false);
    }

    public void SetText(string msg)
    {
        // Not End Animation, Do not Message
        if (false == m_IsEnabled)
        {
            return;
        }

        Show(true, E_POPUP_TYPE.Popup);

        uiLabelMessage.text = msg;

        goMessage.SetActive(true);

        tweenAlpha.PlayForward();
        tweenAlpha.ResetToBeginning();
        tweenPosition.PlayForward();
        tweenPosition.ResetToBeginning();

        m_IsEnabled = false;
    }

    public void OnEndTweenPosition()
    {
        // The alpha tween's direction tells whether the slide just finished showing or hiding,
        // since both tweens are always played in the same direction.
        if (tweenAlpha.direction == AnimationOrTween.Direction.Forward)
        {
            Invoke("OnEndMessage", this.duration);
        }
        else
        {
            goMessage.SetActive(false);

            m_IsEnabled = true;
        }
    }

    private void OnEndMessage()
    {
        tweenAlpha.PlayReverse();
        tweenPosition.PlayReverse();
    }
}
