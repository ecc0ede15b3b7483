/*
 * Draws a gauge over a player: a progress bar for every player, plus a direction arrow for the
 * local player only. The amount setter hides empty bars for other players. Show resets the panel
 * alpha and decides whether the arrow is visible. FixedUpdate keeps a fixed rotation, hides the
 * panel while the local player rides, and turns the arrow toward the auto-target direction or the
 * player's facing.
 */
using UnityEngine;

public class SAUIObjectGauge : GUIBase
{
    public UIProgressBar uiProgressBar;
    public Transform tmDir;
    public GameObject goDirWait;
    public GameObject goDirTarget;

    private Quaternion m_qTarget = Quaternion.identity;

    public bool visibleDir
    {
        set
        {
            this.tmDir.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Compared against SAPlayManager.myPlayer in every member to pick local-player behaviour.
    /// </summary>
    public SAObjectPlayer objPlayer { get; set; }

    public float amount
    {
        get
        {
            return this.uiProgressBar.value;
        }

        set
        {
            this.uiProgressBar.value = value;

            // For other players, a value near 0 hides the bar and any other value shows it. The
            // local player's bar visibility is left untouched.
            if (this.objPlayer != GSingletonMono<SAPlayManager>.Inst.myPlayer)
            {
                if (Mathf.Approximately(0.0f, value))
                {
                    this.uiProgressBar.gameObject.SetActive(false);
                }
                else
                {
                    this.uiProgressBar.gameObject.SetActive(true);
                }
            }
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (false == base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        if (true == IsShow)
        {
            this.nguiPanel.alpha = 1.0f;

            if (this.objPlayer == GSingletonMono<SAPlayManager>.Inst.myPlayer)
            {
                this.tmDir.gameObject.SetActive(true);
            }
            else
            {
                this.tmDir.gameObject.SetActive(false);
            }
        }

        return true;
    }

    private void FixedUpdate()
    {
        // The gauge's world rotation is reset every fixed step, so whatever it is parented to does
        // not change how it faces.
        this.tmCache.rotation = Quaternion.Euler(new Vector3(0.0f, -90.0f, 0.0f));

        if (this.objPlayer == GSingletonMono<SAPlayManager>.Inst.myPlayer)
        {
            if (true == this.objPlayer.ride)
            {
                this.nguiPanel.enabled = false;
            }
            else
            {
                this.nguiPanel.enabled = true;
            }

            // While a D-pad selection exists, the arrow is hidden, but the lerp below still eases
            // it toward the last stored target.
            if (null == GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().uiPlayDPadSelect)
            {
                // A squared length under 0.001 counts as no target. The wait arrow is then shown,
                // and the player's own yaw is used instead.
                if (0.001f > GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().dirAutoTarget.sqrMagnitude)
                {
                    if (false == this.goDirWait.activeSelf)
                    {
                        this.goDirWait.SetActive(true);
                    }

                    if (true == this.goDirTarget.activeSelf)
                    {
                        this.goDirTarget.SetActive(false);
                    }

                    // The yaw is negated and placed on the z axis of a 90 degree x tilt. The
                    // target direction in the other branch is converted the same way.
                    this.m_qTarget = Quaternion.Euler
                        (new Vector3(90.0f, 0.0f, -this.objPlayer.tmCache.rotation.eulerAngles.y));
                }
                else
                {
                    if (true == this.goDirWait.activeSelf)
                    {
                        this.goDirWait.SetActive(false);
                    }

                    if (false == this.goDirTarget.activeSelf)
                    {
                        this.goDirTarget.SetActive(true);
                    }

                    this.m_qTarget = Quaternion.Euler
                        (new Vector3(90.0f, 0.0f, -Quaternion.LookRotation(GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().dirAutoTarget, Vector3.up).eulerAngles.y));
                }

                if (false == this.tmDir.gameObject.activeSelf)
                {
                    this.tmDir.gameObject.SetActive(true);
                }
            }
            else
            {
                if (true == this.tmDir.gameObject.activeSelf)
                {
                    this.tmDir.gameObject.SetActive(false);
                }
            }

            // Eases toward the target with factor smoothDeltaTime × 10. A 0.02 s step gives 0.2,
            // covering a fifth of the remaining turn.
            this.tmDir.rotation = Quaternion.Lerp(this.tmDir.rotation, this.m_qTarget, GDateTime.smoothDeltaTime * 10.0f);
        }
    }
}
