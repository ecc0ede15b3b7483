/*
 * Holds one parser object for each game data table in a single shared instance and hands those
 * parsers out through properties. The constructor registers every parser with one GCSVManager
 * under a Resources path. Each table property calls Load on that GCSVManager with the same parser
 * object before returning it, so callers receive the parser only after the loader has been asked
 * for it. The constructor and the properties use the same field instances, so the object
 * registered with a path is the one later passed to Load and returned.
 */
using UnityEngine;

/// <summary>
/// 테이블(.csv) 리소스의 이름이 수정되지 않도록 참조하는 매니져. 보안을 강화하기 위해 사용함.
/// </summary>
public class SACSVManager : GSingleton<SACSVManager>
{
    /// <summary>
    /// Registry shared by every table below. The constructor fills it, each property asks it to
    /// load before handing out a parser, and csv exposes it unchanged.
    /// </summary>
    private GCSVManager m_csvManager = new GCSVManager();

    /// <summary>
    /// Each field is created by its initializer before the constructor body runs, so every Add call
    /// below receives a non-null parser. No code in this class reassigns these fields, so each
    /// property always returns the same instance.
    /// </summary>
    private SACSVConfig m_config = new SACSVConfig();
    private SACSVUserLevel m_userLevel = new SACSVUserLevel();
    private SACSVArenaGrade m_arenaGrade = new SACSVArenaGrade();
    private SACSVArenaUnlock m_arenaUnlock = new SACSVArenaUnlock();
    private SACSVWinReward m_winReward = new SACSVWinReward();

    /// <summary>
    /// Box, mail, shop, sound, attendance, AI name, quest, event and voice tables. Each is paired
    /// below with a path made of Data/CSV/ plus its class name.
    /// </summary>
    private SACSVBoxInfo        m_boxInfo = new SACSVBoxInfo();
    private SACSVBoxReward      m_boxReward = new SACSVBoxReward();
    private SACSVMail           m_mail = new SACSVMail();
    private SACSVShop           m_shop = new SACSVShop();
    private SACSVShopPackage    m_shopPackage = new SACSVShopPackage();
    private SACSVPackageSale    m_packageSale = new SACSVPackageSale();
    private SACSVSystemSound    m_systemSound = new SACSVSystemSound();
    private SACSVAttend         m_attend = new SACSVAttend();
    private SACSVAIPlayerName   m_aiPlayerName = new SACSVAIPlayerName();
    private SACSVQuest          m_quest = new SACSVQuest();
    private SACSVEvent          m_event = new SACSVEvent();
    private SACSVCharacterVoice m_characterVoice = new SACSVCharacterVoice();

    // Actor
    private SACSVCharacter      m_character = new SACSVCharacter();
    private SACSVCharacterLevel m_characterLevel = new SACSVCharacterLevel();
    private SACSVCostume        m_costume = new SACSVCostume();
    private SACSVCostumeLevel   m_costumeLevel = new SACSVCostumeLevel();

    private SACSVWeapon         m_weapon = new SACSVWeapon();
    private SACSVWeaponLevel    m_weaponLevel = new SACSVWeaponLevel();

    private SACSVSkill          m_skill = new SACSVSkill();
    private SACSVSkillLevel     m_skillLevel = new SACSVSkillLevel();
    private SACSVSkillDesc      m_skillDesc = new SACSVSkillDesc();

    private SACSVSummon         m_summon = new SACSVSummon();
    private SACSVBullet         m_bullet = new SACSVBullet();
    private SACSVBuff           m_buff = new SACSVBuff();

    // ModeAI
    private SACSVMap             m_map = new SACSVMap();
    private SACSVMonster         m_monster = new SACSVMonster();

    private SACSVEmoticon        m_emoticon = new SACSVEmoticon();

    private SACSVInGameItem      m_inGameItem = new SACSVInGameItem();
    private SACSVInGameItemBox   m_inGameItemBox = new SACSVInGameItemBox();

    /// <summary>
    /// The class name spells Ingame with a lower-case g, unlike the InGame tables beside it, and
    /// its path keeps that same spelling.
    /// </summary>
    private SACSVIngameDefenceObject m_inGameDefenceObject = new SACSVIngameDefenceObject();
        
    private SACSVInGameRespawn   m_inGameRespawn = new SACSVInGameRespawn();

    /// <summary>
    /// The field and its property are spelled blockout, while the class and its path say Blackout.
    /// Callers reach this table through the blockoutReward property.
    /// </summary>
    private SACSVBlackoutReward m_blockoutReward = new SACSVBlackoutReward();

    // Tutorial
    private SACSVTutorial m_tutorial = new SACSVTutorial();
    private SACSVTutorialTerms m_tutorialTerms = new SACSVTutorialTerms();
    /// <summary>
    /// The field and its property use the spelling turorialFunc, while the class and its path say
    /// TutorialFunction.
    /// </summary>
    private SACSVTutorialFunction m_turorialFunc = new SACSVTutorialFunction();
    /// <summary>
    /// 생성자.
    /// </summary>
    public SACSVManager()
    {
        // Every table uses this one directory kind, so changing it here moves all the
        // registrations at once.
        const GCSVManager.E_DIRECTORY DIRECTORY = GCSVManager.E_DIRECTORY.Resources;

        // Each Add pairs a parser instance with a path string that has no file extension. Renaming
        // a parser class does not change its path, because the string is written out by hand.
        // Renaming the resource means editing this string.
        m_csvManager.Add(m_config, "Data/CSV/SACSVConfig", DIRECTORY);
        m_csvManager.Add(m_userLevel, "Data/CSV/SACSVUserLevel", DIRECTORY);
        m_csvManager.Add(m_arenaGrade, "Data/CSV/SACSVArenaGrade", DIRECTORY);
        m_csvManager.Add(m_arenaUnlock, "Data/CSV/SACSVArenaUnlock", DIRECTORY);
        m_csvManager.Add(m_winReward, "Data/CSV/SACSVWinReward", DIRECTORY);
        m_csvManager.Add(m_boxInfo, "Data/CSV/SACSVBoxInfo", DIRECTORY);
        m_csvManager.Add(m_boxReward, "Data/CSV/SACSVBoxReward", DIRECTORY);
        m_csvManager.Add(m_mail, "Data/CSV/SACSVMail", DIRECTORY);
        m_csvManager.Add(m_shop, "Data/CSV/SACSVShop", DIRECTORY);
        m_csvManager.Add(m_shopPackage, "Data/CSV/SACSVShopPackage", DIRECTORY);
        m_csvManager.Add(m_packageSale, "Data/CSV/SACSVPackageSale", DIRECTORY);
        m_csvManager.Add(m_systemSound, "Data/CSV/SACSVSystemSound", DIRECTORY);
        m_csvManager.Add(m_attend, "Data/CSV/SACSVAttend", DIRECTORY);
        m_csvManager.Add(m_aiPlayerName, "Data/CSV/SACSVAIPlayerName", DIRECTORY);
        m_csvManager.Add(m_quest, "Data/CSV/SACSVQuest", DIRECTORY);
        m_csvManager.Add(m_event, "Data/CSV/SACSVEvent", DIRECTORY);
        m_csvManager.Add(m_characterVoice, "Data/CSV/SACSVCharacterVoice", DIRECTORY);

        // The Add calls follow the same grouping as the fields. Nothing in this class looks up
        // tables by the order they were registered.
        m_csvManager.Add(m_character, "Data/CSV/SACSVCharacter", DIRECTORY);
        m_csvManager.Add(m_characterLevel, "Data/CSV/SACSVCharacterLevel", DIRECTORY);
        m_csvManager.Add(m_costume, "Data/CSV/SACSVCostume", DIRECTORY);
        m_csvManager.Add(m_costumeLevel, "Data/CSV/SACSVCostumeLevel", DIRECTORY);

        m_csvManager.Add(m_weapon, "Data/CSV/SACSVWeapon", DIRECTORY);
        m_csvManager.Add(m_weaponLevel, "Data/CSV/SACSVWeaponLevel", DIRECTORY);

        m_csvManager.Add(m_skill, "Data/CSV/SACSVSkill", DIRECTORY);
        m_csvManager.Add(m_skillLevel, "Data/CSV/SACSVSkillLevel", DIRECTORY);
        m_csvManager.Add(m_skillDesc, "Data/CSV/SACSVSkillDesc", DIRECTORY);

        m_csvManager.Add(m_summon, "Data/CSV/SACSVSummon", DIRECTORY);
        m_csvManager.Add(m_bullet, "Data/CSV/SACSVBullet", DIRECTORY);
        m_csvManager.Add(m_buff, "Data/CSV/SACSVBuff", DIRECTORY);

        m_csvManager.Add(m_map, "Data/CSV/SACSVMap", DIRECTORY);
        m_csvManager.Add(m_monster, "Data/CSV/SACSVMonster", DIRECTORY);

        m_csvManager.Add(m_emoticon, "Data/CSV/SACSVEmoticon", DIRECTORY);

        m_csvManager.Add(m_inGameItem, "Data/CSV/SACSVInGameItem", DIRECTORY);
        m_csvManager.Add(m_inGameItemBox, "Data/CSV/SACSVInGameItemBox", DIRECTORY);

        // This path keeps the lower-case g of Ingame, unlike the InGame paths around it.
        m_csvManager.Add(m_inGameDefenceObject, "Data/CSV/SACSVIngameDefenceObject", DIRECTORY);

        m_csvManager.Add(m_inGameRespawn, "Data/CSV/SACSVInGameRespawn", DIRECTORY);

        m_csvManager.Add(m_blockoutReward, "Data/CSV/SACSVBlackoutReward", DIRECTORY);

        // Tutorial
        m_csvManager.Add(m_tutorial, "Data/CSV/SACSVTutorial", DIRECTORY);
        m_csvManager.Add(m_tutorialTerms, "Data/CSV/SACSVTutorialTerms", DIRECTORY);
        // This is the last registration. A new table needs a field, an Add call here and a
        // property below, all using the same instance.
        m_csvManager.Add(m_turorialFunc, "Data/CSV/SACSVTutorialFunction", DIRECTORY);
    }

    /// <summary>
    /// 테이블(.csv)파일 관리 객체.
    /// </summary>
    public GCSVManager csv
    {
        // Returns the registry itself, so callers can work with its registrations or loads
        // directly instead of going through the table properties.
        get { return m_csvManager; }
    }

    /// <summary>
    /// 기본 설정 정보를 불러옴.
    /// </summary>
    public SACSVConfig config
    {
        get
        {
            // Load is called on every access to the property, not just the first one. Whether the
            // file is read again for a parser already seen depends on what GCSVManager.Load does.
            m_csvManager.Load(m_config);
            return m_config;
        }
    }

    /// <summary>
    ///  유저 레벨 정보를 가져옴
    /// </summary>
    public SACSVUserLevel userLevel
    {
        get
        {
            m_csvManager.Load(m_userLevel);
            return m_userLevel;
        }
    }

    /// <summary>
    /// 유저 랭크 정보를 가져옴
    /// </summary>
    public SACSVArenaGrade arenaGrade
    {
        get
        {
            m_csvManager.Load(m_arenaGrade);
            return m_arenaGrade;
        }
    }

    /// <summary>
    /// 유저 콘텐츠 오픈 정보를 가져옴
    /// </summary>
    public SACSVArenaUnlock arenaUnlock
    {
        get
        {
            m_csvManager.Load(m_arenaUnlock);
            return m_arenaUnlock;
        }
    }

    /// <summary>
    /// 승리 보상을 받음
    /// </summary>
    public SACSVWinReward winReward
    {
        get
        {
            m_csvManager.Load(m_winReward);
            return m_winReward;
        }
    }

    /// <summary>
    /// 박스 정보 반환.
    /// </summary>
    public SACSVBoxInfo boxInfo
    {
        get
        {
            m_csvManager.Load(m_boxInfo);
            return m_boxInfo;
        }
    }

    /// <summary>
    /// 박스 보상 정보 반환.
    /// </summary>
    public SACSVBoxReward boxReward
    {
        get
        {
            m_csvManager.Load(m_boxReward);
            return m_boxReward;
        }
    }

    /// <summary>
    /// 우편 정보 정보 반환.
    /// </summary>
    public SACSVMail mail
    {
        get
        {
            m_csvManager.Load(m_mail);
            return m_mail;
        }
    }

    /// <summary>
    /// 상점 정보 정보 반환.
    /// </summary>
    public SACSVShop shop
    {
        get
        {
            m_csvManager.Load(m_shop);
            return m_shop;
        }
    }

    /// <summary>
    /// 상점 패키지 정보 반환.
    /// </summary>
    public SACSVShopPackage shopPackage
    {
        get
        {
            m_csvManager.Load(m_shopPackage);
            return m_shopPackage;
        }
    }

    /// <summary>
    /// 상점 패키지 할인 정보 반환.
    /// </summary>
    public SACSVPackageSale packageSale
    {
        get
        {
            // SACSVPackageSale groups rows by their index column, and its GetData returns the
            // entry at position group - 1 in that list. For this table, the order of rows in the
            // file therefore decides which row a group number reaches.
            m_csvManager.Load(m_packageSale);
            return m_packageSale;
        }
    }

    /// <summary>
    /// 시스템 사운드 정보 반환.
    /// </summary>
    public SACSVSystemSound systemSound
    {
        get
        {
            m_csvManager.Load(m_systemSound);
            return m_systemSound;
        }
    }

    /// <summary>
    /// 출석부 정보 반환.
    /// </summary>
    public SACSVAttend attend
    {
        get
        {
            m_csvManager.Load(m_attend);
            return m_attend;
        }
    }


    /// <summary>
    /// AI 플레이어의 닉네임 정보 반환.
    /// </summary>
    public SACSVAIPlayerName aiPlayerName
    {
        get
        {
            m_csvManager.Load(m_aiPlayerName);
            return m_aiPlayerName;
        }
    }

    /// <summary>
    /// 퀘스트 정보 반환.
    /// </summary>
    public SACSVQuest quest
    {
        get
        {
            m_csvManager.Load(m_quest);
            return m_quest;
        }
    }

    /// <summary>
    /// 이벤트 정보 반환.
    /// </summary>
    public SACSVEvent eventInfo
    {
        // Named eventInfo rather than after the table, because event is a C# keyword and cannot be
        // a plain member name.
        get
        {
            m_csvManager.Load(m_event);
            return m_event;
        }
    }

    /// <summary>
    /// 캐릭터 나레이션 사운드 정보 정보 반환.
    /// </summary>
    public SACSVCharacterVoice characterVoice
    {
        get
        {
            m_csvManager.Load(m_characterVoice);
            return m_characterVoice;
        }
    }

    /// <summary>
    /// 캐릭터 정보 반환.
    /// </summary>
    public SACSVCharacter character
    {
        get
        {
            // SACSVQuest.GetDataRandom goes through this property and the weapon property, so
            // picking a quest target also calls Load on the character and weapon tables.
            m_csvManager.Load(m_character);
            return m_character;
        }
    }

    /// <summary>
    /// 캐릭터 레벨 정보 반환.
    /// </summary>
    public SACSVCharacterLevel characterLevel
    {
        get
        {
            m_csvManager.Load(m_characterLevel);
            return m_characterLevel;
        }
    }

    /// <summary>
    /// 코스튬 정보 반환.
    /// </summary>
    public SACSVCostume costume
    {
        get
        {
            m_csvManager.Load(m_costume);
            return m_costume;
        }
    }

    /// <summary>
    /// 코스튬 레벨 정보 반환.
    /// </summary>
    public SACSVCostumeLevel costumeLevel
    {
        get
        {
            m_csvManager.Load(m_costumeLevel);
            return m_costumeLevel;
        }
    }

    /// <summary>
    /// 무기 정보 반환.
    /// </summary>
    public SACSVWeapon weapon
    {
        get
        {
            // Quest target selection iterates this parser's hashList after this Load call, keeping
            // only weapons at level 1 or higher.
            m_csvManager.Load(m_weapon);
            return m_weapon;
        }
    }

    /// <summary>
    /// 무기 레벨 정보 반환.
    /// </summary>
    public SACSVWeaponLevel weaponLevel
    {
        get
        {
            m_csvManager.Load(m_weaponLevel);
            return m_weaponLevel;
        }
    }

    /// <summary>
    /// 스킬 정보 반환.
    /// </summary>
    public SACSVSkill skill
    {
        get
        {
            m_csvManager.Load(m_skill);
            return m_skill;
        }
    }

    /// <summary>
    /// 스킬 레벨 정보 반환.
    /// </summary>
    public SACSVSkillLevel skillLevel
    {
        get
        {
            m_csvManager.Load(m_skillLevel);
            return m_skillLevel;
        }
    }

    /// <summary>
    /// 스킬 설명 정보 반환.
    /// </summary>
    public SACSVSkillDesc skillDesc
    {
        get
        {
            m_csvManager.Load(m_skillDesc);
            return m_skillDesc;
        }
    }

    /// <summary>
    /// 소환물 정보 반환.
    /// </summary>
    public SACSVSummon summon
    {
        get
        {
            m_csvManager.Load(m_summon);
            return m_summon;
        }
    }

    /// <summary>
    /// 총알 정보 반환.
    /// </summary>
    public SACSVBullet bullet
    {
        get
        {
            m_csvManager.Load(m_bullet);
            return m_bullet;
        }
    }

    /// <summary>
    /// 버프 정보 반환.
    /// </summary>
    public SACSVBuff buff
    {
        get
        {
            m_csvManager.Load(m_buff);
            return m_buff;
        }
    }

    /// <summary>
    /// 맵 정보 반환.
    /// </summary>
    public SACSVMap map
    {
        get
        {
            // SACSVMap starts maxUser at int.MinValue and raises it to the largest max_user value
            // as its callback processes rows. Until that callback has run for at least one row,
            // maxUser stays at int.MinValue.
            m_csvManager.Load(m_map);
            return m_map;
        }
    }

    /// <summary>
    /// AI 정보 반환
    /// </summary>
    public SACSVMonster monster
    {
        get
        {
            m_csvManager.Load(m_monster);
            return m_monster;
        }
    }

    /// <summary>
    /// 이모티콘 정보 반환.
    /// </summary>
    public SACSVEmoticon emoticon
    {
        get
        {
            m_csvManager.Load(m_emoticon);
            return m_emoticon;
        }
    }

    /// <summary>
    /// 게임중 아이템 정보 반환.
    /// </summary>
    public SACSVInGameItem inGameItem
    {
        get
        {
            m_csvManager.Load(m_inGameItem);
            return m_inGameItem;
        }
    }

    /// <summary>
    /// 게임중 아이템 박스 정보 반환.
    /// </summary>
    public SACSVInGameItemBox inGameItemBox
    {
        get
        {
            m_csvManager.Load(m_inGameItemBox);
            return m_inGameItemBox;
        }
    }

    /// <summary>
    /// 인게임 방어_타워 오브젝트 정보 반환.
    /// </summary>
    public SACSVIngameDefenceObject inGameDefenceObject
    {
        get
        {
            m_csvManager.Load(m_inGameDefenceObject);
            return m_inGameDefenceObject;
        }
    }

    /// <summary>
    /// 인게임 리스폰 시간 정보 반환.
    /// </summary>
    public SACSVInGameRespawn inGameRespawn
    {
        get
        {
            m_csvManager.Load(m_inGameRespawn);
            return m_inGameRespawn;
        }
    }

    /// <summary>
    /// 블랙아웃 모드 랜덤 보상 정보 반환
    /// </summary>
    public SACSVBlackoutReward blockoutReward
    {
        get
        {
            m_csvManager.Load(m_blockoutReward);
            return m_blockoutReward;
        }
    }

    /// <summary>
    /// 튜토리얼 정보 반환.
    /// </summary>
    public SACSVTutorial tutorial
    {
        get
        {
            m_csvManager.Load(m_tutorial);
            return m_tutorial;
        }
    }

    /// <summary>
    /// 튜토리얼 약관 정보 반환
    /// </summary>
    public SACSVTutorialTerms tutorialTerms
    {
        get
        {
            m_csvManager.Load(m_tutorialTerms);
            return m_tutorialTerms;
        }
    }

    /// <summary>
    /// 튜토리얼 기능 정보 반환
    /// </summary>
    public SACSVTutorialFunction turorialFunc
    {
        get
        {
            m_csvManager.Load(m_turorialFunc);
            return m_turorialFunc;
        }
    }
}
