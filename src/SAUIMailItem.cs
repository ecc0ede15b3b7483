/*
 * Shows one mail row. Setting data fills the name, amount and message labels and shows either a
 * sprite or a loaded texture as the icon. While the row is enabled, a timer running every 0.1
 * seconds updates the time-left label, and when time runs out the row removes itself from the
 * mailbox and from SAMailManager. The claim button sends a request for this mail. A successful or
 * locally built reply goes to SAUIMail.ShowMailItem, and then the row removes itself the same way.
 */
using UnityEngine;

public class SAUIMailItem : GUIBase
{
	public UILabel uiLabelName = null;
	public UILabel uiLabelAmount = null;
	public UILabel uiLabelMessage = null;
	public UILabel uiLabelDestroyTime = null;

	public UISprite uiSpriteIcon = null;
	public UITexture uiTextureIcon = null;

	////////////////////////////////////////////////////////////////////////////////
	// member variable
	private SAMailManager.S_Data m_stData = null;
	/// <summary>
	/// Set in Awake from the texture widget's width, and later used as the size bound for texture
	/// icons.
	/// </summary>
	private int m_nTextureMaxSize = 0;
	/// <summary>
	/// Remembers the last texture path so OnEnable can reload it after OnDisable clears the
	/// texture; sprite icons reset it to empty.
	/// </summary>
	private string m_strTextureIcon = string.Empty;

	////////////////////////////////////////////////////////////////////////////////
	// property

	public SAMailManager.S_Data data
	{
		get
		{
			return m_stData;
		}
		set
		{
			// Assigning null only stores it; the labels and icon keep what the previous data set.
			m_stData = value;
			if (null != m_stData)
			{
				// The message body comes from the mail table row for data.id, whatever the item
				// type.
				SACSVMail.S_Data temp = GSingleton<SACSVManager>.Inst.mail.GetData(m_stData.id);

				switch(m_stData.type)
				{
					case NetBase.E_ITEM.Gold:
						iconSprite = "ui_icon_coin_00";
						uiLabelName.text = Localization.Get("TEXT_GOLD");
						break;
					case NetBase.E_ITEM.Cash:
						iconSprite = "ui_icon_jam_00";
						uiLabelName.text = Localization.Get("TEXT_CASH");
						break;
					case NetBase.E_ITEM.Box:
						SACSVArenaGrade.S_Data tempArena = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(m_stData.arenaGrade);
						SACSVBoxInfo.S_Data tempBox = GSingleton<SACSVManager>.Inst.boxInfo.GetData(m_stData.boxGrade);
						// Box icons load from a path under UI/Textures/Box built from the table's
						// icon value; character, weapon and costume icons use the table value as
						// the path itself.
						iconTexture = string.Format("UI/Textures/Box/{0}", tempBox.icon.value);
						uiLabelName.text = string.Format("{0}{1}", Localization.Get(tempArena.name.value), Localization.Get(tempBox.name.value));
						break;
					case NetBase.E_ITEM.Char:
						SACSVCharacter.S_Data tempChar = GSingleton<SACSVManager>.Inst.character.GetData(m_stData.itemID);
						iconTexture = tempChar.icon.value;
						uiLabelName.text = string.Format("{0}", Localization.Get(tempChar.name.value));
						break;
					case NetBase.E_ITEM.Weapon:
						SACSVWeapon.S_Data tempWeapon = GSingleton<SACSVManager>.Inst.weapon.GetData(m_stData.itemID);
						iconTexture = tempWeapon.icon.value;
						uiLabelName.text = string.Format("{0}", Localization.Get(tempWeapon.name.value));
						break;
					case NetBase.E_ITEM.Costume:
						SACSVCostume.S_Data tempCostume = GSingleton<SACSVManager>.Inst.costume.GetData(m_stData.itemID);
						iconTexture = tempCostume.icon.value;
						uiLabelName.text = string.Format("{0}", Localization.Get(tempCostume.name.value));
						break;
				}

				// An amount of 3 shows "x 3".
				uiLabelAmount.text = string.Format("x {0}", m_stData.amount);
				uiLabelMessage.text = Localization.Get(temp.body.value);
			}
		}
	}

	private string iconSprite
	{
		set
		{
			// Clearing the remembered path stops OnEnable from switching the row back to a texture
			// icon.
			m_strTextureIcon = string.Empty;
			uiSpriteIcon.gameObject.SetActive(true);
			uiSpriteIcon.spriteName = value;
			uiSpriteIcon.MakePixelPerfect();
			uiTextureIcon.gameObject.SetActive(false);
		}
	}

	private string iconTexture
	{
		set
		{
			m_strTextureIcon = value;

			uiSpriteIcon.gameObject.SetActive(false);
			uiTextureIcon.gameObject.SetActive(true);

			uiTextureIcon.mainTexture = GResources.Load<Texture>(value);
			uiTextureIcon.MakePixelPerfect();
			
			// The size from GMath.GetFixedSizeRate, using the fixed 128 and 148 arguments and the
			// width captured in Awake, overrides the pixel-perfect size set just above.
			Vector2 size = GMath.GetFixedSizeRate(128, 148, m_nTextureMaxSize);
			uiTextureIcon.width = (int)size.x;
			uiTextureIcon.height = (int)size.y;
		}
	}

	////////////////////////////////////////////////////////////////////////////////
	// prefab life-cycle
	public override void Awake()
	{
		base.Awake();
		// Captured before any icon is set, because iconTexture later changes this width.
		m_nTextureMaxSize = uiTextureIcon.width;
	}
	public override void OnEnable()
	{
		base.OnEnable();
		// The countdown starts at once and repeats every 0.1 seconds while enabled; OnDisable
		// cancels it.
		this.InvokeRepeating("_OnInvokeDestroyTime", 0.0f, 0.1f);

		if(false == string.IsNullOrEmpty(m_strTextureIcon))
		{
			iconTexture = m_strTextureIcon;
		}
	}
	public override void OnDisable()
	{
		base.OnDisable();
		this.CancelInvoke("_OnInvokeDestroyTime");
		// Drops the texture reference while hidden; OnEnable reloads it from m_strTextureIcon.
		uiTextureIcon.mainTexture = null;
	}


	private void _OnInvokeDestroyTime()
	{
		if (null == this.data)
		{
			return;
		}
		// Rounding up keeps the row while part of a second remains: 0.2 seconds left gives 1. The
		// row expires only at 0 or less.
		int destroyTime = Mathf.CeilToInt( (float)(this.data.destroyTime - GDateTime.Now).TotalSeconds );
		if (0 >= destroyTime)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().RemoveItem(this);
			GSingletonMono<SAMailManager>.Inst.Remove( this.data.index );
			GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().UpdateList(); 
		}
		else
		{
			this.uiLabelDestroyTime.text = string.Format(Localization.Get("TEXT_MAIL_DELETE_TIME"), SAConfig.TimeToString(destroyTime));
		}
	}

	////////////////////////////////////////////////////////////////////////////////
	// callback function
	public void OnClickGet()
	{
		if( null == this.data )
		{
			return;
		}
		GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed);

		// Sends this mail's index; the callback hides the wait overlay before handling any result.
		SAWeb.Request<NetBase.MailItemGain.Req>(new BestHTTP.OnRequestFinishedDelegate(this.OnWebResponseMailItemGainCB), new NetBase.MailItemGain.Req( this.data.index ));
	}
	private void OnWebResponseMailItemGainCB(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed);

		NetBase.MailItemGain.Ack ack = null;

		switch ( SAWeb.Response<NetBase.MailItemGain.Ack>( req, resp, out ack ) )
		{
		case SAWeb.E_RESPONSE.Success:
			// This mail's boxGrade decides the popup, so box mails open the box popup. Rewards are
			// shown before removal, since both steps read this.data.
			SAUIMail.ShowMailItem(this.data.boxGrade, ack.Rewards);

			GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().RemoveItem(this);
			GSingletonMono<SAMailManager>.Inst.Remove( this.data.index );
			GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().UpdateList();
			break;

		case SAWeb.E_RESPONSE.Local:
		{
			// 로컬 체크시
			NetBase.Item item = null;
			// Builds the reply from this mail's type. Gold and Cash use the mail amount; the other
			// types, including Box, fill in fixed reward values instead of the mail's own item. It
			// then takes the same show-and-remove path as Success.
			ack = new NetBase.MailItemGain.Ack();
			ack.Rewards = new NetBase.BoxRewards();
			ack.Rewards.Gold = 0;
			ack.Rewards.Cash = 0;
			ack.Rewards.Chars = new NetBase.SelectReward();
			ack.Rewards.Weapons = new NetBase.SelectReward();
			ack.Rewards.Costumes = new NetBase.SelectReward();

			switch(data.type)
			{
				case NetBase.E_ITEM.Gold:
					ack.Rewards.Gold += data.amount;
					break;
				case NetBase.E_ITEM.Cash:
					ack.Rewards.Cash += data.amount;
					break;
				case NetBase.E_ITEM.Char:
					item = new NetBase.Item();
					item.Type = (int)data.type;
					item.Id = data.itemID;
					item.Amount = data.amount;
					ack.Rewards.Chars.Cnt = new int[]{11};
					ack.Rewards.Chars.Id = new int[]{1};
					ack.Rewards.Chars.Recv = 0;
					break;
				case NetBase.E_ITEM.Costume:
					item = new NetBase.Item();
					item.Type = (int)data.type;
					item.Id = data.itemID;
					item.Amount = data.amount;
					ack.Rewards.Costumes.Cnt = new int[]{22};
					ack.Rewards.Costumes.Id = new int[]{1};
					ack.Rewards.Costumes.Recv = 0;
					break;
				case NetBase.E_ITEM.Weapon:
					item = new NetBase.Item();
					item.Type = (int)data.type;
					item.Id = data.itemID;
					item.Amount = data.amount;
					ack.Rewards.Weapons.Cnt = new int[]{33};
					ack.Rewards.Weapons.Id = new int[]{1};
					ack.Rewards.Weapons.Recv = 0;
					break;
				case NetBase.E_ITEM.Box:
					ack.Rewards.Gold += 12345;
					ack.Rewards.Cash += 67;
					for(int i = 0; i < 3; i++)
					{
						item = new NetBase.Item();
						item.Type = 3;
						item.Id = i + 1;
						item.Amount = i + 1;

						ack.Rewards.Chars.Cnt = new int[]{44};
						ack.Rewards.Chars.Id = new int[]{1};
						ack.Rewards.Chars.Recv = 0;
					}
					break;
			}


			SAUIMail.ShowMailItem(this.data.boxGrade, ack.Rewards);

			GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().RemoveItem(this);
			GSingletonMono<SAMailManager>.Inst.Remove( this.data.index );
			GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().UpdateList();
		}
		break;

		case SAWeb.E_RESPONSE.Server:
		case SAWeb.E_RESPONSE.Web:
		case SAWeb.E_RESPONSE.Json:
			// On these errors the request URI is passed to Disconnect and the row stays in the
			// mailbox.
			SAWeb.Disconnect(req.Uri.ToString());
			break;

		case SAWeb.E_RESPONSE.Redirects:
			break;

		}
	}

}
