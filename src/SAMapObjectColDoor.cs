/*
 * Reacts when the local player's character collider enters this door trigger. It confirms the hit
 * with a downward cast, starting 10 units above the door, against that character's layer. It then
 * moves the player 1.5 units toward the centre of the Blackout room they stand in, and asks the
 * map to check that room's door at that point.
 */
using UnityEngine;

public class SAMapObjectColDoor : MonoBehaviour
{
    Transform       m_tmCache;
    GColliderCast   m_colliderCast;

    GColliderCast   colliderCast
    {
        get
        {
            // The cast component is added to this object the first time it is needed.
            if (null == m_colliderCast) m_colliderCast = gameObject.AddComponent<GColliderCast>();
            return m_colliderCast;
        }
    }

    void    Awake()
    {
        m_tmCache = transform;
    }

    void    OnTriggerEnter(Collider col)
    {
        if (null == SAPlayManager.Inst.map) return;

        if (col.gameObject.layer == LayerMask.NameToLayer("Character"))
        {
            SAObjectPlayer player = col.GetComponentInParent<SAObjectPlayer>();
            if (null != player)
            {
                if (SAPlayManager.Inst.myPlayer == player)
                {
                    GColliderCast.S_Collider hit;
                    if (colliderCast.colliderCast.Cast(m_tmCache.position + (Vector3.up * 10.0f), m_tmCache.rotation, Vector3.down, out hit, 10.0f, 1 << col.gameObject.layer))
                    {
                        SAMapBlackout           map     = SAPlayManager.Inst.map as SAMapBlackout;

                        Vector3                 posPlayer   = player.tmCache.position;
                        SAMapBlackout.S_RoomObject objRoom     = map.GetRoomObject(posPlayer);
                        Vector3                 posRoom     = objRoom.goRoom.transform.position;

                        //가장 가까운 XZ 축의 값 구하기
                        Vector3                 destDir     = posRoom - posPlayer;
                        destDir.Normalize();
                        // Keeps only the dominant horizontal axis. For example, player (0,0,0) and
                        // room (3,0,1) give about (0.95,0,0.32), so z is dropped and posCenter
                        // becomes (1.5,0,0). The y part is not zeroed.
                        if(Mathf.Abs(destDir.x) > Mathf.Abs(destDir.z))
                        {
                            destDir.z = 0.0f;
                        }
                        else
                        {
                            destDir.x = 0.0f;
                        }
                        Vector3                 posCenter   = posPlayer + (destDir.normalized * 1.5f);

                        map.CheckCloseRoomCloseDoor(posCenter);
                        player.SetTargetPos(GPhotonManager.Inst.timeStamp, posCenter, 0.1f, 0.0f, 2, 0.0f, false);
                    }
                }
            }
        }
    }
}
