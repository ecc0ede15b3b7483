/*
 * Keeps at most one buff component per buff type, each on its own child GameObject under tmCache,
 * and reports bulk removal through a lazily created change queue. Add<T> either refreshes the live
 * buff that Get<T> finds or builds a new one through _Create<T>. A new buff has its fields filled
 * and is stored under the type's short name, and only then is OnStart called. Remove<T>, RemoveAll
 * and Destroy delete the owning GameObjects, and only RemoveAll raises a change event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//------------------------------------------------------------------------------
/**
*/
public class GBuffManager
{
    //flags
    public static float TIME_SCALE = 1.0f;

    //variables

    //system
    private Dictionary<string, GBuff> m_hashList;              //선언. 교체 불가(Clear로 초기화할 것)

    //functions
    public GBuffManager()
    {
        m_hashList = new Dictionary<string, GBuff>();
    }

    //properties

    //system 
    private GValueChanged<GBuff> m_valueChanged;
    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public Transform tmCache { get; set; }
    /// <summary>
    /// The change queue is created on first access, so callers can attach callbackChanged at any
    /// time without a null check.
    /// </summary>
    public GValueChanged<GBuff> valueChanged
    {
        get
        {
            if (m_valueChanged == null)
            {
                m_valueChanged = new GValueChanged<GBuff>();
            }
            return m_valueChanged;
        }
    }



    //통합기능

    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public void Destroy()
    {
        if (0 < m_hashList.Count)
        {
            foreach (KeyValuePair<string, GBuff> pair in m_hashList)
            {
                // The cast makes this use Unity's overloaded null test, so components whose
                // objects were already destroyed are skipped.
                if (null != (UnityEngine.Object)pair.Value)
                {
                    // Unity's Destroy removes the object at the end of the frame, while the
                    // dictionary is cleared at once below.
                    UnityEngine.Object.Destroy(pair.Value.gameObject);
                }
            }
            m_hashList.Clear();
        }
    }



    //유틸리티 기능

    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public void Add<T>(float fDuration, float fValue, string strFX)
        where T : GBuff
    {
        T buff = Get<T>();

        //기존효과갱신
        if (null != buff)
        {
            // An infinite buff is left as it is: a repeated Add changes neither its value nor its
            // duration. In every case the strFX of a repeated Add is not applied.
            if (false == buff.infinity)
            {
                buff.value = fValue;
                buff.Reset(fDuration);
            }
            return;
        }

        //추가
        string key = typeof(T).Name;
        buff = _Create<T>(key);

        if (null != buff)
        {
            // All fields are set and the entry is stored before OnStart runs, so OnStart can
            // already reach this manager and its own duration, value and fx.
            buff.buffManager = this;
            buff.duration = fDuration;
            buff.leftTime = fDuration;
            buff.value = fValue;
            buff.fx = strFX;

            m_hashList.Add(key, buff);
            buff.OnStart();
        }
    }

    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public T Get<T>()
        where T : GBuff
    {
        string key = typeof(T).Name;
        GBuff buff = null;
        if (m_hashList.TryGetValue(key, out buff))
        {
            return (T)buff;
        }

        return null;
    }

    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public void Remove<T>()
    where T : GBuff
    {
        string key = typeof(T).Name;
        GBuff buff = null;
        if (m_hashList.TryGetValue(key, out buff))
        {
            // No change event is raised here, because only RemoveAll notifies listeners.
            UnityEngine.Object.Destroy(buff.gameObject);
            m_hashList.Remove(key);
        }
    }

    //------------------------------------------------------------------------------
    /**
    @brief
    */
    public virtual void RemoveAll()
    {
        if (0 < m_hashList.Count)
        {
            //remove all
            foreach (KeyValuePair<string, GBuff> pair in m_hashList)
            {
                UnityEngine.Object.Destroy(pair.Value.gameObject);
            }
            m_hashList.Clear();

            //call back
            valueChanged.Destroy();
            // The queue was cleared just before, so the listener receives only this RemoveAll
            // entry, and its buff is null.
            valueChanged.Add(GValueChanged<GBuff>.E_TYPE.RemoveAll, null);
        }
    }

    //------------------------------------------------------------------------------
    /**
    @brief		T 타입의 스킬 효과가 있는지 확인해 준다.
    */
    public bool HasBuff<T>()
    where T : GBuff
    {
        return (null != Get<T>()) ? true : false;
    }

    //------------------------------------------------------------------------------
    /**
    @brief
    */
    private T _Create<T>(string key)
        where T : GBuff
    {
        GameObject gOwner = new GameObject(key);
        Transform tm = gOwner.transform;
        // With tmCache unset the new object stays at the scene root. Position, rotation and scale
        // are reset so that it sits exactly on its parent.
        tm.parent = tmCache;
        tm.localPosition = Vector3.zero;
        tm.localRotation = Quaternion.identity;
        tm.localScale = Vector3.one;

        return (T)gOwner.AddComponent<T>();
    }
}
