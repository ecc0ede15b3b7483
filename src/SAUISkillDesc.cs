/*
 * Fills an NGUI skill description panel and a small fading tooltip from CSV tables held by
 * SACSVManager. The static Get*Data methods turn character, weapon, costume and skill level rows
 * into a flat list of S_Data rows. Each row holds current and next values, and each method reports
 * which kind of increase it found. _SetData consumes that list: Status rows fill the two-per-line
 * factor grid and Buff rows fill the text grid below it. SetMaxBGLine then sizes the collider from
 * the two counts, while SetValue and SetValueUp are shared static helpers that format "now
 * (+gain)" text and switch level-up highlights.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shown by Show(true, parent) and faded out by Show(false, ...); the popup itself closes only once
/// the reverse fade reports its end through OnEndTweenAlpha.
/// </summary>
public class SAUISkilDescTooltip : GUIBase
{
	public UILabel		uiLabelDesc		= null;
	public TweenAlpha	tweenAlpha		= null;

	/// <summary>
	/// Write-only; assigning a skill row replaces the label with the localized text of its desc
	/// key.
	/// </summary>
	public SACSVSkill.S_Data	csv
	{
		set
		{
			uiLabelDesc.text = Localization.Get( value.desc.value );
		}
	}

	public void Show( bool show, Transform parent )
	{
		if( show )
		{
			Show(true, E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
			
			// Parenting under the anchor first makes the 90-unit offset relative to it;
			// re-parenting to the GUI manager root then keeps that world position while taking the
			// tooltip out of the anchor's hierarchy.
			tmCache.parent	= parent;
			tmCache.localPosition	= new Vector3(0.0f, 90.0f, 0.0f);
			tmCache.parent	= GSingletonMono<GUIManager>.Inst.tmCache;
			
			tweenAlpha.PlayForward();	
		}
		else
		{
			tweenAlpha.PlayReverse();	
		}
	}

	/// <summary>
	/// Expected as the tween's finish callback. Only the end of the reverse (fade-out) tween closes
	/// the popup, so finishing the fade-in leaves it open.
	/// </summary>
	public void OnEndTweenAlpha()
	{
		if( tweenAlpha.direction == AnimationOrTween.Direction.Reverse )
		{
			Show( false, E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide );
		}
	}
}

public class SAUISkillDesc : GUIBase
{
	public enum E_TYPE
	{
		Status,
		Buff,

		Total
	};

	/// <summary>
	/// One displayed row. Status rows carry one value in now/next; Buff rows carry four values used
	/// as format arguments, or null arrays for a plain text line.
	/// </summary>
	public class S_Data
	{
		public E_TYPE	type		= E_TYPE.Total;
		public string	name		= string.Empty;
		public string	icon		= string.Empty;
		public float[]	now			= null;
		public float[]	next		= null;
		public bool		isLevelUp	= false;

		/// <summary>
		/// Index of the first entry whose now and next differ, or 0 when all match, e.g. now
		/// {1,2,3} and next {1,5,3} give 1. next must be at least as long as now.
		/// </summary>
		public int	selChangeValue
		{
			get
			{
				for( int i = 0 ; i < now.Length ; ++i )
				{
					if( !Mathf.Approximately( now[i], next[i] ) )
					return i;
				}
				return 0;
			}
		}
	}

	public UILabel			uiLabelTitle		= null;
	public UILabel			uiLabelName			= null;
	public UILabel			uiLabelDesc			= null;
	public UITexture		uiTextureIcon		= null;
	public UIWidget			uiWidgetCollider	= null;
	/// <summary>
	/// Collider height as last set by SetMaxBGLine.
	/// </summary>
	public int				height
	{
		get
		{
			return uiWidgetCollider.height;
		}
	}
	public UISprite			uiSpriteUpIcon		= null;
	public bool visibleTimeIcon
	{
		set
		{
			uiSpriteUpIcon.gameObject.SetActive(value);
		}
	}

	public UIGrid			uiGridFactor		= null;
	/// <summary>
	/// Factor slot widgets, one entry per slot in the factor grid.
	/// </summary>
	public Transform[]		tmFactorItem		= null;
	public UILabel[]		uiLabelFactorName	= null;
	public UILabel[]		uiLabelFactorValue	= null;
	public UISprite[]		uiSpriteFactorIcon	= null;
	public UISprite[]		uiSpriteFactorUp	= null;
	public TweenPosition[]	tweenPosFactorUp	= null;
	public UISprite[]		uiSpriteBGFactor	= null;
	public GameObject[]		goFactorLight		= null;

	public UIGrid			uiGridBuff			= null;
	/// <summary>
	/// Buff slot widgets, one entry per slot; more Buff rows than slots would index past the
	/// arrays.
	/// </summary>
	public Transform[]		tmBuffItem			= null;
	public UISprite[]		uiSpriteBuffIcon	= null;
	public UILabel[]		uiLabelBuffText		= null;
	public UISprite[]		uiSpriteBuffUp		= null;
	public UISprite[]		uiSpriteBGBuff		= null;
	public GameObject[]	 	goBuffLight			= null;

	public UILocalize		uiLocalizeTitle		= null;
	
	/// <summary>
	/// Reused buffer for _SetData, cleared on every call.
	/// </summary>
	List<S_Data>			m_listData			= new List<S_Data>();

	/// <summary>
	/// Plain skill: the same id serves as both skill id and description id.
	/// </summary>
	public void SetData(int id, int nowLevel, int nextLevel)
	{
		_SetData(id, id, nowLevel, nextLevel, false);
	}

	public void SetMaxBGLine( int factorCnt, int buffCnt )
	{
		// Factor rows come two per line, so this is the line count rounded up: 3 factors give 2
		// lines, or 80 units. No factors gives 5 units instead of 0.
		int factorY		= factorCnt / 2 + ( factorCnt % 2 );
		factorY			= factorY * 40 == 0 ? 5 : factorY * 40;

		// A buff count of zero gives 5; otherwise each buff line adds 60. For example, 2 buffs
		// give 120, so 3 factors and 2 buffs make 170+80+120 = 370.
		int buffY		= buffCnt * 50 == 0 ? 5 : buffCnt * 60;

		uiWidgetCollider.height	= 170 + factorY + buffY;

		// Refreshes the collider so it matches the new widget height.
		NGUITools.UpdateWidgetCollider(uiWidgetCollider.gameObject);
	}
	
	public void SetCostumeData(int charID, int id, int nowLevel, int nextLevel)
	{
		SACSVCostume.S_Data csvCostume = GSingleton<SACSVManager>.Inst.costume.GetData(id);
		// A charID of 0 means the costume's own character is used.
		if(charID == 0){ charID = csvCostume.charID.value; }
		SACSVCharacter.S_Data csvChar = GSingleton<SACSVManager>.Inst.character.GetData(charID);
		// The character's skill supplies levels and buff values, while the costume id selects the
		// description row and the costume-specific paths.
		_SetData(csvChar.skillID.value, id, nowLevel, nextLevel, true);
	}

	void _SetData(int skillID, int skillDescID, int nowLevel, int nextLevel, bool costumeType)
	{
		SACSVSkill.S_Data csvSkill		= GSingleton<SACSVManager>.Inst.skill.GetData(skillID);

		int factorCnt = 0;
		int buffCnt = 0;

		// Costume panels take icon, name and text from the in-game item the costume targets and
		// show the time icon; skills use their own row and hide it.
		if( costumeType )
		{
			SACSVCostume.S_Data csvCostume	= GSingleton<SACSVManager>.Inst.costume.GetData(skillDescID);
			SACSVInGameItem.S_Data csvTarget	= GSingleton<SACSVManager>.Inst.inGameItem.GetData(csvCostume.targetItemID.value);

			uiTextureIcon.mainTexture	= GResources.Load<Texture>( string.Format("UI/Textures/Item/{0}", csvTarget.icon.value) );
			visibleTimeIcon				= true;

			uiLabelName.text			= Localization.Get( csvTarget.name.value );
			uiLabelDesc.text			= Localization.Get( csvTarget.desc.value );
		}
		else
		{
			uiTextureIcon.mainTexture	= GResources.Load<Texture>( csvSkill.icon.value );
			visibleTimeIcon				= false;

			uiLabelName.text			= Localization.Get( csvSkill.name.value );
			uiLabelDesc.text			= Localization.Get( csvSkill.desc.value );
		}

		m_listData.Clear();
		// isAll is true here, so every row of the description is listed whether or not it changes.
		GetSkillData(m_listData, skillID, skillDescID, nowLevel, nextLevel, costumeType, true);

		for( int i = 0, max = m_listData.Count; i < max; ++i )
		{
			if ( m_listData[i].type == E_TYPE.Status)
			{
				uiLabelFactorName[factorCnt].text	= m_listData[i].name;
				uiSpriteFactorIcon[factorCnt].spriteName	= m_listData[i].icon;

				// Level-up rows get a narrower name label, 67 instead of 107.
				uiLabelFactorName[factorCnt].width = m_listData[i].isLevelUp ? 67 : 107;
				
				SetValue(m_listData[i].now[0], m_listData[i].next[0], 
						uiLabelFactorValue[i], uiSpriteFactorUp[i], tweenPosFactorUp[i], string.Empty, uiSpriteBGFactor[i], goFactorLight[i]);
				
				
				tmFactorItem[i].gameObject.SetActive(true);
				++factorCnt;
			}
			else
			{
				// The localized buff name is itself the format string: its {0}..{3} placeholders
				// receive the four values below, all inside the name color tag.
				string colorName = string.Format("[50442F]{0}[-]", m_listData[i].name);
				string valueText = string.Empty;
				
				if( null != m_listData[i].now )
				{
					// Each value is "now" alone or "now (+gain)", e.g. now 3 and next 4 give "3
					// [F11212](+1)[-]".
					valueText	= string.Format(colorName, _GetNow(m_listData[i].now[0], m_listData[i].next[0])
				                                  	, _GetNow(m_listData[i].now[1], m_listData[i].next[1])
				                                  	, _GetNow(m_listData[i].now[2], m_listData[i].next[2]), _GetNow(m_listData[i].now[3], m_listData[i].next[3]) );
				}
				else
				{
					// Rows with null arrays (the costume next-level line) are shown as plain text.
					valueText	= colorName;
				}
				
				uiSpriteBuffIcon[buffCnt].spriteName= m_listData[i].icon;
				uiLabelBuffText[buffCnt].text		= valueText;
				tmBuffItem[buffCnt].gameObject.SetActive(true);

				// No tween is passed for buff rows, so only the arrow, background and light
				// change.
				SetValueUp( m_listData[i].isLevelUp, uiLabelBuffText[buffCnt], uiSpriteBuffUp[buffCnt], null, uiSpriteBGBuff[buffCnt], goBuffLight[buffCnt] );
				++buffCnt;
			}
		}
		
		// Hides factor slots left over from a previous, longer list.
		for( int i = factorCnt; i < tmFactorItem.Length ;++i )
		{
			tmFactorItem[i].gameObject.SetActive(false);
		}

		if( 0 < buffCnt )
		{
			for( int i = buffCnt; i < tmBuffItem.Length ;++i )
			{
				tmBuffItem[i].gameObject.SetActive(false);
			}
			
			uiGridBuff.gameObject.SetActive(true);
			// Moves the buff grid up when fewer factor lines are used. With two per line, 3
			// factors take 2 lines and give y = 0, while 1 factor takes 1 line and gives y =
			// cellHeight. The factor grid's maxPerLine must be non-zero.
			uiGridBuff.transform.localPosition	= new Vector3(0.0f, (2 - Mathf.CeilToInt((float)factorCnt / (float)uiGridFactor.maxPerLine)) * uiGridFactor.cellHeight, 0.0f);
			uiGridBuff.Reposition();
		}
		else
		{
			uiGridBuff.gameObject.SetActive(false);
		}

		// Must follow the loop, since both counts are final only here.
		SetMaxBGLine( factorCnt, buffCnt );
	}

	/// <summary>
	/// Formats one buff value: "now" with up to two decimals when unchanged, otherwise now plus the
	/// difference in the highlight color, e.g. 1.5 and 2 give "1.5 [F11212](+0.5)[-]".
	/// </summary>
	string _GetNow(float now, float next)
	{
		
		float value		= next - now;

		if( Mathf.Approximately( 0.0f, value ) )
			return now.ToString("0.##");

		string magic	= string.Format("{0:0.##} [F11212](+{1:0.##})[-]", now, value);
		
		return magic;
	}

	/// <summary>
	/// Writes now plus lastText in the base color and, only when next is larger, the gain in the
	/// highlight color. For example, 10, 12 and "%" give "[50442F]10%[-] [F11212](+2)[-]". It then
	/// sets the up highlights to match.
	/// </summary>
	public static void SetValue(int now, int next, UILabel uiLabelValue, UISprite uiSpriteUp, TweenPosition tweenPosUp, string lastText, UISprite uiSpriteBG, GameObject goLight)
	{
		if( now < next )
		{
			uiLabelValue.text	= string.Format("[50442F]{0}{1}[-] [F11212](+{2})[-]", now, lastText, next - now );
		}
		else
		{
			uiLabelValue.text	= string.Format("[50442F]{0}{1}[-]", now, lastText);
		}

		SetValueUp( now < next, uiLabelValue, uiSpriteUp, tweenPosUp, uiSpriteBG, goLight );
	}

	/// <summary>
	/// Float version of the same formatting; numbers use the default float ToString, without the
	/// two-decimal limit of _GetNow.
	/// </summary>
	public static void SetValue(float now, float next, UILabel uiLabelValue, UISprite uiSpriteUp, TweenPosition tweenPosUp, string lastText, UISprite uiSpriteBG, GameObject goLight)
	{
		if( now < next )
		{
			uiLabelValue.text	= string.Format("[50442F]{0}{1}[-] [F11212](+{2})[-]", now, lastText, next - now );
		}
		else
		{
			uiLabelValue.text	= string.Format("[50442F]{0}{1}[-]", now, lastText);
		}

		SetValueUp( now < next, uiLabelValue, uiSpriteUp, tweenPosUp, uiSpriteBG, goLight );
	}

	/// <summary>
	/// uiSpriteUp, tweenPosUp, uiSpriteBG and goLight may be null and are then skipped. On an
	/// increase, x = -(label width) - 10 (a 60-wide label gives -70) places the arrow and both
	/// tween ends; the background takes the level-up color and the light turns on. Otherwise all
	/// are reset. The tween is moved but not played here.
	/// </summary>
	public static void SetValueUp( bool isUp, UILabel uiLabelValue, UISprite uiSpriteUp, TweenPosition tweenPosUp, UISprite uiSpriteBG, GameObject goLight )
	{
		if(isUp)
		{
			float posX	= -uiLabelValue.width - 10.0f;
			if( null != tweenPosUp )
			{
				tweenPosUp.from = new Vector3(posX, tweenPosUp.from.y, tweenPosUp.from.z);
				tweenPosUp.to	= new Vector3(posX, tweenPosUp.to.y, tweenPosUp.to.z);
			}

			if( null != uiSpriteUp )
			{
				uiSpriteUp.cachedTransform.localPosition = new Vector3(posX, 0.0f, 0.0f);
				uiSpriteUp.gameObject.SetActive(true);
			}

			if( null != uiSpriteBG )
			{
				uiSpriteBG.color = new Color32(174, 225, 154, 255);
			}

			if( null != goLight ) { goLight.SetActive(true); }
		}
		else
		{
			if( null != uiSpriteUp )
			{
				uiSpriteUp.gameObject.SetActive(false);
			}
			if( null != uiSpriteBG )
			{
				uiSpriteBG.color = new Color32(230, 217, 194, 255);
			}
			if( null != goLight ) { goLight.SetActive(false); }
		}
	}

	/// <summary>
	/// Kind of increase reported by the Get*Data methods; Total means nothing was counted.
	/// </summary>
	public enum E_LEVELUP_TYPE
	{
		CharStatus,
		CharSkill,
		WeaponNormal,
		WaeaponSkill,
		WeaponCharge,
		Costume,

		Total
	};

	/// <summary>
	/// Clears listData and fills it with character rows. With isAll false, rows are kept only when
	/// they rise, so an empty list means no visible change.
	/// </summary>
	public static E_LEVELUP_TYPE GetCharData(List<S_Data> listData, int charID, int charNowLevel, int charNextLevel, bool isAll, bool isSkill)
	{
		E_LEVELUP_TYPE		levelUpType		= E_LEVELUP_TYPE.Total;
		SACSVCharacter.S_Data			cvsChar			= GSingleton<SACSVManager>.Inst.character.GetData(charID);
		SACSVCharacterLevel.S_Data		cvsCharLevel	= GSingleton<SACSVManager>.Inst.characterLevel.GetData(charID, charNowLevel);
		SACSVCharacterLevel.S_Data		cvsCharLevelNext	= GSingleton<SACSVManager>.Inst.characterLevel.GetData(charID, charNextLevel);

		listData.Clear();

		S_Data		data		= null;

		// Equal to isAll || now < next level; the HP and speed rows are added together or not at
		// all.
		if( isAll || (!isAll && charNowLevel < charNextLevel) )
		{
			data	= new S_Data();
		}

		if( null != data )
		{
			data.type		= E_TYPE.Status;
			data.now		= new float[]{ cvsCharLevel.hp.value };
			data.next		= new float[]{ cvsCharLevelNext.hp.value };
			
			data.name		= Localization.Get("TEXT_CHAR_FACTOR_HP");
			data.icon		= "ui_info_icon_hp";
			data.isLevelUp	= cvsCharLevel.hp.value < cvsCharLevelNext.hp.value ? true : false;

			if( data.isLevelUp )
				levelUpType = E_LEVELUP_TYPE.CharStatus;

			listData.Add( data );

			// Move speed comes from the character row, not the level table, so now and next are
			// the same and this row is never a level-up.
			data		= new S_Data();
			data.type	= E_TYPE.Status;
			data.now	= new float[]{ cvsChar.movementSpeed.value };
			data.next	= new float[]{ cvsChar.movementSpeed.value };
			
			data.name		= Localization.Get("TEXT_CHAR_FACTOR_MOVE_SPEED");
			data.icon		= "ui_info_icon_speed";
			data.isLevelUp	= false;
			
			listData.Add( data );
		}

		if(isSkill)
		{
			// Skill rows follow the status rows; any added row overrides CharStatus with
			// CharSkill. With isAll true, this happens whenever the skill has any row, raised or
			// not.
			int tmp = listData.Count;
			GetSkillData(	listData, cvsChar.skillID.value, cvsChar.skillID.value, cvsCharLevel.skillLevel.value, cvsCharLevelNext.skillLevel.value, false, isAll );

			if(tmp != listData.Count)
				levelUpType = E_LEVELUP_TYPE.CharSkill;
		}
		return levelUpType;
	}

	public static E_LEVELUP_TYPE GetWeaponData(List<S_Data> listData, int weaponID, int weaponNowLevel, int weaponNextLevel, bool isAll, bool isSkill)
	{
		E_LEVELUP_TYPE			levelUpType		= E_LEVELUP_TYPE.Total;
		SACSVWeapon.S_Data			csvWeapon			= GSingleton<SACSVManager>.Inst.weapon.GetData(weaponID);
		SACSVWeaponLevel.S_Data		csvWeaponLevel		= GSingleton<SACSVManager>.Inst.weaponLevel.GetData(weaponID, weaponNowLevel);
		SACSVWeaponLevel.S_Data		csvWeaponLevelNext	= GSingleton<SACSVManager>.Inst.weaponLevel.GetData(weaponID, weaponNextLevel);
		
		// The weapon's default attack skill supplies damage at the weapon level's normal skill
		// level, and its pressSkillID for the charge skill below.
		SACSVSkill.S_Data			csvBulletSkill		= GSingleton<SACSVManager>.Inst.skill.GetData(csvWeapon.defaultAttackID.value);

		SACSVSkillLevel.S_Data		csvBulletSkillLevel		= GSingleton<SACSVManager>.Inst.skillLevel.GetData(csvWeapon.defaultAttackID.value, csvWeaponLevel.normalSkillLevel.value);
		SACSVSkillLevel.S_Data		csvBulletSkillLevelNext	= GSingleton<SACSVManager>.Inst.skillLevel.GetData(csvWeapon.defaultAttackID.value, csvWeaponLevelNext.normalSkillLevel.value);
		
		listData.Clear();

		S_Data		data		= null;
		if( isAll || (!isAll && weaponNowLevel < weaponNextLevel) )
		{
			data	= new S_Data();
		}

		if( null != data )
		{
			data.type		= E_TYPE.Status;
			data.now		= new float[]{csvBulletSkillLevel.damage[0].value};
			data.next		= new float[]{csvBulletSkillLevelNext.damage[0].value};
			
			data.name		= Localization.Get("TEXT_WEAPON_FACTOR_DAMAGE");
			data.icon		= "ui_info_icon_attack";
			data.isLevelUp	= csvBulletSkillLevel.damage[0].value < csvBulletSkillLevelNext.damage[0].value ? true : false;

			if( data.isLevelUp )
				levelUpType = E_LEVELUP_TYPE.WeaponNormal;

			listData.Add( data );

			data		= new S_Data();
			data.type	= E_TYPE.Status;
			// Stored scaled by 100, e.g. 0.05 shows as 5.
			data.now	= new float[]{ csvWeapon.movementSpeed.value * 100.0f };
			data.next	= new float[]{ csvWeapon.movementSpeed.value * 100.0f };
			
			data.name		= Localization.Get("TEXT_WEAPON_FACTOR_MOVE_SPEED");
			data.icon		= "ui_info_icon_speed";
			data.isLevelUp	= false;
			
			listData.Add( data );
		}


		// Later results overwrite earlier ones, so WeaponCharge wins over WaeaponSkill, which wins
		// over WeaponNormal.
		if(isSkill)
		{
			int tmp = 0;

			tmp = listData.Count;
			GetSkillData(listData, csvWeapon.skillID.value, csvWeapon.skillID.value, csvWeaponLevel.skillLevel.value, csvWeaponLevelNext.skillLevel.value, false, isAll );
			if(tmp != listData.Count)
				levelUpType = E_LEVELUP_TYPE.WaeaponSkill;

			tmp = listData.Count;
			GetSkillData(listData, csvBulletSkill.pressSkillID.value, csvBulletSkill.pressSkillID.value, csvWeaponLevel.chargeSkillLevel.value, csvWeaponLevelNext.chargeSkillLevel.value, false, isAll );
			if(tmp != listData.Count)
				levelUpType = E_LEVELUP_TYPE.WeaponCharge;
		}

		return levelUpType;
	}

	/// <summary>
	/// Character skill values are read through the costume's description row; the method returns
	/// Costume when any row was produced, else Total.
	/// </summary>
	public static E_LEVELUP_TYPE GetCostumeData(List<S_Data> listData, int costumeID, int nowLevel, int nextLevel, bool isAll)
	{
		SACSVCostume.S_Data csvCostume	= GSingleton<SACSVManager>.Inst.costume.GetData(costumeID);
		SACSVCharacter.S_Data csvChar	= GSingleton<SACSVManager>.Inst.character.GetData(csvCostume.charID.value);

		listData.Clear();
		GetSkillData(listData, csvChar.skillID.value, costumeID, nowLevel, nextLevel, false, isAll );

		if(0 < listData.Count)
			return E_LEVELUP_TYPE.Costume;
		else
			return E_LEVELUP_TYPE.Total;
	}
	
	/// <summary>
	/// Appends and never clears. Rows are added in order: factors, buff, extended buff, summon,
	/// costume value, then costume next-level text. A description id of 0 adds nothing. With isAll
	/// false, only rows whose value or level rises are added.
	/// </summary>
	public static void GetSkillData(List<S_Data> listData, int skillID, int skillDescID, int nowLevel, int nextLevel, bool costumeType, bool isAll)
	{
		// Read before the id check; used only to pick the summon value type.
		SACSVSkillLevel.S_Data	sacsvBulletSkillLevel		= GSingleton<SACSVManager>.Inst.skillLevel.GetData(skillID, nowLevel);

		if( skillDescID == 0 )
			return;

		SACSVSkillDesc.S_Data	sacsvBulletSkillDesc		= GSingleton<SACSVManager>.Inst.skillDesc.GetData(skillDescID);
		
		S_Data		data		= null;

		if( null != sacsvBulletSkillDesc.factor )
		{
			for( int i = 0 ; i < sacsvBulletSkillDesc.factor.Length ; ++i )
			{
				string	factorString	= SACSVSkillDesc.GetTypeText(sacsvBulletSkillDesc.factor[i].value);
				if( string.IsNullOrEmpty( factorString ) )
					continue;

				float		now			= SACSVSkillDesc.GetTypeValue(skillDescID, nowLevel, sacsvBulletSkillDesc.factor[i].value, SACSVSkillDesc.E_ID_TYPE.Default);
				// next is looked up only when the level rises; otherwise it equals now, so such
				// rows never count as raised.
				float		next		= nowLevel < nextLevel ? 
					SACSVSkillDesc.GetTypeValue(skillDescID, nextLevel, sacsvBulletSkillDesc.factor[i].value, SACSVSkillDesc.E_ID_TYPE.Default)
						: now;
				
				data	= null;
				if( isAll || (!isAll && now < next) )
				{
					data	= new S_Data();
				}

				if( null != data )
				{
					data.type		= E_TYPE.Status;
					data.now		= new float[]{now};
					data.next		= new float[]{next};
					
					data.name		= Localization.Get(factorString);
					// factorIcon is read at the same index as factor, so it needs at least as many
					// entries.
					data.icon		= sacsvBulletSkillDesc.factorIcon[i].value;
					data.isLevelUp	= now < next ? true : false;
					
					listData.Add( data );
				}
			}
		}
		
		if( false == string.IsNullOrEmpty(sacsvBulletSkillDesc.buffTextID.value) )
		{
			// Description ids that differ from the skill id, as in costume calls, read stored buff
			// values with the Total type.
			SACSVSkillDesc.E_ID_TYPE	factorType	= (skillID == skillDescID) ? SACSVSkillDesc.E_ID_TYPE.Default : SACSVSkillDesc.E_ID_TYPE.Total;
			
			bool		isUp			= false;
			// The rise check reads with the Default type and stops at the first increased value.
			for( int i = 0 ; i < sacsvBulletSkillDesc.buffFactor.Length ; ++i )
			{
				float	now		= SACSVSkillDesc.GetTypeValue(skillDescID, nowLevel, sacsvBulletSkillDesc.buffFactor[i].value, SACSVSkillDesc.E_ID_TYPE.Default);
				float	next	= nowLevel < nextLevel ? 
					SACSVSkillDesc.GetTypeValue(skillDescID, nextLevel, sacsvBulletSkillDesc.buffFactor[i].value, SACSVSkillDesc.E_ID_TYPE.Default)
						: now;
				
				if( now < next )
				{
					isUp = true;
					break;
				}
			}

			data	= null;
			if( isAll || (!isAll && isUp ) )
			{
				data	= new S_Data();
			}

			if( null != data )
			{
				data.type		= E_TYPE.Buff;
				data.now		= new float[4];
				data.next		= new float[4];
				
				data.name		= Localization.Get(sacsvBulletSkillDesc.buffTextID.value);
				data.icon		= sacsvBulletSkillDesc.buffFactorIcon.value;
				data.isLevelUp	= isUp;
				
				// Always four values, matching the {0}..{3} placeholders; buffFactor needs at
				// least four entries here.
				for( int i = 0 ; i < data.now.Length ; ++i )
				{
					data.now[i]		= SACSVSkillDesc.GetTypeValue(skillDescID, nowLevel, sacsvBulletSkillDesc.buffFactor[i].value, factorType);
					data.next[i]	= SACSVSkillDesc.GetTypeValue(skillDescID, nextLevel, sacsvBulletSkillDesc.buffFactor[i].value, factorType);
				}
				
				listData.Add(data);
			}
		}

		if( false == string.IsNullOrEmpty(sacsvBulletSkillDesc.buffExtTextID.value) )
		{
			// Costume calls read extended values with Total, all others with Ext.
			SACSVSkillDesc.E_ID_TYPE	factorType	= costumeType ? SACSVSkillDesc.E_ID_TYPE.Total : SACSVSkillDesc.E_ID_TYPE.Ext;
			
			bool		isUp			= false;
			for( int i = 0 ; i < sacsvBulletSkillDesc.buffExtFactor.Length ; ++i )
			{
				float	now		= SACSVSkillDesc.GetTypeValue(skillDescID, nowLevel, sacsvBulletSkillDesc.buffExtFactor[i].value, SACSVSkillDesc.E_ID_TYPE.Default);
				float	next	= nowLevel < nextLevel ? 
					SACSVSkillDesc.GetTypeValue(skillDescID, nextLevel, sacsvBulletSkillDesc.buffExtFactor[i].value, SACSVSkillDesc.E_ID_TYPE.Default)
						: now;
				
				if( now < next )
				{
					isUp = true;
					break;
				}
			}

			data	= null;
			if( isAll || (!isAll && isUp) )
			{
				data	= new S_Data();
			}

			if( null != data )
			{
				data.type		= E_TYPE.Buff;
				data.now		= new float[4];
				data.next		= new float[4];
				
				data.name		= Localization.Get(sacsvBulletSkillDesc.buffExtTextID.value);
				data.icon		= sacsvBulletSkillDesc.buffExtFactorIcon.value;
				data.isLevelUp	= isUp;
				
				for( int i = 0 ; i < data.now.Length ; ++i )
				{
					data.now[i]		= SACSVSkillDesc.GetTypeValue(skillDescID, nowLevel, sacsvBulletSkillDesc.buffExtFactor[i].value, factorType);
					data.next[i]	= SACSVSkillDesc.GetTypeValue(skillDescID, nextLevel, sacsvBulletSkillDesc.buffExtFactor[i].value, factorType);
				}
				
				listData.Add(data);
			}
		}

		if( false == string.IsNullOrEmpty(sacsvBulletSkillDesc.summonTextID.value) )
		{
			// Summon values use BulletSummon only when the current skill level has a non-zero
			// bulletID.
			SACSVSkillDesc.E_ID_TYPE	factorType	= (sacsvBulletSkillLevel.bulletID.value == 0) ? SACSVSkillDesc.E_ID_TYPE.Default : SACSVSkillDesc.E_ID_TYPE.BulletSummon;

			data	= null;
			// Summon and costume rows count as raised from the level comparison alone, not from
			// their values.
			if( isAll || (!isAll && nowLevel < nextLevel) )
			{
				data	= new S_Data();
			}

			if( null != data )
			{
				data.type		= E_TYPE.Buff;
				data.now		= new float[4];
				data.next		= new float[4];
				
				data.name		= Localization.Get(sacsvBulletSkillDesc.summonTextID.value);
				data.icon		= sacsvBulletSkillDesc.summonFactorIcon.value;
				data.isLevelUp	= nowLevel < nextLevel ? true : false;
				
				for( int i = 0 ; i < data.now.Length ; ++i )
				{
					data.now[i]		= SACSVSkillDesc.GetTypeValue(skillDescID, nowLevel, sacsvBulletSkillDesc.summonFactoer[i].value, factorType);
					data.next[i]	= SACSVSkillDesc.GetTypeValue(skillDescID, nextLevel, sacsvBulletSkillDesc.summonFactoer[i].value, factorType);
				}
				
				listData.Add(data);
			}
		}

		if( false == string.IsNullOrEmpty(sacsvBulletSkillDesc.costumeTextID.value) )
		{
			data	= null;
			if( isAll || (!isAll && nowLevel < nextLevel) )
			{
				data	= new S_Data();
			}

			if( null != data )
			{
				data.type		= E_TYPE.Buff;
				// Only the first slot holds a value; the level is clamped to at least 1, so level
				// 0 reads level 1 values.
				data.now		= new float[4]{SACSVSkillDesc.GetTypeValue(skillDescID, Mathf.Max(1, nowLevel), sacsvBulletSkillDesc.costumeFactoer.value, SACSVSkillDesc.E_ID_TYPE.Total), 0.0f, 0.0f, 0.0f};
				data.next		= new float[4]{SACSVSkillDesc.GetTypeValue(skillDescID, Mathf.Max(1, nextLevel), sacsvBulletSkillDesc.costumeFactoer.value, SACSVSkillDesc.E_ID_TYPE.Total), 0.0f, 0.0f, 0.0f};
				
				data.name		= Localization.Get(sacsvBulletSkillDesc.costumeTextID.value);
				data.icon		= sacsvBulletSkillDesc.buffFactorIcon.value;
				data.isLevelUp	= nowLevel < nextLevel ? true : false;
				
				listData.Add(data);
			}
		}
		
		if(costumeType)
		{
			SACSVCostumeLevel.S_Data		csvCostumeLevel = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(skillDescID, nowLevel);
			
			// Added whenever the costume level row has next-level text, regardless of isAll; its
			// null arrays make _SetData show it as plain text.
			if( false == string.IsNullOrEmpty(csvCostumeLevel.nextLVDesc.value) )
			{
				data		= new S_Data();
				data.type	= E_TYPE.Buff;
				data.now	= null;
				data.next	= null;
				
				data.name		= Localization.Get(csvCostumeLevel.nextLVDesc.value);
				data.icon		= string.Empty;
				data.isLevelUp	= true;
				
				listData.Add(data);
			}
		}
	}

}
