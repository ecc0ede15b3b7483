/*
 * Loads summon definitions into a table holding one S_Data per id. OnCallback is registered with
 * the base parser in the constructor, and each call reads every column of one row into the struct,
 * whatever its type, then adds it under its id. GetData and the public hashList read that same
 * table, and Release clears it after the base release.
 */
using System.Collections.Generic;

public class SACSVSummon : GCSVParser
{
    /// <summary>
    /// Members start at 1, so an enum value of 0, as in a default-constructed field, matches no
    /// named member; Total is 4, one past Object.
    /// </summary>
    public enum E_TYPE : int
    {
        Bomb        = 1,
        Area        = 2,
        Object      = 3,
        Total       = 4,
    };

    /// <summary>
    /// One summon's settings; as a struct it is copied out on return from GetData, so changing a
    /// returned value leaves the table unchanged.
    /// </summary>
    public struct S_Data
    {
        public GCryptValue<int>                 id;
        public GCryptValue<string>              prefab;
        public GCryptValue<E_TYPE>              type;
        public GCryptValue<int>                 maxCount;
        public GCryptValue<float>               movementSpeed;
        public GCryptValue<int>                 hp;
        public GCryptValue<float>               size;
        public GCryptValue<float>               duration;
        public GCryptValue<int>                 bulletID;
        public GCryptValue<int>                 buffID;
        public GCryptValue<float>               damageStartDelay;
        public GCryptValue<float>               damageDelay;
        public GCryptValue<float>               pullSpeedRate;
        public GCryptValue<float>               pushMoveDistance;
        public GCryptValue<float>               pushMoveTime;
        public GCryptValue<float>               pushMaxHeight;
        public GCryptValue<bool>                pushLoop;
        public GCryptValue<string>              pushHitEffect;
        public GCryptValue<string>              pullHitEffect;
        public GCryptValue<string>              destructionEffect;
        public GCryptValue<float>               cameraShakeTime;
        public GCryptValue<float>               myCameraShakeTime;
        public GCryptValue<bool>                charCollision;
    };

    private Dictionary<int, S_Data>   m_hashList;

    /// <summary>
    /// Returns the live dictionary rather than a copy, so callers that add or remove entries change
    /// what GetData returns.
    /// </summary>
    public Dictionary<int, S_Data> hashList { get { return m_hashList; } }

    public SACSVSummon()
    {
        m_hashList = new Dictionary<int, S_Data>();
        SetCallback(OnCallback);
    }
    ~SACSVSummon() { Release(); }

    public override void Release()
    {
        base.Release();

        m_hashList.Clear();
    }

    public void OnCallback(Dictionary<string, string> hashValue)
    {
        S_Data      data;

        data = new S_Data();
        data.id.value                   = GetItem_Int(hashValue, "id");
        data.prefab.value               = GetItem_Str(hashValue, "prefab");
        data.type.value                 = GetItem_Enum<E_TYPE>(hashValue, "type");
        data.maxCount.value             = GetItem_Int(hashValue, "max_count");
        data.movementSpeed.value        = GetItem_Float(hashValue, "movement_speed");
        data.hp.value                   = GetItem_Int(hashValue, "hp");
        data.size.value                 = GetItem_Float(hashValue, "size");
        data.duration.value             = GetItem_Float(hashValue, "duration");
        data.bulletID.value             = GetItem_Int(hashValue, "bullet_id");
        data.buffID.value               = GetItem_Int(hashValue, "buff_id");
        data.damageStartDelay.value     = GetItem_Float(hashValue, "damage_start_delay");
        data.damageDelay.value          = GetItem_Float(hashValue, "damage_delay");
        data.pullSpeedRate.value        = GetItem_Float(hashValue, "pull_speed_rate");
        data.pushMoveDistance.value     = GetItem_Float(hashValue, "push_move_distance");
        data.pushMoveTime.value         = GetItem_Float(hashValue, "push_move_time");
        data.pushMaxHeight.value        = GetItem_Float(hashValue, "push_max_height");
        data.pushLoop.value             = GetItem_Bool(hashValue, "push_loop");
        data.pushHitEffect.value        = GetItem_Str(hashValue, "push_hit_effect");
        data.pullHitEffect.value        = GetItem_Str(hashValue, "pull_hit_effect");
        data.destructionEffect.value    = GetItem_Str(hashValue, "destruction_effect");
        data.cameraShakeTime.value      = GetItem_Float(hashValue, "camera_shake_time");
        data.charCollision.value        = GetItem_Bool(hashValue, "char_collision");
        data.myCameraShakeTime.value    = GetItem_Float(hashValue, "my_camera_shake_time");

        // Dictionary.Add throws ArgumentException when a second row has an id already loaded, so
        // ids must be unique across the table.
        m_hashList.Add(data.id.value, data);
    }

    public S_Data GetData(int id)
    {
        S_Data      retData;
        if(m_hashList.TryGetValue(id, out retData) == true)
        {
            return retData;
        }

        // An unknown id returns a default S_Data without signalling the miss; this class has no
        // IsValidData, so hashList.ContainsKey is the way to check first.
        return new S_Data();
    }
}
