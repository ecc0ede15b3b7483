/*
 * A flying-item effect for rewards. Create picks a prefab path by type, takes a pooled instance,
 * sets its count, endpoints, callbacks and duration, then shows it; count and prefab must be set
 * before Show because OnPlay reads them. OnPlay spawns up to count pooled items, one every
 * m_fCreateDelay seconds, and each item runs OnPlayItem. OnPlayItem bursts its item out to a
 * random point around the start, moves and shrinks it toward the target, calls callbackChange and
 * returns it to the pool. OnPlay waits for m_listItem to empty, calls callbackEnd and hides;
 * hiding returns any items still flying and stops all coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SAUIGetItemFX : GUIBase
{
    public enum E_TYPE
    {
        Gold = 0,
        Cash,
        Like,
        Exp,
        Total
    }

    public UILabel uiLabelAmount;
    public Transform tmStart;
    public Transform tmTarget;
    public AnimationCurve animationCurveMove;
    public AnimationCurve animationCurveScale;

    private const int MAX_COUNT = 40;

    public Action callbackEnd { get; set; }
    public Action callbackChange { get; set; }
    public string prefab { get; set; }
    public Vector3 objectScale = Vector3.one;
    public float minDistaance = 50.0f;
    public float maxDistaance = 100.0f;
    public float startDelay = 0.5f;
    public float duration = 1.0f;

    public int count
    {
        set
        {
            // The label shows the full amount; only the number of spawned items is capped at
            // MAX_COUNT.
            this.uiLabelAmount.text = string.Format("+{0}", value);

            for (int i = 0; i < this.m_uiTweenAmount.Length; ++i)
            {
                this.m_uiTweenAmount[i].ResetToBeginning();
                this.m_uiTweenAmount[i].PlayForward();
            }

            // Setting the same count as the stored one leaves the spawn delay as it was.
            if (this.m_nCount != value)
            {
                this.m_nCount = Mathf.Min(value, MAX_COUNT);
                // More items spawn faster: 40 gives 0.05 s apart, 20 gives (20/40) × 0.25 + 0.05 =
                // 0.175 s, and 0 gives 0.3 s.
                this.m_fCreateDelay = (((float)MAX_COUNT - Mathf.Min(this.m_nCount, MAX_COUNT)) / 40) * 0.25f + 0.05f;
            }
        }
    }
    /// <summary>
    /// The time one item needs: the burst plus the flight.
    /// </summary>
    public float startTime { get { return this.startDelay + this.duration; } }
    /// <summary>
    /// With the defaults and 40 items: 0.05 × 40 + 1.5 = 3.5 seconds.
    /// </summary>
    public float endTime { get { return this.m_fCreateDelay * this.m_nCount + startTime; } }

    private float m_fCreateDelay;
    private int m_nCount;
    private UITweener[] m_uiTweenAmount;
    private List<GameObject> m_listItem = new List<GameObject>();

    public override void Awake()
    {
        base.Awake();

        this.parent = GSingletonMono<SAUIManager>.Inst.tmTop;

        // With no start transform set, items start from this widget's own position.
        if (null == this.tmStart)
        {
            this.tmStart = this.tmCache;
        }

        // These tweens under the amount label are replayed each time count is set.
        this.m_uiTweenAmount = this.uiLabelAmount.GetComponentsInChildren<UITweener>();
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (false == base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        if (IsShow)
        {
            this.StartCoroutine(this.OnPlay());
        }
        else
        {
            // Returns every item still in flight to the play manager's pool before the list is
            // cleared.
            if (0 < this.m_listItem.Count)
            {
                for (int i = 0, count = this.m_listItem.Count; i < count; ++i)
                {
                    GSingletonMono<SAPlayManager>.Inst.pool.Remove(this.m_listItem[i],
                                                                   GSingletonMono<SAPlayManager>.Inst.tmCache);
                }
                this.m_listItem.Clear();
            }
            this.StopAllCoroutines();
        }

        return true;
    }

    private IEnumerator OnPlay()
    {
        var fOldTime = Time.time;
        // The wait is built once from the delay in place when playing starts; a later change to
        // the delay does not affect this run.
        var delay = new WaitForSeconds(this.m_fCreateDelay);
        for (int i = 0; i < this.m_nCount; ++i)
        {
            var go = GSingletonMono<SAPlayManager>.Inst.pool.Add(prefab,
                                                                 true,
                                                                 this.tmCache);

            // If the pool gives nothing back, that slot is skipped with no wait and no list entry.
            if (null != go)
            {
                GLayer.SetLayer(go, this.gameObject.layer);

                this.m_listItem.Add(go);

                this.StartCoroutine(this.OnPlayItem(go));

                yield return delay;
            }
        }

        // Each OnPlayItem removes its own item when it lands, so this loop ends after the last
        // one. It ends at once if no item was spawned.
        while (0 < this.m_listItem.Count)
        {
            yield return null;
        }

        if(null != this.callbackEnd)
        {
            this.callbackEnd();
        }

        this.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
    }

    private IEnumerator OnPlayItem(GameObject go)
    {
        var tm = go.transform;
        var vPos = Vector3.zero;
        var vTarget = Vector3.zero;
        var vRotate = Vector3.zero;

        var ptDir = UnityEngine.Random.insideUnitCircle;
        var fDistance = UnityEngine.Random.Range(this.minDistaance, this.maxDistaance);

        var fTime = 0.0f;

        vPos = this.tmStart.position;
        // Moves this widget itself to the start point, so that TransformPoint measures the random
        // offset around the start.
        this.tmCache.position = vPos;
        // The offset is a random point in the unit circle times a distance between minDistaance
        // and maxDistaance, so the burst radius is at most that distance.
        vTarget = this.tmCache.TransformPoint(new Vector3(ptDir.x, ptDir.y, 0) * fDistance);
        vRotate = UnityEngine.Random.insideUnitSphere;
        fTime = 0.0f;

        // Both the start and the burst target take the z of local point (0, 0, -500), so the item
        // moves in one plane.
        var vWorldZ = tmCache.TransformPoint(new Vector3(0, 0, -500.0f));
        vPos.z += vWorldZ.z;
        vTarget.z = vPos.z;

        tm.localScale = objectScale;

        while (fTime < this.startDelay)
        {
            var fDeltaTime = Time.deltaTime;
            fTime += fDeltaTime;
            var t = Mathf.Clamp01(fTime / this.startDelay);
            var v = this.animationCurveMove.Evaluate(t);

            // Slerp gives the outward burst a curved path, shaped by the move curve over
            // startDelay seconds.
            tm.position = Vector3.Slerp(vPos, vTarget, v);
            tm.Rotate(vRotate * fDeltaTime * 500.0f);

            yield return null;
        }
        
        var vScale = tm.localScale;
        vPos = tm.position;
        vRotate = UnityEngine.Random.insideUnitSphere;
        fTime = 0.0f;
        
        while (fTime < this.duration)
        {
            // The target is read every frame, so a moving target is followed; z stays on the
            // item's plane.
            vTarget = tmTarget.position;
            vTarget.z = vPos.z;
            
            var fDeltaTime = Time.deltaTime;
            fTime += fDeltaTime;
            var t = Mathf.Clamp01(fTime / this.duration);
            
            var v = this.animationCurveMove.Evaluate(t);
            
            tm.position = Vector3.Lerp(vPos, vTarget, v);
            tm.Rotate(vRotate * fDeltaTime * 500.0f);

            var vs = this.animationCurveScale.Evaluate(t);
            // The scale curve goes from 0, which keeps the item at full size, to 1, which shrinks
            // it to nothing.
            tm.localScale = Vector3.Lerp(vScale, Vector3.zero, vs);

            yield return null;
        }

        if(null != this.callbackChange)
        {
            this.callbackChange();
        }

        this.m_listItem.Remove(go);
        GSingletonMono<SAPlayManager>.Inst.pool.Remove(go,
                                                       GSingletonMono<SAPlayManager>.Inst.tmCache);

    }

    public static SAUIGetItemFX Create(E_TYPE type,
                                       int amount,
                                       Transform src,
                                       Transform dst,
                                       Action callbackChange,
                                       Action callbackEnd = null,
                                       float duration = 1f)
    {
        // A negative amount returns null and creates nothing; zero is accepted.
        if (0 > amount)
        {
            return null;
        }

        var prefab = string.Empty;

        switch (type)
        {
            case E_TYPE.Gold:
                prefab = "Common/Prefabs/Item/item_gold";
                break;
            case E_TYPE.Cash:
                prefab = "Common/Prefabs/Item/item_ruby";
                break;
            case E_TYPE.Like:
                prefab = "Common/Prefabs/Item/item_like_ui";
                break;
            case E_TYPE.Exp:
                prefab = "Common/Prefabs/Item/item_userlevel_ui";
                break;
        }

        var comp = GSingletonMono<GUIManager>.Inst.GetPool<SAUIGetItemFX>(E_SHOW_TYPE.Default);
        comp.prefab = prefab;
        comp.count = amount;
        comp.tmStart = src;
        comp.tmTarget = dst;
        comp.callbackChange = callbackChange;
        comp.callbackEnd = callbackEnd;
        // Only the flight time is set per call; startDelay keeps its value.
        comp.duration = duration;
        comp.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

        return comp;
    }
}
