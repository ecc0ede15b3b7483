/*
 * Shows one skill indicator tied to a source object. Show schedules a delayed alpha fade-in or
 * starts a fade-out, and Update recolors the indicator by skill readiness. Once the indicator has
 * fully faded out, Update asks the source's skill slot to release its selected indicator.
 */
using UnityEngine;

public class SAObjectSkillUI : SAObject {

    /// <summary>
    /// The skill slot scales this transform to fit the skill's shape, so the root transform's own
    /// scale is left alone.
    /// </summary>
    public Transform		tmScale;

    public SAObject			objSrc { get; set; }

    private GCryptValue<int > m_cvSkillID;
    public int					skillID { get { return m_cvSkillID.value; } set { m_cvSkillID.value = value; } }

    public override void Update() {

        // Nothing runs, not even the base update, until a source is assigned.
        if(null == objSrc) {
            return;
        }
        base.Update();

        if(objSrc == GSingletonMono<SAPlayManager>.Inst.myPlayer) {
            if(objSrc.ride) {
                this.visible = false;
            }
            else {
                this.visible = true;
            }
        }

        // A skill ID of 0 keeps the current color, which LockSelectUI and zero-cost skills rely
        // on.
        if(0 != skillID) {
            if(objSrc.IsSkillReady(skillID, true)) {
                this.color = SAConfig.SKILL_UI_ENABLE_COLOR;
            }
            else {
                this.color = SAConfig.SKILL_UI_DISABLE_COLOR;
            }
        }

        // Release is skipped while a fade-in is still scheduled, so a just-shown indicator at
        // alpha 0 survives its start delay.
        if(false == IsInvoking("_OnInvokeAlphaFadeIn")) {
            if(Mathf.Approximately(this.alphaTarget, 0.0f) && Mathf.Approximately(this.alpha, 0.0f)) {
                objSrc.skillSlot.ReleaseSelectUI();
            }
        }
    }

    public override void OnDisable() {
        base.OnDisable();
        CancelInvoke("_OnInvokeAlphaFadeIn");
    }

    public void Show(bool active) {
        Show(active, 0, 0.0f);
    }
    public void Show(bool active, int skillID, float startDelay) {

        // Any pending fade-in is dropped first, so an older show cannot override a later hide.
        CancelInvoke("_OnInvokeAlphaFadeIn");
        
        this.skillID = skillID;
        if(active) {
            Invoke("_OnInvokeAlphaFadeIn", startDelay);
            // On first activation the indicator starts transparent and runs Update at once, so its
            // visibility and color are right before the next frame.
            if(false == this.gameObject.activeSelf) {
                this.gameObject.SetActive(true);
                this.color = SAConfig.SKILL_UI_ENABLE_COLOR;
                this.alpha = 0.0f;
                this.Update();
            }
        }
        else {
            this.alphaTarget = 0.0f;
            this.alphaSpeed = 4.0f;
        }
    }

    private void _OnInvokeAlphaFadeIn() {
        this.alphaTarget = 1.0f;
        this.alphaSpeed = 4.0f;
    }
}
