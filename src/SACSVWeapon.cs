/// <summary>
/// Loads weapon definitions, one S_Data per id, holding prefab, animation and icon names, the
/// attack, skill and bullet ids a weapon points to, and movement and attack-shape numbers.
/// OnCallback, registered in the constructor, reads every column of a row and adds the struct under
/// its id. GetData, IsValidData and hashList read that table, and Release clears it.
/// </summary>
public class SACSVWeapon : GCSVParser
{
    public struct S_Data
    {
        public GCryptValue<int>                 id;
        public GCryptValue<string>              name;
        public GCryptValue<string>              desc;
        public GCryptValue<string>              prefabLeft;
        public GCryptValue<string>              prefabRight;
        public GCryptValue<string>              prefabBullet;
        public GCryptValue<string>              aniControl;
        public GCryptValue<string>              icon;
        public GCryptValue<int>                 defaultAttackID;
        public GCryptValue<int>                 skillID;
        public GCryptValue<int>                 weaponBulletID;
        public GCryptValue<float>               movementSpeed;
        public GCryptValue<float>               attackDistance;
        public GCryptValue<float>               attackAngle;
        public GCryptValue<float>               attackStartAngleWidth;
    };

    /// <summary>
    /// hashList returns this same dictionary, so callers see and can change the live table.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, S_Data>      m_hashList;
    public  System.Collections.Generic.Dictionary<int, S_Data>      hashList    { get { return m_hashList; } }

    public SACSVWeapon()
    {
        m_hashList = new System.Collections.Generic.Dictionary<int, S_Data>();
        SetCallback(OnCallback);
    }
    ~SACSVWeapon() { Release(); }

    public override void Release()
    {
        base.Release();

        m_hashList.Clear();
    }

    public void OnCallback(System.Collections.Generic.Dictionary<string, string> hashValue)
    {
        S_Data      data;

        data = new S_Data();
        data.id.value                       = GetItem_Int(hashValue, "id");
        data.name.value                     = GetItem_Str(hashValue, "name");
        data.desc.value                     = GetItem_Str(hashValue, "desc");
        data.prefabLeft.value               = GetItem_Str(hashValue, "prefab_left");
        data.prefabRight.value              = GetItem_Str(hashValue, "prefab_right");
        data.prefabBullet.value             = GetItem_Str(hashValue, "prefab_bullet");
        data.aniControl.value               = GetItem_Str(hashValue, "ani_control");
        // The icon is looked up under the key Icon with a capital I, unlike the other lower-case
        // keys.
        data.icon.value                     = GetItem_Str(hashValue, "Icon");
        data.defaultAttackID.value          = GetItem_Int(hashValue, "default_attack_id");
        data.skillID.value                  = GetItem_Int(hashValue, "skill_id");
        data.weaponBulletID.value           = GetItem_Int(hashValue, "weapon_bullet_id");
        data.movementSpeed.value            = GetItem_Float(hashValue, "movement_speed");
        data.attackDistance.value           = GetItem_Float(hashValue, "attack_distance");
        data.attackAngle.value              = GetItem_Float(hashValue, "attack_angle");
        data.attackStartAngleWidth.value    = GetItem_Float(hashValue, "attack_start_angle_width");

        // Dictionary.Add throws ArgumentException when an id repeats, so the table needs unique
        // ids.
        m_hashList.Add(data.id.value, data);
    }

    public S_Data   GetData(int id)
    {
        S_Data      retData;
        if(m_hashList.TryGetValue(id, out retData) == true)
        {
            return retData;
        }

        // An unknown id returns a default S_Data without signalling the miss; IsValidData checks
        // presence first.
        return new S_Data();
    }

    public bool IsValidData(int id)
    {
        return m_hashList.ContainsKey(id);
    }
}
