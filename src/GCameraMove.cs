/*
 * Eases this object toward target each frame by closing the fraction smoothDeltaTime × speed of
 * the remaining gap; at 0.02 s and speed 5 that is 10%.
 */
using UnityEngine;

public class GCameraMove : MonoBehaviour
{
    public Transform target;
    public float speed;

    Transform m_tmCache;
    public Transform tmCache
    {
        get
        {
            if (null == m_tmCache)
                m_tmCache = transform;
            return m_tmCache;
        }
    }


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        tmCache.position = Vector3.Lerp(tmCache.position, target.position, Time.smoothDeltaTime * speed);
    }

}
