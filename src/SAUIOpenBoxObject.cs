/*
 * Spawns character models for the box-opening scene each time the object is enabled, and returns
 * them to the pool when it is disabled. `charIds`, `controller` and `tmPos` are parallel arrays
 * read with the same index. For each character whose CSV prefab path is not empty, a pooled
 * `SAObjectPlayer` is placed at the matching anchor and given the matching animator controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAUIOpenBoxObject : MonoBehaviour
{
    public int[]                        charIds;
    public RuntimeAnimatorController[]  controller;
    public Transform[]                  tmPos;

    /// <summary>
    /// Holds the spawned players. A non-empty list means they are already out, so `OnEnable` does
    /// not spawn duplicates.
    /// </summary>
    private List<SAObjectPlayer>        m_listObjPlayer = new List<SAObjectPlayer>();



    void    OnEnable()
    {
        if ( 0 < m_listObjPlayer.Count )
        {
            return;
        }

        for ( int i = 0; i < charIds.Length; ++i )
        {
            SACSVCharacter.S_Data   st = GSingleton<SACSVManager>.Inst.character.GetData(charIds[i]);
            if ( false == string.IsNullOrEmpty(st.prefab.value) )
            {
                // Taken from the play manager's pool and parented to the anchor with the same
                // index. The transform is then reset to sit exactly on that anchor.
                SAObjectPlayer  obj = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectPlayer>(st.prefab.value, false, tmPos[i]);
                // Only the component is turned off; the game object is still activated below, so
                // the model shows and animates without the player behaviour running.
                obj.enabled = false;

                obj.tmCache.localPosition = Vector3.zero;
                obj.tmCache.localRotation = Quaternion.identity;
                obj.tmCache.localScale    = Vector3.one;

                obj.animator.runtimeAnimatorController = controller[i];

                obj.grayscale = 0.0f;
                // Moves the whole object onto the layer stored at index 18 of
                // `SAObject.layerMask`.
                GLayer.SetLayer(obj.gameObject, SAObject.layerMask[18]);

                obj.gameObject.SetActive(true);

                m_listObjPlayer.Add(obj);
            }
        }
    }
    void    OnDisable()
    {
        if ( 0 < m_listObjPlayer.Count )
        {
            for ( int i = 0, cnt = m_listObjPlayer.Count; i < cnt; ++i )
            {
                // Each player goes back to the pool under the play manager's cached transform. The
                // list is then cleared so the next `OnEnable` spawns fresh ones.
                GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_listObjPlayer[i].gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            }

            m_listObjPlayer.Clear();
        }
    }
}
