/*
 * Loading screen whose bar and percent label move toward a target set by SetLoadingState or
 * UpdateLoadingState. Both also send the target by RPC when the local player object exists. Show
 * resets the bar, the label and the target to zero, and completeLoading is true once the bar is
 * about 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class SAUISceneLoading : GUIBase
{
	//----------------------------------------------------------------------------------------------------
	// Define
	public UIProgressBar		uiProgressBarLoading;
	public UILabel				uiLabelLoading;
	private float				m_fLoading;

	//----------------------------------------------------------------------------------------------------
	// Get, Set
	public bool completeLoading
	{
		get
		{
			if ( true == Mathf.Approximately( uiProgressBarLoading.value, 1.0f ) )
				return true;

			return false;
		}
	}

	//----------------------------------------------------------------------------------------------------
	// Public Function
	override public void Awake()
	{
		base.Awake();
		// Placed under the top layer so it covers other UI.
		this.parent = GSingletonMono< SAUIManager >.Inst.tmTop;
	}
	
	override public bool Show( bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide )
	{
		if ( base.Show( IsShow, ePopup, eType ) == false )
			return false;

		if ( true == IsShow )
		{
			uiProgressBarLoading.value	= 0.0f;
			uiLabelLoading.text			= string.Format( "{0}%", 0.0f );
			m_fLoading					= 0.0f;
		}

		return true;
	}
	
	//----------------------------------------------------------------------------------------------------
	// Private Function
	void Update()
	{
		float		value	= m_fLoading - uiProgressBarLoading.value;

		if ( false == Mathf.Approximately( value, 0.0f ) )
		{
			// The step is 200 per unscaled second, capped at the gap, so a gap of up to 1 closes
			// in any frame of 0.005 s or more. A negative gap is applied whole. Unscaled time
			// keeps the bar moving when timeScale is 0.
			float	add	= Time.unscaledDeltaTime * 200.0f;
			add			= Mathf.Min( add, value );
			uiProgressBarLoading.value	+= add;
			// Rounds to the nearest whole percent: 0.456 gives 46.1, shown as 46%.
			uiLabelLoading.text			= string.Format( "{0}%", (int)(uiProgressBarLoading.value * 100.0f + 0.5f) );
		}
	}

	public void SetLoadingState( float value )
	{
		// Sets the target outright, while UpdateLoadingState adds to it; neither keeps it within
		// 1.
		m_fLoading	= value;

		if ( null != GSingletonPun< GPhotonManager >.Inst.objMyPlayer )
			GSingletonPun< GPhotonManager >.Inst.objMyPlayer.SendRPCLoadingState( m_fLoading );
	}

	public void UpdateLoadingState( float amount )
	{
		m_fLoading	+= amount;

		if ( null != GSingletonPun< GPhotonManager >.Inst.objMyPlayer )
			GSingletonPun< GPhotonManager >.Inst.objMyPlayer.SendRPCLoadingState( m_fLoading );
	}
}
