using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shop_package_sale.csv 테이블 파서.
/// 상점 패키지 할인 정보.
/// </summary>
public class SACSVPackageSale : GCSVParser
{
    #region 선언
    // 변수 ────────────────────────────────────────
    private Dictionary<int, List<S_Data>> m_hashData;
    #endregion

    #region LifeCycle
    /// <summary>
    /// 생성자.
    /// </summary>
    public SACSVPackageSale()
    {
        // Rows are grouped by their index column, not by group; each list holds rows in file
        // order.
        m_hashData = new Dictionary<int, List<S_Data>>();
        SetCallback(OnCallback);
    }

    /// <summary>
    /// index별 할인 정보 목록.
    /// </summary>
    public Dictionary<int, List<S_Data>> hashData
    {
        // Exposes the live dictionary, so callers that change it change the table itself.
        get { return m_hashData; }
    }

    /// <summary>
    /// 소멸자.
    /// </summary>
    ~SACSVPackageSale()
    {
        Release();
    }


    /// <summary>
    /// 할당 해제.
    /// </summary>
    public override void Release()
    {
        base.Release();

        m_hashData.Clear();
    }
    #endregion

    #region 콜백
    /// <summary>
    /// CSV 파일을 읽은 후 호출되는 콜백 함수.
    /// </summary>
    /// <param name="hashValue">테이블 정보.</param>
    public void OnCallback(Dictionary<string, string> hashValue)
    {
        S_Data s_Data = new S_Data();

        s_Data.group.value = GetItem_Int(hashValue, "group");
        s_Data.index.value = GetItem_Int(hashValue, "index");
        s_Data.shopID.value = GetItem_Int(hashValue, "shop_id");
        s_Data.begin.value = GetItem_Str(hashValue, "begin");
        s_Data.end.value = GetItem_Str(hashValue, "end");
        s_Data.buyCount.value = GetItem_Int(hashValue, "buy_count");

        List<S_Data> listData = null;
        // First row with a given index creates its list; later rows with the same index are
        // appended.
        if (m_hashData.TryGetValue(s_Data.index.value, out listData) == false)
        {
            listData = new List<S_Data>();
            m_hashData.Add(s_Data.index.value, listData);
        }

        // The list position reflects file order only, and GetData assumes that order follows
        // group.
        listData.Add(s_Data);
    }

    /// <summary>
    /// group, index에 해당하는 정보 반환.
    /// </summary>
    /// <param name="group">검색할 group.</param>
    /// <param name="index">검색할 index.</param>
    /// <returns>찾은 정보.</returns>
    public S_Data GetData(int group, int index)
    {
        // Group is one-based and maps to a list position, so group 1 reads the first row filed
        // under that index.
        List<S_Data> listData = null;

        if (m_hashData.TryGetValue(index, out listData) == true)
        {
            // This relies on the rows for each index appearing in group order 1, 2, 3 with no
            // gaps; group 0 or a group past the list length throws.
            return listData[group - 1];
        }

        // An index with no rows returns a zeroed struct with null begin and end strings.
        return default(S_Data);
    }
    #endregion
    #region 구조체
    /// <summary>
    /// 테이블 정보.
    /// </summary>
    public struct S_Data
    {
        public GCryptValue<int> group;
        public GCryptValue<int> index;
        public GCryptValue<int> shopID;
        public GCryptValue<string> begin;
        public GCryptValue<string> end;
        public GCryptValue<int> buyCount;
    }
    #endregion
}
