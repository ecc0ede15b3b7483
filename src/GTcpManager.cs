/*
 * Keeps a pool of socket components as child GameObjects and routes connect, disconnect and send
 * calls to the pooled socket whose IP and port match. A socket's active flag marks it as in use:
 * _Get reuses the first inactive one or creates a new child, and Disconnect deactivates it so a
 * later Connect can reuse it. Once a minute while enabled, each active socket that reports itself
 * not connected is passed to the disconnect callback, if one is set.
 */
using UnityEngine;
using System.Collections.Generic;

// Tcp 관리
public class GTcpManager : GSingletonMono<GTcpManager>
{
    public delegate void OnDisconnectFunc(GTcpSocket socket);	// 끊겼을때 콜백되는 함수

    private OnDisconnectFunc	m_func = null;

    private List<GTcpSocket>	m_listSocket = new List<GTcpSocket>();	// 소켓 관리

    void OnEnable()
    {
        // 일정시간마다 세션체크
        InvokeRepeating("OnCheckAlive", 60.0f, 60.0f);
    }

    void OnDisable()
    {
        // Paired with OnEnable so that repeated enable and disable cycles don't stack several
        // schedules.
        CancelInvoke("OnCheckAlive");
    }

    // 소켓 연결 상태 체크
    private void OnCheckAlive()
    {
        for (int i = 0, icnt = m_listSocket.Count; i < icnt; ++i)
        {
            // Inactive sockets are free pool entries, not dropped connections.
            if (m_listSocket[i].gameObject.activeSelf == false) continue;
            if (m_listSocket[i].connected == false && m_func != null)
            {
                // 리스너에 죽은 소켓 알림
                m_func(m_listSocket[i]);
            }
        }
    }

    // 서버 접속
    public void Connect(string strIP, int nPort, GTcpSocket.OnRecvSuccessFunc callback)
    {
        GTcpSocket socket = _Get();
        // Set before Connect, because Connect starts receiving and data may arrive at once.
        socket.recvCB = callback;
        socket.Connect(strIP, nPort);
    }

    // 접속해제
    public void Disconnect(string strIP, int nPort)
    {
        GTcpSocket socket = _Find(strIP, nPort);
        if (null != socket)
        {
            socket.Disconnect();
            // Deactivating returns the socket to the pool for _Get.
            socket.gameObject.SetActive(false);
        }
    }

    // 패킷 전송
    public void SendPacket(string strIP, int nPort, byte[] data)
    {
        GTcpSocket socket = _Find(strIP, nPort);
        // With no matching active socket, the data is dropped without notice.
        if(null != socket)
            socket.SendPacket(data);
    }

    // 소켓 관리
    private GTcpSocket _Find(string strIP, int nPort)
    {
        for (int i = 0, icnt = m_listSocket.Count; i < icnt; ++i)
        {
            if (m_listSocket[i].gameObject.activeSelf == false) continue;
            // The first active match wins if two sockets share an address.
            if (m_listSocket[i].Equal(strIP, nPort)) return m_listSocket[i];
        }
        return null;
    }
    private GTcpSocket _Get()
    {
        for (int i = 0, icnt = m_listSocket.Count; i < icnt; ++i)
        {
            GTcpSocket socket = m_listSocket[i];
            if (socket.gameObject.activeSelf == false)
            {
                socket.gameObject.SetActive(true);
                return socket;
            }
        }

        GameObject goSocket = new GameObject("Socket");
        // Parented to the manager so the pool lives and is destroyed with it.
        goSocket.transform.parent = this.gameObject.transform;
        GTcpSocket ret = goSocket.AddComponent<GTcpSocket>();
        m_listSocket.Add(ret);
        return ret;
    }
}
