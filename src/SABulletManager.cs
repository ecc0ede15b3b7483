/*
 * Keeps the live bullets of a play session in a map keyed by an int index, and hands out new
 * indices from a counter. Add creates a bullet through SAObjectBullet.Create only when its index
 * is free. Remove and Destroy tear bullets down and return their game objects to SAPlayManager's
 * pool. GetDataList and AddDataList work as a pair: the first turns every bullet into a plain
 * SAData.S_Bullet record, and the second makes the live set match such a snapshot by key.
 */
using UnityEngine;
using System.Collections.Generic;

public class SABulletManager {

    /// <summary>
    /// Source of locally allocated bullet indices; Destroy rewinds it to 0.
    /// </summary>
    private GCryptValue< int > m_cvAllocIndex;

    private Dictionary< int , SAObjectBullet > m_hashData = new Dictionary< int , SAObjectBullet >();
    public Dictionary< int , SAObjectBullet > hashData { get { return m_hashData; } }
    public int allocIndex { get { return m_cvAllocIndex.value; } set { m_cvAllocIndex.value = value; } }
    /// <summary>
    /// Pre-increments before returning, so each read uses up an index: from allocIndex 0 the first
    /// read gives 1 and the next gives 2.
    /// </summary>
    public int nextAllocIndex { get { return ++allocIndex; } }

    /// <summary>
    /// Destroys every non-null bullet and returns its game object to the play manager's pool. It
    /// then empties the map and rewinds the counter, so the next allocated index is 1 again.
    /// </summary>
    public void Destroy() {
        if( 0 < m_hashData.Count ) {
            Dictionary< int , SAObjectBullet >.Enumerator e = m_hashData.GetEnumerator();
            while( e.MoveNext() ) {
                if( null != e.Current.Value ) {
                    e.Current.Value.Destroy();
                    GSingletonMono< SAPlayManager >.Inst.pool.Remove( e.Current.Value.gameObject , GSingletonMono< SAPlayManager >.Inst.tmCache );
                }
            }
            m_hashData.Clear();
        }
        allocIndex = 0;
    }
    
    /// <summary>
    /// Builds a new map with the same keys as m_hashData and skips null entries. Each record holds
    /// the spawn inputs (start position, move direction, distance, target position) plus the
    /// current transform, so AddDataList can recreate the bullet and then put it back where it was.
    /// </summary>
    public Dictionary< int ,  SAData.S_Bullet > GetDataList() {
        Dictionary< int ,  SAData.S_Bullet > hashList = new Dictionary< int ,  SAData.S_Bullet >();

        Dictionary< int , SAObjectBullet >.Enumerator e = m_hashData.GetEnumerator();
        while( e.MoveNext() ) {
            if( null == e.Current.Value ) continue;

            // A bullet with no target is written as type Total with index 0.
            SAData.S_Bullet stData = new SAData.S_Bullet() {
                index = e.Current.Value.index ,

                bulletID = e.Current.Value.csv.id.value ,
                targetType = null != e.Current.Value.objTarget ? e.Current.Value.objTarget.type : SAObject.E_OBJECT.Total ,
                targetIndex = null != e.Current.Value.objTarget ? e.Current.Value.objTarget.index : 0 ,
                startPos = SAData.S_Vector3.Set( e.Current.Value.initPos ) ,
                moveDir = SAData.S_Vector3.Set( e.Current.Value.initMoveDir ) ,
                distance = e.Current.Value.initDistance ,
                targetPos = SAData.S_Vector3.Set( e.Current.Value.initTargetPos ) ,

                senderIndex = e.Current.Value.senderIndex ,
                sendType = e.Current.Value.sendType ,
                layerMask = e.Current.Value.colLayerMask ,
                damage = e.Current.Value.damage ,
                summonDamage = e.Current.Value.summonDamage ,
                heal = e.Current.Value.heal ,
                skillID = e.Current.Value.skillID ,
                charID = e.Current.Value.charID ,
                costumeBuffID = e.Current.Value.costumeBuffID ,
                seq = e.Current.Value.seq ,
                skillTargetType = e.Current.Value.targetType ,
                buffID = e.Current.Value.buffID ,
                senderTeam = e.Current.Value.senderTeam ,
                senderPos = SAData.S_Vector3.Set( e.Current.Value.senderPos ) ,
                pos = SAData.S_Vector3.Set( e.Current.Value.tmCache.position ) ,
                rot = SAData.S_Quaternion.Set( e.Current.Value.tmCache.rotation )
            };

            hashList.Add( e.Current.Key , stData );
        }

        return hashList;
    }

    /// <summary>
    /// A null or empty snapshot clears everything through Destroy, which also resets allocIndex.
    /// </summary>
    public void AddDataList( Dictionary< int ,  SAData.S_Bullet > hashData) {
        if( null == hashData ||  0 == hashData.Count ) {
            Destroy();
            return;
        }

        // Bullets whose key is missing from the snapshot are collected first and removed
        // afterwards, because Remove changes m_hashData and that would break the running
        // enumerator.
        List< SAObjectBullet > listRemove = new List< SAObjectBullet >();
        Dictionary< int , SAObjectBullet >.Enumerator e = m_hashData.GetEnumerator();
        while( e.MoveNext() ) {
            if( false == hashData.ContainsKey( e.Current.Key ) ) {
                listRemove.Add( e.Current.Value );
            }
        }

        if( 0 < listRemove.Count ) {
            for( int i = 0 , max = listRemove.Count ; i < max ; ++i ) {
                Remove( listRemove[i] );
            }
            listRemove.Clear();
        }

        // Each snapshot key goes to the keyed Add. A bullet already under that key is returned
        // unchanged, so only its position and rotation are refreshed below. A missing bullet is
        // created from the stored spawn values.
        Dictionary< int ,  SAData.S_Bullet >.Enumerator e2 = hashData.GetEnumerator();
        while( e2.MoveNext() ) {
            SAObjectBullet obj = Add (
                    e2.Current.Key ,
                    e2.Current.Value.bulletID ,
                    SAObject.GetIndexTarget( new SAObject.S_Index( e2.Current.Value.targetType , e2.Current.Value.targetIndex ) ) ,
                    e2.Current.Value.startPos.value ,
                    e2.Current.Value.moveDir.value ,
                    e2.Current.Value.distance , 
                    e2.Current.Value.targetPos.value ,
        
                    e2.Current.Value.senderIndex ,   
                    e2.Current.Value.sendType ,   
                    e2.Current.Value.layerMask ,    
                    e2.Current.Value.damage ,   
                    e2.Current.Value.summonDamage ,   
                    e2.Current.Value.heal ,   
                    e2.Current.Value.skillID ,    
                    e2.Current.Value.charID ,    
                    e2.Current.Value.costumeBuffID ,   
                    e2.Current.Value.seq ,   
                    e2.Current.Value.skillTargetType ,
                    e2.Current.Value.buffID , 
                    e2.Current.Value.senderTeam , 
                    e2.Current.Value.senderPos.value
            );

            // Create may return null, and then the record is skipped.
            if( null != obj ) {
                obj.tmCache.position = e2.Current.Value.pos.value;
                obj.tmCache.rotation = e2.Current.Value.rot.value;
            }
        }
    }

    /// <summary>
    /// Takes the index from nextAllocIndex before creation, so the counter moves on even when
    /// Create fails: with allocIndex 4, the bullet is stored under 5.
    /// </summary>
    public SAObjectBullet Add( int bulletID , SAObject target , Vector3 pos , Vector3 moveDir , float distance , Vector3 targetPos ,
                               int senderIndex , SAObject.E_OBJECT sendType , int layerMask ,
                               int damage , int summonDamage , int heal , int skillID , int charID , int costumeBuffID , int seq , 
                               SACSVSkill.E_TARGET targetType , int buffID , PunTeams.Team senderTeam , Vector3 senderPos )
    {
        return Add( nextAllocIndex ,  bulletID , target , pos , moveDir , distance , targetPos , 
                    senderIndex , sendType , layerMask , 
                    damage , summonDamage , heal , skillID , charID , costumeBuffID , seq , targetType , buffID , senderTeam , senderPos );
    }

    public SAObjectBullet Add( int index , int bulletID , SAObject target , Vector3 pos , Vector3 moveDir , float distance , Vector3 targetPos ,
                               int senderIndex , SAObject.E_OBJECT sendType , int layerMask ,
                               int damage , int summonDamage , int heal , int skillID , int charID , int costumeBuffID , int seq ,
                               SACSVSkill.E_TARGET targetType , int buffID , PunTeams.Team senderTeam , Vector3 senderPos )
    {
        // An index that is already taken wins: the existing bullet is returned and every other
        // argument is ignored.
        SAObjectBullet obj = Find( index );

        if( null == obj ) {
            obj = SAObjectBullet.Create( bulletID , target , pos , moveDir , distance , targetPos , 
                                                    senderIndex , sendType , layerMask , 
                                                    damage , summonDamage , heal , skillID , charID , costumeBuffID ,  seq , targetType , buffID , senderTeam , senderPos );
            if( null != obj ) {
                obj.index = index;
                m_hashData.Add( index , obj );
            }
        }

        return obj;
    }

    /// <summary>
    /// Succeeds only when the bullet's own index is a key in the map; the lookup is by key, not by
    /// reference. The game object is pooled and the component disabled before the entry is removed.
    /// Null or unknown bullets give false.
    /// </summary>
    public bool Remove( SAObjectBullet obj ) {
        if( null != obj ) {
            if( m_hashData.ContainsKey( obj.index ) ) {
                obj.Destroy();
                GSingletonMono< SAPlayManager >.Inst.pool.Remove( obj.gameObject , GSingletonMono< SAPlayManager >.Inst.tmCache );

                obj.enabled = false;
                m_hashData.Remove( obj.index );

                return true;
            }
        }

        return false;
    }

    public SAObjectBullet Find( int index ) {
        SAObjectBullet res = null;

        // A key whose value compares null is dropped from the map, and null is returned either
        // way.
        if( m_hashData.TryGetValue( index , out res ) ) {
            if( null == res ) {
                m_hashData.Remove( index );
            }

            return res;
        }
        
        return null;
    }
}
