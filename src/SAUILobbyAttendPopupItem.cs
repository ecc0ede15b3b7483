/*
 * Shows one attendance reward, specialising the open-box item for gold, cash and box rewards. The
 * id setter picks icon, name and visible parts from type, so type must be assigned before id. Show
 * starts the piece amount at the balance held before the reward. Play then animates up to the
 * current balance, and the popup listens to each step of that animation. Box items show no amount
 * and never animate.
 */
using UnityEngine;

public class SAUILobbyAttendPopupItem : SAUIOpenBoxItem
{
	public GameObject goDim;
	public GameObject goArrow;

	/// <summary>
	/// The label is rewritten only when the value changes. Gold and cash use "N0", so 12345 shows
	/// with group separators for the current culture, such as "12,345"; other types show plain
	/// digits.
	/// </summary>
	public override int amount
	{
		get	{ return m_cvAmount.value; }
		set
		{
			if ( m_cvAmount.value != value )
			{
				m_cvAmount.value = value;

				if ( type == NetBase.E_ITEM.Gold || type == NetBase.E_ITEM.Cash )
				{
					uiLabelAmount.text = string.Format( "{0:N0}", value );
				}
				else
				{
					uiLabelAmount.text = string.Format( "{0}", value );
				}
			}
		}
	}

	public bool dim
	{
		set { goDim.SetActive( value ); }
	}

	public override int id
	{
		get	{ return m_cvID.value; }
		set
		{
			m_cvID.value = value;

			// Types other than Gold, Cash and Box only store the id here and fix the icon size
			// below.
			switch ( type )
			{
			case NetBase.E_ITEM.Gold:
				iconSprite			= "ui_icon_coin_00";
				uiLabelName.text	= Localization.Get( "TEXT_GOLD" );
				isNew				= false;
				uiLabelPieceAmount.text	= string.Empty;
				visibleAmount		= true;
				goLevelUp.SetActive( true );
				goGold.SetActive( true );
				goCash.SetActive( false );
				goLevel.SetActive( false );
				goImageFrame.SetActive( true );
				break;

			case NetBase.E_ITEM.Cash:
				iconSprite			= "ui_icon_jam_00";
				uiLabelName.text	= Localization.Get( "TEXT_CASH" );
				isNew				= false;
				uiLabelPieceAmount.text	= string.Empty;
				visibleAmount		= true;
				goLevelUp.SetActive( true );
				goGold.SetActive( false );
				goCash.SetActive( true );
				goLevel.SetActive( false );
				goImageFrame.SetActive( true );
				break;

			case NetBase.E_ITEM.Box:
				// The box id keys the box table. Its icon names a texture under UI/Textures/Box,
				// and its name is a localization key.
				SACSVBoxInfo.S_Data	data = GSingleton<SACSVManager>.Inst.boxInfo.GetData(value);
				iconTexture		= string.Format("UI/Textures/Box/{0}", data.icon.value );
				uiLabelName.text	= Localization.Get( data.name.value );
				isNew				= false;
				uiLabelPieceAmount.text	= string.Empty;
				visibleAmount		= false;
				goGold.SetActive( false );
				goCash.SetActive( false );
				goLevel.SetActive( false );
				goImageFrame.SetActive( true );

				break;
			}

			// Whichever icon the case left visible is made pixel perfect. A texture icon is then
			// resized from GetFixedSizeRate with 128, 148 and m_nTextureMaxSize.
			if ( uiSpriteIcon.gameObject.activeSelf )
			{
				uiSpriteIcon.MakePixelPerfect();
			}
			else
			{
				uiTextureIcon.MakePixelPerfect();

				Vector2 fixedSize = GMath.GetFixedSizeRate( 128, 148, m_nTextureMaxSize );
				uiTextureIcon.width = (int)fixedSize.x;
				uiTextureIcon.height = (int)fixedSize.y;
			}

			tweenScalePieceAmount.enabled = false;
		}
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if ( false == base.Show( IsShow, ePopup, eType ) )					return false;

		if ( IsShow )
		{
			GLayer.SetLayer( gameObject, SAObject.layerMask[ (int)SAObject.E_LAYER_MASK.UITop ] );
			
			// Resets the count-up to a stopped, empty state before the type-specific start values
			// are set.
			uiValueAniPieceAmount.target				= 0.0f;
			uiProgressPieceAmount.value					= 0.0f;
			tweenScalePieceAmount.enabled				= false;
			uiValueAniPieceAmount.enabled				= false;
			visibleAmount						= ( type != NetBase.E_ITEM.Box );

			switch ( type )
			{
			case NetBase.E_ITEM.Gold:
				// Shows the balance held before the reward: with 1000 gold owned and an amount of
				// 200, the item starts at 800.
				pieceAmount							= GSingletonMono<SAUserManager>.Inst.gold - amount;
				visibleAmount					= true;
				break;

			case NetBase.E_ITEM.Cash:
				pieceAmount							= GSingletonMono<SAUserManager>.Inst.cash - amount;
				visibleAmount					= true;
				break;

			case NetBase.E_ITEM.Box:
				pieceAmount						= 1;
				visibleAmount					= false;
				break;
			}
		}

		return true;
	}

	/// <summary>
	/// Animates from the current balance minus amount up to the current balance, for example from
	/// 800 to 1000. A Box returns before the animation is enabled, so it never counts. Any other
	/// type runs from 0 to 0.
	/// </summary>
	public override void Play()
	{
		float	fSource		= 0.0f;
		float	fTarget		= 0.0f;

		switch( type )
		{
		case NetBase.E_ITEM.Gold:
			visibleAmount		= true;
			uiProgressPieceAmount.value = 0.0f;
			fTarget				= GSingletonMono<SAUserManager>.Inst.gold;
			fSource				= fTarget - amount;
			uiValueAniPieceAmount.progressBarTotal = 0.0f;		// 골드는 이 값이 설정되어 있지 않아서 처리씀..
			goLevelUp.SetActive( true );
			goGold.SetActive( true );
			goCash.SetActive( false );
			break;

		case NetBase.E_ITEM.Cash:
			visibleAmount		= true;
			uiProgressPieceAmount.value = 0.0f;
			fTarget				= GSingletonMono<SAUserManager>.Inst.cash;
			fSource				= fTarget - amount;
			uiValueAniPieceAmount.progressBarTotal = 0.0f;		// 캐쉬는 이 값이 설정되어 있지 않아서 처리씀..
			goLevelUp.SetActive( true );
			goGold.SetActive( false );
			goCash.SetActive( true );
			break;

		case NetBase.E_ITEM.Box:
			return;
		}

		uiValueAniPieceAmount.value	= fSource;
		uiValueAniPieceAmount.target = fTarget;
		// Enabling comes last, after both ends are set.
		uiValueAniPieceAmount.enabled = true;
	}

	public void OnClickClose()
	{
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide );

		GSingletonMono<GSoundManager>.Inst.Add( GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE), false, null, true, 0, false, 1, 100, 1 );
	}
}
