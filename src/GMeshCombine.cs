using System.Collections.Generic;
using UnityEngine;
 
/// <summary>
/// 스킨메시 렌더러를 다른걸로 바꾸고 싶을때 사용
/// ex) 하얀색(베이스) 몸통 골격에 다른 갑옷이나 무기등을 붙일 때 
/// 현재 본 매핑을 할 수 없기 때문에 스킨메시 렌더러들을 파츠로 하여 하나의 골격에 붙이고 싶을때
/// </summary>
public class GMeshCombine : MonoBehaviour {
    // 베이스가 될 골격
    public SkinnedMeshRenderer orgine;

    // 현재 골격
    private SkinnedMeshRenderer m_skinnedMeshRendererOrgine;

    // 붙이는 SkinnedMeshRenderers
    private SkinnedMeshRenderer[] m_skinnedMeshRenderer;

    // 갈아 끼우는 Mesh LIst
    private Mesh[] m_newMesh;

    // BoneWeights 백업
    private List<BoneWeight[]> m_listBoneWeight = new List<BoneWeight[]>();

    // Bones 백업
    private List<Transform[]> m_listBones = new List<Transform[]>();

    /// <summary>
    /// The child renderers are found once and cached, and a new-mesh slot is sized to match them.
    /// Renderers added later are not picked up.
    /// </summary>
    public SkinnedMeshRenderer[] skinnedMeshRenderer {
        get {
            if ( m_skinnedMeshRenderer == null ) {
                m_skinnedMeshRenderer = GetComponentsInChildren<SkinnedMeshRenderer>();
                m_newMesh = new Mesh[m_skinnedMeshRenderer.Length];
            }
            return m_skinnedMeshRenderer;
        }
    }

    // 캐릭터의 본의 인덱스 테이블
    static Dictionary<Mesh, Dictionary<string, int>> g_hashBody = new Dictionary<Mesh, Dictionary<string, int>>();
    public SkinnedMeshRenderer skinnedMeshRendererOrgine {
        set {
            // Assigning the same base again does nothing.
            if ( skinnedMeshRenderer != null && m_skinnedMeshRendererOrgine != value ) {
                Dictionary<string, int> hashBoneIndex = null;

                if ( !g_hashBody.TryGetValue( value.sharedMesh, out hashBoneIndex ) ) {
                    // 신규 몸체
                    hashBoneIndex = new Dictionary<string, int>();
                    g_hashBody.Add( value.sharedMesh, hashBoneIndex );

                    for ( int i = 0; i < value.bones.Length; i++ ) {
                        // Duplicate bone names make Add throw.
                        hashBoneIndex.Add( value.bones[i].name, i );
                    }
                }

                for ( int j = 0; j < m_skinnedMeshRenderer.Length; j++ ) {
                    // The first time only, each child gets its own mesh copy, and its original
                    // weights and bones are saved. Later rebinds remap from that saved original,
                    // not from an already-remapped mesh.
                    if ( null == m_newMesh[j] ) {
                        m_newMesh[j] = new Mesh();

                        // 이전 메시와 동일하게 셋팅한다.
                        m_newMesh[j].vertices = m_skinnedMeshRenderer[j].sharedMesh.vertices;
                        m_newMesh[j].uv = m_skinnedMeshRenderer[j].sharedMesh.uv;
                        m_newMesh[j].subMeshCount = m_skinnedMeshRenderer[j].sharedMesh.subMeshCount;
                        for ( int s = 0; s < m_newMesh[j].subMeshCount; s++ ) {
                            m_newMesh[j].SetTriangles( m_skinnedMeshRenderer[j].sharedMesh.GetTriangles( s ), s );
                        }
                        m_newMesh[j].normals = m_skinnedMeshRenderer[j].sharedMesh.normals;
                        m_newMesh[j].tangents = m_skinnedMeshRenderer[j].sharedMesh.tangents;
                    
                        // The lists are indexed by j, so these backups must be added in the same
                        // order as the renderers.
                        m_listBoneWeight.Add( m_skinnedMeshRenderer[j].sharedMesh.boneWeights );
                        m_listBones.Add( m_skinnedMeshRenderer[j].bones );
                    }

                    // boneWeights 의 index를 바꾼다
                    BoneWeight[] newBoneWeight = new BoneWeight[m_skinnedMeshRenderer[j].sharedMesh.boneWeights.Length];
                    for ( int i = 0; i < m_listBoneWeight[j].Length; i++ ) {
                        BoneWeight bw = m_listBoneWeight[j][i];
                        newBoneWeight[i] = bw;
                        // Each bone index is translated by name into the base skeleton. A name
                        // missing from the base throws KeyNotFoundException.
                        newBoneWeight[i].boneIndex0 = hashBoneIndex[ m_listBones[j][bw.boneIndex0].name ];
                        newBoneWeight[i].boneIndex1 = hashBoneIndex[ m_listBones[j][bw.boneIndex1].name ];
                        newBoneWeight[i].boneIndex2 = hashBoneIndex[ m_listBones[j][bw.boneIndex2].name ];
                        newBoneWeight[i].boneIndex3 = hashBoneIndex[ m_listBones[j][bw.boneIndex3].name ];
                    }

                    // 매시에 적용
                    m_newMesh[j].boneWeights = newBoneWeight;
                    // The bind poses must come from the base mesh so that they match the base
                    // bones array assigned below.
                    m_newMesh[j].bindposes = value.sharedMesh.bindposes;

                    m_skinnedMeshRenderer[j].sharedMesh = m_newMesh[j];
                    m_skinnedMeshRenderer[j].bones = value.bones;
                }

                // 기준 스킨 메시 렌더러를 변경한다
                m_skinnedMeshRendererOrgine = value;
            }
        }
    }

    #region Event Function
    /// <summary>
    /// Awake this instance.
    /// </summary>
    /// 
    public virtual void Awake() {
        Init();
    }

    /// <summary>
    /// Init This instance.
    /// </summary>
    /// 
    public void Init() {
        // Reading the property fills the renderer cache before the base is applied.
        if ( skinnedMeshRenderer != null && null != orgine ) {
            skinnedMeshRendererOrgine = orgine;
        }
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    public virtual void OnDestroy() {
        if ( m_newMesh != null ) {
            for ( int i = 0; i < m_newMesh.Length; i++ ) {
                if ( null != m_newMesh[i] ) {
                    // This clears and destroys the meshes and drops the references.
                    m_newMesh[i].Clear();
                    Destroy( m_newMesh[i] );
                    m_newMesh[i] = null;
                }
            }
            m_newMesh = null;
        }
    }
    #endregion
}
