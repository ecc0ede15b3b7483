/*
 * Turns raw mouse or multi-touch input into press, click, double-click, drag, rotate and zoom
 * events for every active GInput registered through Add. Update reads the device each frame, keeps
 * per-pointer MouseOrTouch state and runs _ProcessTouch, which calls OnPress, OnDrag, OnClick and
 * OnUnPress; these read the static lastTouchID, so Update must set it before processing each
 * pointer. Held pointers live in m_listInfo as InputInfo records. OnDrag only accumulates movement
 * into them, and LateUpdate turns it into one-finger drags or two-finger rotate and zoom. An input
 * with checkNGUIEvent set is skipped whenever IsCheckNGUIEvent returns true.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GInputManager : GSingletonMono<GInputManager>
{
    /// <summary>
    /// Record for a pointer that is still held; entries are appended and removed in place, so they
    /// stay in press order and indices 0 and 1 are the two oldest contacts used for gestures.
    /// </summary>
    private class InputInfo
    {

        /// <summary>
        /// Pointer id: 0 for the mouse, the finger id for touches.
        /// </summary>
        public int nInputID;
        /// <summary>
        /// Current screen position, moved by every drag delta.
        /// </summary>
        public Vector3 vPos;
        /// <summary>
        /// Movement summed since LateUpdate last consumed it; reset to zero after each dispatch.
        /// </summary>
        public Vector3 vDrag;
        /// <summary>
        /// Set by OnDrag and cleared by LateUpdate, so it marks pointers that moved this frame.
        /// </summary>
        public bool IsDrag;
    }
    /// <summary>
    /// Raw tracking state for the mouse or one finger, kept between frames.
    /// </summary>
    private class MouseOrTouch
    {
        public Vector3 pos;
        /// <summary>
        /// Movement since the previous frame, in screen pixels.
        /// </summary>
        public Vector3 delta;
        /// <summary>
        /// Movement summed since the press; compared with the drag threshold.
        /// </summary>
        public Vector3 totalDelta;
        public bool pressed;
        /// <summary>
        /// Stays true until totalDelta exceeds the drag threshold; while true, movement is not
        /// reported as a drag.
        /// </summary>
        public bool considerForClick;
    }


    /// <summary>
    /// Distances in screen pixels: the drag pair is compared with totalDelta in _ProcessTouch, the
    /// click pair with the distance between two releases in OnClick.
    /// </summary>
    public static float mouseDragThreshold = 4f;
    public static float touchDragThreshold = 40f;
    public static float mouseClickThreshold = 10f;
    public static float touchClickThreshold = 40f;

    /// <summary>
    /// unscaledTime of the last single click that can start a double click; zero means none is
    /// pending.
    /// </summary>
    private float m_fDbClickTime = 0f;
    private Vector3 m_vDbClickPos = Vector3.zero;

    /// <summary>
    /// Angle in degrees of the line between the first two contacts, used to measure the twist since
    /// the previous frame.
    /// </summary>
    private float m_fOldAngle = 0f;
    /// <summary>
    /// Midpoint of the first two contacts when the second went down; also the zoom center for the
    /// mouse wheel.
    /// </summary>
    private Vector3 m_vCenter = Vector3.zero;

    /// <summary>
    /// Touch state keyed by finger id; an entry is created on first sight and removed when the
    /// finger ends or is cancelled.
    /// </summary>
    private Dictionary<int, MouseOrTouch> m_hashTouches = new Dictionary<int, MouseOrTouch>();
    public static Vector3 lastTouchPosition = Vector3.zero;
    /// <summary>
    /// Id of the pointer being processed; OnPress, OnDrag and OnUnPress read it instead of taking
    /// it as a parameter.
    /// </summary>
    public static int lastTouchID = -1;
    //마우스 사용여부
    private bool m_IsUseMouseInput = false;
    //싱글 모드
    private MouseOrTouch m_mouse = new MouseOrTouch();
    //멀티 모드
    private MouseOrTouch m_mouseMulti = new MouseOrTouch();
    //자식 HASH
    private Dictionary<string, GInput> m_hashChild = new Dictionary<string, GInput>();
    //자식 LIST
    private GList<GInput> m_listInput = new GList<GInput>();
    //멀티 LIST
    private GList<InputInfo> m_listInfo = new GList<InputInfo>();
    //드레그 리스트
    private GList<int> m_listDrag = new GList<int>();
    //------------------------------------------------------------------------------------
    public override void Awake()
    {
        base.Awake();
        // Only Android and iPhone players use touches; any other platform reads the mouse and
        // never enters the touch path.
        m_IsUseMouseInput = Application.platform != RuntimePlatform.Android &&
                            Application.platform != RuntimePlatform.IPhonePlayer;
    }
    //------------------------------------------------------------------------------------
    void Update()
    {
        if (Application.isPlaying == false)
        {
            return;
        }
        //--------------------------------------------
        if (m_IsUseMouseInput)
        {
            bool down = Input.GetMouseButtonDown(0);
            bool up = Input.GetMouseButtonUp(0);

            // The mouse always counts as pointer 0.
            lastTouchID = 0;

            lastTouchPosition = Input.mousePosition;
            // delta is measured against the position stored last frame, and only then is pos
            // updated.
            m_mouse.delta.x = lastTouchPosition.x - m_mouse.pos.x;
            m_mouse.delta.y = lastTouchPosition.y - m_mouse.pos.y;
            m_mouse.delta.z = 0f;

            if (m_mouse.pos != lastTouchPosition)
            {
                m_mouse.pos = lastTouchPosition;
            }

            _ProcessTouch(m_mouse, down, up);

            //--------------------------------------
            float fscroll = Input.GetAxis("Mouse ScrollWheel");
            // Wheel: left Ctrl turns it into a vertical rotate, left Shift into a horizontal one,
            // both keys into both; with neither it zooms around m_vCenter. For a wheel step of
            // 0.1, Ctrl gives OnRotate(0, 4) and no key gives OnZoom(m_vCenter, 30). Wheel events
            // do not go through the checkNGUIEvent filter.
            if (fscroll != 0)
            {
                for (int i = 0, max = m_listInput.Count; i < max; ++i)
                {
                    GInput input = m_listInput[i];
                    if (input.gameObject.activeSelf == false)
                        continue;
                    //--------------------------------------
                    Vector2 vec = Vector2.zero;
                    if (Input.GetKey(KeyCode.LeftControl))
                    {
                        vec.y = fscroll * 40f;
                    }
                    if (Input.GetKey(KeyCode.LeftShift))
                    {
                        vec.x = fscroll * 40f;
                    }
                    //--------------------------------------
                    if (vec.x == 0f && vec.y == 0f)
                    {
                        input.OnZoom(m_vCenter, fscroll * 300f);
                    }
                    else
                    {
                        input.OnRotate(vec.x, vec.y);
                    }
                }//end for i
            }
        }
        else if (0 < Input.touchCount)
        {
            // Each touch gets its own MouseOrTouch, created by _GetTouch on first sight.
            for (int i = 0, ncount = Input.touches.Length; i < ncount; ++i)
            {
                Touch t = Input.touches[i];

                lastTouchID = t.fingerId;
                MouseOrTouch touch = _GetTouch(lastTouchID);

                // Began counts as a press; Ended and Canceled both count as a release.
                bool pressed = (t.phase == TouchPhase.Began);
                bool unpressed = (t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended);

                lastTouchPosition = t.position;
                touch.delta.x = lastTouchPosition.x - touch.pos.x;
                touch.delta.y = lastTouchPosition.y - touch.pos.y;
                touch.delta.z = 0f;
                touch.pos = t.position;

                _ProcessTouch(touch, pressed, unpressed);

                // Remove the touch when we're done with it
                if (unpressed)
                {
                    // Dropping the entry after its release was processed means a reused finger id
                    // starts with fresh state.
                    m_hashTouches.Remove(lastTouchID);
                }
            }//end for i
        }
    }
    //------------------------------------------------------------------------------------
    void LateUpdate()
    {
        // Runs after Update has gathered this frame's movement: first the indices of records that
        // moved are collected and their flags cleared.
        m_listDrag.Clear();
        //------------------------------------
        for (int i = 0, max = m_listInfo.Count; i < max; ++i)
        {
            if (m_listInfo[i].IsDrag)
            {
                m_listDrag.Add(i);
                m_listInfo[i].IsDrag = false;
            }
        }
        //------------------------------------
        if (m_listInfo.Count == 1 && m_listDrag.Count == 1)
        {
            // One held pointer that moved gives a plain drag with its current position and the
            // movement summed this frame. Sending a drag clears clicked, which later keeps OnClick
            // from reporting a click for that press.
            var data = m_listInfo[m_listDrag[0]];
            for (int i = 0, max = m_listInput.Count; i < max; i++)
            {
                GInput input = m_listInput[i];
                if (input.gameObject.activeSelf == false)
                    continue;

                if (input.checkNGUIEvent && IsCheckNGUIEvent() == false ||
                    input.checkNGUIEvent == false)
                {
                    input.clicked = false;
                    input.OnDrag(data.vPos, data.vDrag);
                }
            }
            // Zeroed so the next frame only reports new movement.
            data.vDrag = Vector3.zero;
        }
        else if (2 <= m_listInfo.Count && 1 <= m_listDrag.Count)
        {
            // Two or more held pointers with any of them moving: only the two oldest records are
            // used, and the gesture is tested as parallel rotate, then twist, then pinch.
            var dataA = m_listInfo[0];
            var dataB = m_listInfo[1];

            // Direction from A to B before this frame's movement; 57.29578 converts the Atan2
            // result from radians to degrees, and DeltaAngle gives the signed shortest difference
            // from the stored angle.
            Vector3 vdir = (dataB.vPos - dataB.vDrag) - (dataA.vPos - dataA.vDrag);
            float fangle = Mathf.Atan2(vdir.y, vdir.x) * 57.29578F;
            float fdelta = Mathf.DeltaAngle(m_fOldAngle, fangle);
            //------------------------------------
            if (Vector3.Dot(dataA.vDrag.normalized, dataB.vDrag.normalized) >= 0.98f)
            {
                // Both fingers moving within about 11 degrees of the same direction (dot of unit
                // vectors at least 0.98) rotate by the vertical part of their mean movement, e.g.
                // drags (0,10) and (0,20) give OnRotate(15, 0). A finger that did not move has a
                // zero normalized vector, so the dot is 0 and this case is not taken.
                for (int i = 0, max = m_listInput.Count; i < max; i++)
                {
                    GInput input = m_listInput[i];
                    if (input.gameObject.activeSelf == false)
                        continue;

                    if (input.checkNGUIEvent && IsCheckNGUIEvent() == false ||
                        input.checkNGUIEvent == false)
                    {
                        input.clicked = false;
                        input.OnRotate(((dataA.vDrag + dataB.vDrag) / 2f).y, 0f);
                    }
                }
            }
            else if (Mathf.Abs(fdelta) >= 1f)
            {
                // Otherwise a twist of at least 1 degree rotates around the other axis by that
                // signed angle.
                for (int i = 0, max = m_listInput.Count; i < max; i++)
                {
                    GInput input = m_listInput[i];
                    if (input.gameObject.activeSelf == false)
                        continue;

                    if (input.checkNGUIEvent && IsCheckNGUIEvent() == false ||
                        input.checkNGUIEvent == false)
                    {
                        input.clicked = false;
                        input.OnRotate(0f, fdelta);
                    }
                }
            }
            else
            {
                // Otherwise a pinch: zoom is the change in distance between the two, e.g. 100 px
                // apart before and 120 px now gives OnZoom(m_vCenter, 20).
                Vector3 vOldDir = (dataB.vPos - dataB.vDrag) - (dataA.vPos - dataA.vDrag);
                Vector3 vNewDir = dataB.vPos - dataA.vPos;
                float zoom = vNewDir.magnitude - vOldDir.magnitude;

                for (int i = 0, max = m_listInput.Count; i < max; i++)
                {
                    GInput input = m_listInput[i];
                    if (input.gameObject.activeSelf == false)
                        continue;

                    if (input.checkNGUIEvent && IsCheckNGUIEvent() == false ||
                        input.checkNGUIEvent == false)
                    {
                        input.clicked = false;
                        input.OnZoom(m_vCenter, zoom);
                    }
                }
            }
            //------------------------------------
            m_fOldAngle = fangle;
            // Only A and B restart accumulation; records beyond the first two keep their summed
            // movement.
            dataA.vDrag = Vector3.zero;
            dataB.vDrag = Vector3.zero;
        }
    }
    //------------------------------------------------------------------------------------
    void OnPress(Vector3 pos)
    {
        // Called from _ProcessTouch on a press for lastTouchID: reuses the record with that id or
        // appends a new one, then restarts its position and drag.
        InputInfo data = _Find(lastTouchID);

        int beforeCnt = m_listInfo.Count;
        if (data == null)
        {
            data = new InputInfo();
            data.nInputID = lastTouchID;
            m_listInfo.Add(data);
        }
        data.vPos = pos;
        data.vDrag = Vector3.zero;
        data.IsDrag = false;

        // On touch devices this first drops records whose finger no longer appears in
        // Input.touches, so the count below reflects contacts that are really down.
        _CheckInput();
        // A single contact may become a click: clicked is set here and stays true unless a drag or
        // gesture clears it before release.
        if (m_listInfo.Count == 1)
        {
            for (int i = 0, max = m_listInput.Count; i < max; i++)
            {
                GInput input = m_listInput[i];
                if (input.gameObject.activeSelf == false)
                    continue;

                if (input.checkNGUIEvent && IsCheckNGUIEvent() == false ||
                    input.checkNGUIEvent == false)
                {
                    input.clicked = true;
                    input.OnPress(data.nInputID, pos);
                }
            }
        }
        else
        {
            // Only when the second contact has just been added are the gesture center and
            // reference angle taken, e.g. A at (0,0) and B at (100,100) give center (50,50) and 45
            // degrees.
            if (m_listInfo.Count == 2 && beforeCnt != m_listInfo.Count)
            {
                var dataA = m_listInfo[0];
                var dataB = m_listInfo[1];
                Vector3 dir = dataB.vPos - dataA.vPos;
                m_vCenter = dataA.vPos + (dir / 2);
                m_fOldAngle = Mathf.Atan2(dir.y, dir.x) * 57.29578F;
            }

            // Every further contact is reported with the new count; clicked is left unchanged
            // here.
            for (int i = 0, max = m_listInput.Count; i < max; i++)
            {
                GInput input = m_listInput[i];
                if (input.gameObject.activeSelf == false)
                    continue;

                if (input.checkNGUIEvent && IsCheckNGUIEvent() == false ||
                    input.checkNGUIEvent == false)
                {
                    input.OnPressMulti(data.nInputID, pos, m_listInfo.Count);
                }
            }
        }
    }
    //------------------------------------------------------------------------------------
    void OnUnPress(Vector3 pos)
    {
        // Removes the record for lastTouchID, searching from the newest; nID stays -1 when no
        // record matches, and that -1 is still passed to the inputs.
        int nID = -1;
        int nCnt = m_listInfo.Count;
        while (0 < nCnt)
        {
            var data = m_listInfo[--nCnt];
            if (lastTouchID == data.nInputID)
            {
                nID = data.nInputID;
                m_listInfo.RemoveAt(nCnt);
                break;
            }
        }
        //------------------------------------
        for (int i = 0, max = m_listInput.Count; i < max; i++)
        {
            GInput input = m_listInput[i];
            if (input.gameObject.activeSelf == false)
                continue;

            if (input.checkNGUIEvent && IsCheckNGUIEvent() == false ||
                input.checkNGUIEvent == false)
            {
                input.clicked = false;
                input.OnUnPress(nID, pos);
            }
        }
        // Runs after removal so the remaining records are checked against Input.touches again.
        _CheckInput();
    }
    //------------------------------------------------------------------------------------
    void OnClick(Vector3 pos)
    {
        // Runs on every release, before OnUnPress. A release within 0.5 s of unscaled time and
        // within the click threshold of the stored position becomes a double click; m_fDbClickTime
        // is then zeroed so a third release starts over. With the mouse, releases 0.3 s and 8 px
        // apart qualify, since 8 is within 10.
        float fclickThreshold = (m_IsUseMouseInput) ? GInputManager.mouseClickThreshold : GInputManager.touchClickThreshold;
        if (0.0001f < m_fDbClickTime && 0.5f >= (UnityEngine.Time.unscaledTime - m_fDbClickTime) &&
            fclickThreshold >= (pos - m_vDbClickPos).magnitude)
        {
            // This branch does not look at clicked, so any release that meets the time and
            // distance test completes the double click.
            for (int i = 0, max = m_listInput.Count; i < max; i++)
            {
                GInput input = m_listInput[i];
                if (input.gameObject.activeSelf == false)
                    continue;

                if (input.checkNGUIEvent && IsCheckNGUIEvent() == false ||
                    input.checkNGUIEvent == false)
                {
                    input.clicked = false;
                    input.OnDbClick(pos);
                }
            }
            m_fDbClickTime = 0f;
        }
        else
        {
            // Otherwise only inputs whose clicked flag survived since the press receive OnClick.
            for (int i = 0, max = m_listInput.Count; i < max; i++)
            {
                GInput input = m_listInput[i];
                if (input.gameObject.activeSelf == false)
                    continue;

                if (input.clicked)
                {
                    if (input.checkNGUIEvent && IsCheckNGUIEvent() == false ||
                        input.checkNGUIEvent == false)
                    {
                        // The time and position for a later double click are stored only when the
                        // input at index 0 reports the click.
                        if (i == 0)
                        {
                            m_fDbClickTime = UnityEngine.Time.unscaledTime;
                            m_vDbClickPos = pos;
                        }

                        input.OnClick(pos);
                    }
                }
            }
        }

    }
    //------------------------------------------------------------------------------------
    void OnDrag(Vector3 delta)
    {
        // Adds this frame's movement to the record for lastTouchID, searching from the newest;
        // nothing is dispatched here. A pointer without a record is ignored.
        int nCnt = m_listInfo.Count;
        while (0 < nCnt)
        {
            var data = m_listInfo[--nCnt];
            if (lastTouchID == data.nInputID)
            {
                data.vPos += delta;
                data.vDrag += delta;
                data.IsDrag = true;
                break;
            }
        }
    }
    //------------------------------------------------------------------------------------
    public void Add(GInput inputBase)
    {
        // Registration skips duplicates, so each input receives each event once per dispatch.
        if (m_listInput.Contains(inputBase) == false)
        {
            m_listInput.Add(inputBase);
        }
    }
    //------------------------------------------------------------------------------------
    public void Remove(GInput inputBase)
    {
        m_listInput.Remove(inputBase);
    }
    //------------------------------------------------------------------------------------
    public GInput Find(string strName)
    {
        // Looks up m_hashChild by name; an absent name returns null.
        GInput child = null;
        if (m_hashChild.TryGetValue(strName, out child))
        {
            return child as GInput;
        }
        return null;
    }
    //------------------------------------------------------------------------------------
    private void _CheckInput()
    {
        // Touch only: when the record count differs from Input.touchCount, records whose finger id
        // is missing from Input.touches are removed, walking backwards so RemoveAt does not shift
        // entries not yet visited.
        if (m_IsUseMouseInput == false)
        {
            if (m_listInfo.Count != Input.touchCount)
            {
                for (int i = m_listInfo.Count - 1; i >= 0; i--)
                {
                    if (_FindTouchID(m_listInfo[i].nInputID) == false)
                    {
                        m_listInfo.RemoveAt(i);
                    }
                }
            }
        }
    }
    //------------------------------------------------------------------------------------
    private InputInfo _Find(int nID)
    {
        // Linear search by pointer id; returns null when no record exists.
        for (int i = 0, max = m_listInfo.Count; i < max; ++i)
        {
            var data = m_listInfo[i];
            if (data.nInputID == nID)
            {
                return data;
            }
        }

        return null;
    }
    //------------------------------------------------------------------------------------
    private bool _FindTouchID(int nID)
    {
        // True when any current touch has this finger id.
        for (int i = 0; i < Input.touches.Length; i++)
        {
            if (nID == Input.touches[i].fingerId)
            {
                return true;
            }
        }
        return false;
    }
    //------------------------------------------------------------------------------------
    private MouseOrTouch _GetTouch(int id)
    {
        // Returns the state for a finger id, creating and storing it on first use.
        MouseOrTouch t;
        if (m_hashTouches.TryGetValue(id, out t) == false)
        {
            t = new MouseOrTouch();
            m_hashTouches.Add(id, t);
        }
        return t;
    }
    //------------------------------------------------------------------------------------
    private void _ProcessTouch(MouseOrTouch touch,
                              bool pressed, bool unpressed)
    {
        //----------------------------------------------------
        if (touch.pressed && 0f < touch.delta.magnitude)
        {
            // Movement while held adds to totalDelta; once that passes the threshold,
            // considerForClick drops and this and every later delta of the press go to OnDrag.
            // With the mouse threshold of 4, moves of 3 px then 2 px make totalDelta 5, so only
            // the 2 px move is reported.
            touch.totalDelta += touch.delta;

            float fdragThreshold = (touch == m_mouse) ? mouseDragThreshold : touchDragThreshold;
            if (touch.totalDelta.magnitude > fdragThreshold)
            {
                touch.considerForClick = false;
            }

            if (touch.considerForClick == false)
            {
                OnDrag(touch.delta);
            }
        }
        //----------------------------------------------------
        if (pressed)
        {
            // A press restarts the click test and totalDelta; because movement is checked before
            // this, movement in the frame of the press itself is not counted.
            touch.pressed = true;
            touch.considerForClick = true;
            touch.totalDelta = Vector2.zero;
            OnPress(touch.pos);
        }
        //----------------------------------------------------
        if (unpressed)
        {
            // A release only counts after a seen press; OnClick runs before OnUnPress, so the
            // record and clicked flags still exist when the click is judged.
            if (touch.pressed)
            {
                OnClick(touch.pos);
                OnUnPress(touch.pos);
            }
            touch.pressed = false;
        }
    }
    //------------------------------------------------------------------------------------
    static public bool IsCheckNGUIEvent()
    {
        // True only when a main camera exists, at least one UIRoot is listed and
        // UICamera.selectedObject is set and is not the first UIRoot's object. Inputs with
        // checkNGUIEvent set are skipped whenever this is true; inputs without the flag receive
        // events regardless.
        if (null == Camera.main)
            return false;

        if (0 < UIRoot.list.Count &&
            null != UICamera.selectedObject &&
            UIRoot.list[0].gameObject != UICamera.selectedObject)
        {
            return true;
        }
        return false;
    }
    //------------------------------------------------------------------------------------
}
