/*
 * Shows a native Android message box a frame after it is requested and again after the app
 * resumes, passing the pressed button to the stored callback; a pause closes the box while
 * m_IsShow stays set, and OnClickItem clears it.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.UI;

public class GNativeMessageBox : GSingletonMono<GNativeMessageBox> 
{
	private AlertDialogCompletion m_callback = null;
	/// <summary>
	/// Zero means no show is pending; otherwise it holds the frame of the request, and Update shows
	/// the box on any later frame.
	/// </summary>
	private int m_nFrameCount = 0;
	private bool m_IsShow = false;
	private string m_title = string.Empty;
	private string m_msg = string.Empty;
	private string m_ok = string.Empty;

	private void Update()
	{
		if( m_IsShow )
		{
			if( 0 != m_nFrameCount && m_nFrameCount < Time.frameCount )
			{
				m_nFrameCount = 0;
				GCommonUtil._ShowMessageBox( m_title, m_msg , m_ok, this.name, "OnClickItem" );
			}
		}	
	}

	// Pause(Home, Quitbutton), Resume 화면 전환 처리
	private void OnApplicationPause( bool pause )
	{
		if( m_IsShow )
		{
			if( pause )
			{
				GCommonUtil._CloseMessageBox();
			}
			else
			{
				m_nFrameCount = Time.frameCount;
			}
		}
	}

	public void ShowMessageBox( string title, string msg, string ok, AlertDialogCompletion callback )
	{
		m_nFrameCount = Time.frameCount;
		m_title = title;
		m_msg = msg;
		m_ok = ok;
		m_callback = callback;
		m_IsShow = true;
	}

	private void OnClickItem( string button )
	{
		m_IsShow = false;
		if( null != m_callback )
		{
			m_callback( button );
		}
	}
}
