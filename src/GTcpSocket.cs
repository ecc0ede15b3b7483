/*
 * Wraps one IPv4 TCP connection: Connect resolves the host, connects while blocking the caller,
 * then starts an asynchronous receive loop. Each chunk read is appended to a byte list under a
 * lock and split into frames of a 4-byte length prefix plus that many payload bytes, each handed
 * to the receive callback. Receive completions, and so the callback, run off Unity's main thread.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

public class GTcpSocket : MonoBehaviour
{
    public delegate void OnRecvSuccessFunc(byte[] buffer, int nLength); // 패킷 받기 성공했을때 콜백되는 함수

    private string	        m_strIP = string.Empty;
    private int	            m_nPort = 0;
    private Socket	        m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
    /// <summary>
    /// One read takes at most 1024 bytes; larger frames are assembled across reads in m_listBuffer.
    /// </summary>
    private byte[]	        m_recvBuffer = new byte[1024];
    private GList<byte>     m_listBuffer = new GList<byte>();
    private OnRecvSuccessFunc m_func = null;
    private bool            m_IsConnected = false;
    private readonly object m_lock = new object();

    #region PROPERTIES

    public bool connected
    {
        get { return m_socket.Connected == true && m_IsConnected == true; }
    }

    public GList<byte> listBuffer
    {
        get { return m_listBuffer; }
    }

    public OnRecvSuccessFunc recvCB
    {
        set { m_func = value; }
    }

    #endregion

    // 같은 서버인지 체크
    public bool Equal(string strIP, int nPort)
    {
        if (m_strIP == strIP && m_nPort == nPort) return true;
        return false;
    }

    public void Connect(string strIP, int nPort)
    {
        m_strIP = strIP;
        m_nPort = nPort;
        // Set before the attempt; after a failed connect, connected is still false because the
        // socket itself is not connected.
        m_IsConnected = true;

        try
        {
            IPAddress[] IPs = Dns.GetHostAddresses(strIP);
            // Begin followed at once by End blocks until the connect finishes, and only the first
            // resolved address is tried.
            m_socket.EndConnect(m_socket.BeginConnect(IPs[0], nPort, null, null));
        }
        catch (SocketException se)
        {
            Debug.Log(se.Message);
            // On failure the receive loop is never started.
            return;
        }            

        m_socket.BeginReceive(m_recvBuffer, 0, m_recvBuffer.Length, SocketFlags.None, _OnRecvPacketCB, null);
    }

    public void Disconnect()
    {
        m_strIP = string.Empty;
        m_nPort = 0;
        m_IsConnected = false;
        // Passing true lets the same socket be connected again when the pool reuses it.
        m_socket.Disconnect(true);
        lock (m_lock)
        {
            m_listBuffer.Clear();
        }
    }

    public void SendPacket(byte[] data)
    {
        SocketAsyncEventArgs acceptArg = new SocketAsyncEventArgs();
        acceptArg.SetBuffer(data, 0, data.Length);
        m_socket.SendAsync(acceptArg);
    }

    // 패킷을 받았을때
    private void _OnRecvPacketCB(IAsyncResult AR)
    {
        // Socket errors and disposal end the loop without any notice.
        try
        {
            int nSize = m_socket.EndReceive(AR);
            // A read of zero bytes means the peer closed, so no further receive is scheduled.
            if (0 >= nSize) return;
            lock (m_lock)
            {
                m_listBuffer.AddRange(m_recvBuffer, nSize);
                // The callback runs while the lock is held, so Disconnect waits for it to return.
                _OnRecvSuccess();   // 콜백함수에다가 넘겨주기
            }

            m_socket.BeginReceive(m_recvBuffer, 0, m_recvBuffer.Length, SocketFlags.None, _OnRecvPacketCB, null);
        }
        catch (SocketException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
    }

    private void _OnRecvSuccess()
    {
        while(4 <= m_listBuffer.Count)
        {
            // The prefix is read in machine byte order. With bytes 05 00 00 00 and then 5 payload
            // bytes, Count is 9, 5 <= 5, the callback gets the array with the prefix at index 0
            // and length 5, and 9 bytes are removed.
            int nLength = System.BitConverter.ToInt32(m_listBuffer.buffer, 0);
            if (nLength < 0)
            {
                // A negative length means the stream can't be parsed, so all buffered bytes are
                // discarded.
                m_listBuffer.Clear();
                break;
            }
            // An incomplete frame waits for the next read.
            if(nLength <= m_listBuffer.Count - 4)
            {
                if (m_func != null)
                    m_func(m_listBuffer.buffer, nLength);

                m_listBuffer.RemoveAtRange(0, 4 + nLength);
            }
            else
                break;
        }
    }
}
