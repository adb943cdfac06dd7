/*
 * Loads shared game tuning values from a configuration file and holds all the game's named
 * constants in nested static classes. StartUp reads the general settings file through
 * PersistenceManager, parses it into a list of floats, and copies each entry by fixed position
 * into static fields. Those fields live here and in MagicGiftsManager and SocialManager. Fields
 * that StartUp overwrites are plain static fields, and their initializers serve as defaults until
 * it runs. Values that never change at runtime are declared const; string and path constants give
 * names to files, prefabs, scenes, tags and stored keys.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Constants has only static members and nested static classes, so nothing needs an instance of it.
/// </summary>
public class Constants
{
    //класс для загрузки и хранения общих игровых констант
    public static void StartUp()
    {
        //выбираем данные и парсим в массив значений
        string fileData = AManager<PersistenceManager>.Instance.LoadConfigFile(FileNames.GENERAL_GAME_SETTING_FILENAME);
        // The text returned by LoadConfigFile is parsed as float entries, so whole-number settings
        // are stored as floats and rounded back to int below.
        XMLLoader<float> loader = new XMLLoader<float>();
        // Entries are read purely by position, so the file's order is the contract. Inserting a
        // value at position 5 would shift every later setting into the wrong field. The list must
        // hold at least 34 entries (indexes 0 to 33), or an index throws
        // ArgumentOutOfRangeException partway through. Fields assigned before that point keep
        // their new values and the rest keep their defaults.
        List<float> generalGameStetingsData = loader.LoadFromString(fileData);
        //раскидываем по полям
        Units.PREF_MODIFICATOR = generalGameStetingsData[0];
        Units.WEAK_MODIFICATOR = generalGameStetingsData[1];
        Units.ARMOR_REDUCE_COEF = generalGameStetingsData[2];
        Blocks.MATCH_COEF = generalGameStetingsData[3];
        Blocks.DEFAULT_BLOCK_DAMAGE = generalGameStetingsData[4];
        Spells.SPELL_LIGHT_PERCENTS = generalGameStetingsData[5];
        // Mathf.RoundToInt rounds to the nearest integer, and a value ending in .5 goes to the
        // even integer. A configured 3.6 becomes 4, 4.5 becomes 4 and 5.5 becomes 6.
        Spells.SPELL_LIGHT_COOLDOWN = Mathf.RoundToInt(generalGameStetingsData[6]);
        Spells.SPELL_HEAL_PERCENTS = generalGameStetingsData[7];
        Spells.SPELL_HEAL_COOLDOWN = Mathf.RoundToInt(generalGameStetingsData[8]);
        Spells.SPELL_RESURRECT_PERCENTS = generalGameStetingsData[9];
        Spells.SPELL_RESURRECT_COOLDOWN = Mathf.RoundToInt(generalGameStetingsData[10]);
        // Position 11 goes to Activities.TIME_PER_GEM_IN_MINS and positions 12 to 14 to three
        // Resources rates.
        Activities.TIME_PER_GEM_IN_MINS = generalGameStetingsData[11];
        Resources.PIRIT_TO_GEM = generalGameStetingsData[12];
        Resources.LIQUANUM_TO_GEM = generalGameStetingsData[13];
        Resources.ILMETIN_TO_GEM = generalGameStetingsData[14];
        // This line reads position 20 even though it sits among positions 12 to 14, so assignment
        // order here does not follow file order. Keep the index when moving the line.
        Resources.LIFE_TO_GEM = generalGameStetingsData[20];
        // Within StartUp, UI resolves to Constants.UI and not to PrefabNames.UI, so these writes
        // reach the Limitations length fields.
        UI.Limitations.MIN_NAME_LENGHT = Mathf.RoundToInt(generalGameStetingsData[15]);
        UI.Limitations.MAX_NAME_LENGHT = Mathf.RoundToInt(generalGameStetingsData[16]);
        // AUTH_KEY_LIFETIME_SEC is a float, yet it receives a rounded int, so any fraction in the
        // file is dropped. A configured 59.6 becomes 60 and is stored as 60f.
        Server.AUTH_KEY_LIFETIME_SEC = Mathf.RoundToInt(generalGameStetingsData[17]);
        Battle.BATTLE_FOOD_COST = Mathf.RoundToInt(generalGameStetingsData[18]);
        Battle.EASE_BOT_MATCHES = Mathf.RoundToInt(generalGameStetingsData[19]);
        // Position 21 continues right after position 20, which was consumed above for LIFE_TO_GEM.
        Server.RANGE_TO_SEND_FEEDBACK = Mathf.RoundToInt(generalGameStetingsData[21]);
        // Positions 22 to 25 fill the theme and message length limits. Those fields have no
        // initializer, so they stay at 0 until this runs.
        UI.Limitations.MIN_THEME_LENGHT = Mathf.RoundToInt(generalGameStetingsData[22]);
        UI.Limitations.MAX_THEME_LENGHT = Mathf.RoundToInt(generalGameStetingsData[23]);
        UI.Limitations.MIN_MESSAGE_LENGHT = Mathf.RoundToInt(generalGameStetingsData[24]);
        UI.Limitations.MAX_MESSAGE_LENGHT = Mathf.RoundToInt(generalGameStetingsData[25]);
        // StartUp also writes into static fields of MagicGiftsManager and SocialManager, so
        // loading the file changes state outside Constants too.
        MagicGiftsManager.NUM_HOURS_BEFORE_SEND_RECEIVE_AGAIN = Mathf.RoundToInt(generalGameStetingsData[26]);
        SocialManager.NUM_DIAMONDS_FIRST_LOGIN = Mathf.RoundToInt(generalGameStetingsData[27]);
        SocialManager.NUM_DIAMONDS_FB_LIKE = Mathf.RoundToInt(generalGameStetingsData[28]);
        // Positions 29 to 31 return to Resources after the gap, with the remaining exchange rates.
        Resources.ENERGY_WATER_TO_GEM = generalGameStetingsData[29];
        Resources.SHARDS_OF_CLOCK_TO_GEM = generalGameStetingsData[30];
        Resources.SAGE_LEAVES_TO_GEM = generalGameStetingsData[31];
        // Position 32 belongs to Units even though it is assigned after Resources.
        Units.MAX_ARMOR_ABSORB = generalGameStetingsData[32];
        // Position 33 is the last index read, and it is what sets the 34-entry minimum for the
        // parsed list.
        MagicGiftsManager.MAX_NUM_GIFTS_CAN_RECEIVE_PER_DAY = Mathf.RoundToInt(generalGameStetingsData[33]);
    }

    /// <summary>
    /// Colors are static fields rather than const, because C# allows const only for built-in types
    /// such as numbers and strings, not for a struct like Color.
    /// </summary>
    public static class Colors
    {
        //хранит константы цветов
        public static Color BLUE_BAR = new Color(88f / 255f, 178f / 255f, 221f / 255f);
        /// <summary>
        /// Each channel is written as a 0 to 255 value divided by 255f, giving Unity's 0 to 1
        /// range. GREEN_BAR, for example, works out to about 0.576, 0.847 and 0. The three-argument
        /// Color constructor leaves alpha at 1.
        /// </summary>
        public static Color GREEN_BAR = new Color(147f / 255f, 216f / 255f, 0f / 255f);
        public static Color YELLOW_BAR = new Color(251f / 255f, 207f / 255f, 46f / 255f);
        public static Color RED_BAR = new Color(254f / 255f, 77f / 255f, 27f / 255f);
        public static Color VIOLET_BAR = new Color(237f / 255f, 109f / 255f, 221f / 255f);
        /// <summary>
        /// The overlay set is a separate palette from the bar colours, and none of these are loaded
        /// from the settings file.
        /// </summary>
        public static Color BLUE_OVERLAY = new Color(55f / 255f, 244f / 255f, 246f / 255f);
        public static Color VIOLET_OVERLAY = new Color(249f / 255f, 71f / 255f, 175f / 255f);
        public static Color YELLOW_OVERLAY = new Color(255f / 255f, 229f / 255f, 0f / 255f);
        public static Color RED_OVERLAY = new Color(251f / 255f, 61f / 255f, 61f / 255f);
        public static Color GREEN_OVERLAY = new Color(185f / 255f, 252f / 255f, 32f / 255f);
    }

    /// <summary>
    /// All four Units fields are replaced by StartUp. PREF_MODIFICATOR, WEAK_MODIFICATOR and
    /// ARMOR_REDUCE_COEF come from positions 0 to 2, and MAX_ARMOR_ABSORB from position 32.
    /// </summary>
    public static class Units
    {
        //хранит константы связанные с боевыми юнитами
        public static float PREF_MODIFICATOR = 1.3f;
        public static float WEAK_MODIFICATOR = 0.7f;
        public static float ARMOR_REDUCE_COEF = 0.1f;
        public static float MAX_ARMOR_ABSORB = 0.6f;
    }

    /// <summary>
    /// Constants.UI holds interface numbers, while PrefabNames.UI, a different class of the same
    /// simple name, holds prefab names.
    /// </summary>
    public static class UI
    {
        //хранит константы связанные с интерфейсом
        public const int LOADING_UNITS_PER_FRAME = 10;
        public const int MAX_REPORT_ENTRIES = 30;
        public const int MAX_RATING_ENTRIES = 30;

        /// <summary>
        /// Limitations fields are static rather than const because StartUp assigns all six from
        /// positions 15, 16 and 22 to 25.
        /// </summary>
        public static class Limitations
        {
            public static int MIN_NAME_LENGHT = 3;
            public static int MAX_NAME_LENGHT = 10;
            /// <summary>
            /// Without an initializer an int field starts at 0, so both bounds of each theme and
            /// message pair read 0 before StartUp.
            /// </summary>
            public static int MIN_THEME_LENGHT;
            public static int MAX_THEME_LENGHT;
            public static int MIN_MESSAGE_LENGHT;
            public static int MAX_MESSAGE_LENGHT;
        }
    }

    /// <summary>
    /// LEAGUE_ACTIVITY_ID is fixed text, while TIME_PER_GEM_IN_MINS is replaced from position 11.
    /// </summary>
    public static class Activities
    {
        //хранит константы связанные с активностями
        public const string LEAGUE_ACTIVITY_ID = "_LEAGUE_ACTIVITY_ID_";
        /// <summary>
        /// The integer literal 15 is converted to 15f for this float field.
        /// </summary>
        public static float TIME_PER_GEM_IN_MINS = 15;

    }

    /// <summary>
    /// MATCH_COEF and DEFAULT_BLOCK_DAMAGE come from positions 3 and 4. HINT_DELAY is not in the
    /// file and keeps its initializer.
    /// </summary>
    public static class Blocks
    {
        //хранит константы связанные с блоками
        public static float MATCH_COEF = 0.1f;
        public static float DEFAULT_BLOCK_DAMAGE = 5;
        public static float HINT_DELAY = 5;
    }
    /// <summary>
    /// Each spell has a percent stored as float and a cooldown stored as int. They are paired in
    /// the file as positions 5 and 6, 7 and 8, and 9 and 10.
    /// </summary>
    public static class Spells
    {
        //хранит константы связанные с заклинаниями
        public static float SPELL_LIGHT_PERCENTS = 0.25f;
        public static float SPELL_HEAL_PERCENTS = 0.2f;
        public static float SPELL_RESURRECT_PERCENTS = 0.3f;
        /// <summary>
        /// Cooldowns default to 4. StartUp replaces them with rounded file values, so a configured
        /// 3.6 also gives 4.
        /// </summary>
        public static int SPELL_LIGHT_COOLDOWN = 4;
        public static int SPELL_HEAL_COOLDOWN = 4;
        public static int SPELL_RESURRECT_COOLDOWN = 4;
    }

    /// <summary>
    /// Server mixes const values, fixed when built, with static fields, of which StartUp replaces
    /// only AUTH_KEY_LIFETIME_SEC and RANGE_TO_SEND_FEEDBACK.
    /// </summary>
    public static class Server
    {
        //хранит константы связанные с настойками соединения с серв
		public const string SERVER_API_URL = "https://api.gameserver.example/angor";
        /// <summary>
        /// The name marks the unit as minutes.
        /// </summary>
        public const int MAX_SERVER_LOCAL_TIME_DELTA_MIN = 90;
        /// <summary>
        /// SERVER_DELAY_TIME and AUTH_KEY_LIFETIME_COEF are static fields that StartUp never
        /// assigns, so only code elsewhere could change them from these values.
        /// </summary>
        public static float SERVER_DELAY_TIME = 30;
        public static float AUTH_KEY_LIFETIME_SEC = 60;
        public static float AUTH_KEY_LIFETIME_COEF = 0.95f;
        public static int RANGE_TO_SEND_FEEDBACK = 10;
    }

    /// <summary>
    /// BATTLE_FOOD_COST and EASE_BOT_MATCHES are int fields filled from positions 18 and 19 after
    /// rounding.
    /// </summary>
    public static class Battle
    {
        public static int BATTLE_FOOD_COST = 5;
        public static int EASE_BOT_MATCHES = 3;
        /// <summary>
        /// The medal bounds are const, so the settings file cannot change them.
        /// </summary>
        public const int MIN_MEDALS_REWARD = 1;
        public const int MAX_MEDALS_REWARD = 3;
        /// <summary>
        /// These two entries are text names rather than numbers.
        /// </summary>
        public const string FIGHTS_COUNT = "FightsToday";
        public const string LAST_FIGHT_TIME = "LastFightTime";
    }

    /// <summary>
    /// Inside Constants, the simple name Resources means this nested class and hides
    /// UnityEngine.Resources. Code in this file that needs Unity's asset loader must write
    /// UnityEngine.Resources in full.
    /// </summary>
    public static class Resources
    {
        //хранит константы связанные с ресурсами
        public static float PIRIT_TO_GEM = 0.2f;
        public static float LIQUANUM_TO_GEM = 1.2f;
        public static float ILMETIN_TO_GEM = 11.2f;
        /// <summary>
        /// This default of 10 is replaced from position 20, not from the position after
        /// ILMETIN_TO_GEM.
        /// </summary>
        public static float LIFE_TO_GEM = 10f;
        public static float ENERGY_WATER_TO_GEM = 1.2f;
        public static float SHARDS_OF_CLOCK_TO_GEM = 1.2f;
        public static float SAGE_LEAVES_TO_GEM = 1.2f;
    }

    /// <summary>
    /// MAX_LEVEL is a static field, not const, so it can be reassigned at runtime. Nothing in
    /// StartUp does so.
    /// </summary>
    public static class Achievements
    {
        public static int MAX_LEVEL = 5;
    }

    /// <summary>
    /// These identifiers are static string fields rather than const, so code outside can reassign
    /// them at runtime.
    /// </summary>
    public static class AchievementsStatId
    {
        public static string UNITS_COUNTER = "unitsCounter";
        public static string USING_SPELL_LIGHT_COUNTER = "usingSpellLightCounter";
        public static string USING_SPELL_HEAL_COUNTER = "usingSpellHealCounter";
        public static string USING_SPELL_RESURRECT_COUNTER = "usingSpellResurrectCounter";
        public static string ARENA_FIGHT_COUNTER = "arenaFightCounter";
        public static string ARENA_WINS_COUNTER = "arenaWinsCounter";
        public static string ARENA_WINS_IN_A_ROW_COUNTER = "arenaWinsInARowCounter";
        public static string ARENA_GOLD_COUNTER = "arenaGoldCounter";
        public static string WORLD_POINTS_CAPTURED_COUNTER = "worldPointsCapturedCounter";
        public static string SPHERES_UNPACKED_COUNTER = "spheresUnpackedCounter";
        public static string MEDALS_COUNTER = "medalsCounter";
    }

    /// <summary>
    /// Both names are const strings with no values loaded at runtime.
    /// </summary>
    public static class Analytics
    {
        public const string LAST_LOGIN_LOG_DAY = "LastLoginLogDay";
        public const string REGISTRATION_DATE = "RegistrationDate";
    }

    /// <summary>
    /// Both Bank values are fixed text, and one keeps its original spelling.
    /// </summary>
    public static class Bank
    {
        public const string IN_GAME_PURCHASE_ID = "NotForRealMoney";
        public const string PURCAHSE_ID_WAS_NOT_DELIVERED = "PurchasedIDWichWasNotDelivered";
    }

    /// <summary>
    /// These are bare resource names without extensions, passed around as text.
    /// GENERAL_GAME_SETTING_FILENAME is the one StartUp hands to LoadConfigFile.
    /// </summary>
    public static class FileNames
    {
        public const string PLAYER_TEAM_FILENAME = "PlayerTeam";
        public const string ENEMY_TEAM_FILENAME = "EnemyTeam";
        public const string DROP_RES_FILENAME = "DropResources";
        public const string GENERAL_GAME_SETTING_FILENAME = "GeneralGameSettingsData";
        public const string PVP_BOT_DATA_FILENAME = "PvPBotTypeData";
        public const string PVP_BOT_PROBABILITIES = "PvPBotProbability";
        public const string SHOP_DATA_FILENAME = "ShopEntryData";
        public const string UNIT_DATA_FILENAME = "UnitTypeData";
        public const string ACTIVITY_DATA_FILENAME = "ActivityTypeData";
        public const string DROP_INFO_DATA_FILENAME = "DropInfoData";
        public const string BANK_ENTRY_DATA_FILENAME = "BankEntryData";
        public const string ACHIEVEMENTS_DATA_FILENAME = "AchievementData";
        public const string SALES_DATA_FILENAME = "SalesEntryData";
        public const string QUEST_DIALOG_DATA = "DistrictPointDialogInfo";
        public const string CREATE_MAGIC_DROP_DATA = "CreateMagicDrop";
        public const string MAGIC_PROD_ENTRY_DATA = "MagicProdEntryData";
        public const string CONTRACT_TABLE = "ContractTableData";
        public const string CAMP_INFO_DATA = "CampInfoData";

        /// <summary>
        /// Locale names pair a language prefix with a kind of text. TECH_LOCALE_FILE has no
        /// language prefix.
        /// </summary>
        public const string RU_LOCALE_FILENAME = "ruLocale";
        public const string EN_LOCALE_FILENAME = "enLocale";
        public const string RU_TUTORIAL_LOCALE_FILENAME = "ruTutorialLocale";
        public const string EN_TUTORIAL_LOCALE_FILENAME = "enTutorialLocale";
        public const string TECH_LOCALE_FILE = "techlocale";
        public const string EN_STORY_LOCALE_FILENAME = "enStoryLineLocale";
        public const string RU_STORY_LOCALE_FILENAME = "ruStoryLineLocale";

        /// <summary>
        /// Unlike the names above, this one carries its .txt extension.
        /// </summary>
        public const string EXCEPTIONS_LOG_FILE = "exceptions.txt";
    }

    /// <summary>
    /// Every path ends in a slash, so a prefab name can be appended to it directly.
    /// </summary>
    public static class Paths
    {
        //Хранит пути к префабам
        public const string PREFABS_DIR = "Prefabs/";
        /// <summary>
        /// Const concatenation is resolved when compiled, so BATTLE_VFX_PREFABS_PATH on the next
        /// line comes out as Prefabs/Battle/VFX/.
        /// </summary>
        public const string BATTLE_PREFABS_PATH = PREFABS_DIR + "Battle/";
        public const string BATTLE_VFX_PREFABS_PATH = BATTLE_PREFABS_PATH + "VFX/";
        /// <summary>
        /// UI_PREFABS_PATH is written out in full instead of being built from PREFABS_DIR. Editing
        /// PREFABS_DIR moves the battle and story paths but not this one or the UI paths built from
        /// it.
        /// </summary>
        public const string UI_PREFABS_PATH = "Prefabs/UI/";
        public const string UI_BATTLE_PREF_PATH = UI_PREFABS_PATH + "Battle/";
        public const string UI_REWARD_PREF_PATH = UI_PREFABS_PATH + "Rewards/";
        public const string UI_UNITS_PREF_PATH = UI_PREFABS_PATH + "Units/";
        public const string UI_BANK_PREF_PATH = UI_PREFABS_PATH + "Bank/";
        public const string UI_VILLAGE_PREF_PATH = UI_PREFABS_PATH + "Village/";
        public const string UI_GENERAL_PREF_PATH = UI_PREFABS_PATH + "General/";
        public const string UI_BATTLE_SELECTOR_PREF_PATH = UI_PREFABS_PATH + "BattleSelector/";
        public const string UI_ATTACK_REPORTS_PREF_PATH = UI_PREFABS_PATH + "Attack Reports/";
        public const string UI_CHANGE_SQUAD_PREF_PATH = UI_PREFABS_PATH + "Change squad/";
        public const string UI_PUBLIC_HOUSE_PREF_PATH = UI_PREFABS_PATH + "PublicHouse/";
        public const string UI_INVENTORY_PREF_PATH = UI_PREFABS_PATH + "Inventory/";
        public const string UI_RATING_PREF_PATH = UI_PREFABS_PATH + "Rating/";
        public const string UI_SHOP_PREF_PATH = UI_PREFABS_PATH + "Shop/";
        public const string UI_ADVISOR_PREF_PATH = UI_PREFABS_PATH + "Advisor/";
        public const string UI_USER_PREF_PATH = UI_PREFABS_PATH + "User/";
        public const string UI_RESOURCES_PATH = UI_PREFABS_PATH + "Resources/";
        public const string UI_TUTORIAL_PATH = UI_PREFABS_PATH + "Tutorial/";
        public const string UI_ACHIEVEMENTS_PATH = UI_PREFABS_PATH + "Achievements/";
        public const string UI_MAGIC_PATH = UI_PREFABS_PATH + "Magic/";
        public const string UI_LIFE_PATH = UI_PREFABS_PATH + "Life/";
        public const string UI_FACEBOOK_PATH = UI_PREFABS_PATH + "Facebook/";
        public const string UI_ADS_PATH = UI_PREFABS_PATH + "Ads/";
        public const string UI_SALES_PATH = UI_PREFABS_PATH + "Sales/";
        /// <summary>
        /// STORY_UI_PATH builds on this value, giving Prefabs/StoryLine/UI/.
        /// </summary>
        public const string STORY_PATH = PREFABS_DIR + "StoryLine/";
        public const string STORY_UI_PATH = STORY_PATH + "UI/";
        public const string UI_RATE_APP_PATH = UI_PREFABS_PATH + "RateApp/";
        public const string UI_PVP_PATH = UI_PREFABS_PATH + "Pvp/";
    }

    /// <summary>
    /// Names here contain no folder. The groups are nested classes, so callers write forms like
    /// PrefabNames.UI.BANK_PANEL.
    /// </summary>
    public static class PrefabNames
    {
        //хранит имена префабов
        public static class Block
        {
            public const string BLOCK_PREFAB = "BlockPrefab";
            public const string CELL_BG_PREFAB = "CellBGPrefab";
            public const string BATTLE_BG_PREFAB = "BattleBGPrefab";
        }

        /// <summary>
        /// PrefabNames.StoryLine is separate from Constants.StoryLine further down. Inside
        /// PrefabNames the simple name StoryLine means this one.
        /// </summary>
        public static class StoryLine
        {
            public const string QUEST_MAP_POINT = "DistrictQuestPoint";
            public const string CAMP_MAP_POINT = "DistrictCampPoint";
            public const string PRODUCTION_MAP_POINT = "DistrictProductionPoint";

            public const string RESOURCE_WITH_COUNT = "ResourceWithCount";
            public const string BUBBLE              = "UIBubble";
        }

        /// <summary>
        /// Inside PrefabNames, UI means this nested class and hides Constants.UI.
        /// </summary>
        public static class UI
        {
            public const string REWARDS_PANEL = "ShopEntryRewards";
            public const string RES_CONTAINER = "ResourceContainer";
            /// <summary>
            /// PUB_PANEL and PUBLIC_HOUSE_PANEL hold the same text, so changing one alone makes
            /// them name different prefabs.
            /// </summary>
            public const string PUB_PANEL = "PublicHousePanel";
            public const string TRAINING_PANEL = "TrainingPanel";
            public const string BANK_PANEL = "BankPanel";
            public const string MAIN_INFO_PANEL = "MainInfoPanel";
            public const string MAIN_INFO_PANEL_TRANSPARENT = "MainInfoPanelTransparent";
            public const string GENERAL_BACKGROUND = "BackgroundSubMenu";
            /// <summary>
            /// CHANGE_TEAM_PANEL holds the same text as CHANGE_SQUAD_PANEL below, so both must
            /// change together to stay aligned.
            /// </summary>
            public const string CHANGE_TEAM_PANEL = "ChangeTeamPanel";
            public const string SEARCH_ENEMY_PANEL = "GeneralEnemySearcher";
            public const string MAIN_MODAL_PANEL = "GeneralModalPanel";
            public const string ENEMY_UNIT_PANEL = "EnemyUnitPanel";
            public const string PLAYER_UNIT_PANEL = "PlayerUnitPanel";
            public const string SPELL_PANEL = "SpellPanel";
            public const string SPELL_BTN = "SpellButtonPrefab";
            public const string UNIT_BATTLE_VIEW = "UnitBattleView";
            public const string UNIT_BTN = "UnitBtn";
            public const string BANK_ENTRY = "BankEntry";
            public const string END_BATTLE_PANEL = "EndBattlePanel";
            public const string MESSAGE_PANEL = "MessagePanel";
            public const string ATTACK_REPORT_PANEL = "AttackReportsPanel";
            public const string CHANGE_SQUAD_PANEL = "ChangeTeamPanel";
            public const string PUBLIC_HOUSE_PANEL = "PublicHousePanel";
            public const string INVENTORY_PANEL = "InventoryPanelExt";
            public const string RATING_PANEL = "RatingPanel";
            public const string SHOP_PANEL = "ShopPanelExt";
            public const string ADVISOR_PANEL = "AdvisorPanelExt";
            public const string HIRE_UNIT_FULL_INFO_PANEL = "HireUnitFullInfoPanel";
            public const string HIRE_RANKS_INFO_PANEL = "HireRanksInfoPanel";
            public const string PLAYER_UNIT_FULL_INFOPANEL = "PlayerUnitFullInfoPanel";
            public const string PLAYER_SHORT_VIEW = "PlayerShortView";
            public const string TEAM_INFO_CONTENT_PANEL = "TeamInfoContentPanel";
            public const string OPEN_PUBLIC_HOUSE_BUTTON = "OpenPublicHouseButton";
            public const string BATTLE_REWARD_VIEW_PREFAB = "BattleRewardViewPrefab";
            public const string LOADER_PREFAB = "LoaderPrefab";
            public const string ERROR_TEXT = "ErrorText";
            public const string WELCOME_CONTENT_PANEL = "WelcomeContentPanel";
            public const string SPENDING_RESOURCE_BUTTON = "SpendingResourceButton";
            public const string ACCELERATE_CURRENT_UNIT_MODAL_CONTENT = "AccelerateCurrentUnitModalContent";
            public const string ACCELERATE_OTHER_UNIT_MODAL_CONTENT = "AccelerateOtherUnitModalContent";
            public const string CONFIRM_DIAMOND_SPENDING_CONTENT = "SpendDiamondsContent";
            public const string MISSING_RESOURCES_MODAL_CONTENT = "MissingResources";
            public const string TRAINING_DONE_CONTENT = "TrainingDoneContent";
            public const string RESOURCE_CONTAINER_INFO = "ResourceContainerInfo";
            public const string BATTLE_HELP = "BattleHelp";
            public const string BUY_RES_FROM_BANK_INFO = "BuyResFromBankInfo";
            public const string TECH_WORK = "TechWorkContent";
            public const string SETTINGS_PANEL = "SettingsPanel";
            public const string CHOOSE_LANGUAGE_PANEL = "ChooseLanguagePanel";
            public const string FEEDBACK_PANEL = "FeedbackPanel";
            public const string TUTORIAL_DIALOG_PANEL = "DialogPanel";
            public const string TUTORIAL_HINT_PANEL = "HintPanel";
            public const string STEP_DEBUG_PANEL = "StepDebug";
            public const string ATTACK_BUTTON = "AttackButton";
            public const string ACHIEVEMENTS_PANEL = "AchievementsPanel";
            public const string ACHIEVEMENTS_ENTRY = "AchievementsEntry";
            public const string ACHIEVEMENT_CONGRATS_PANEL = "AchievementCongratsContentPanel";
            public const string MAGIC_CREATE_PANEL = "CreateMagicPanel";
            public const string MISSING_LIFE_CONTENT = "MissingLifeContent";
            public const string LEAGUES_INFO_CONTENT = "LeaguesInfoContent";
            public const string TO_NEXT_LEAGUE_CONTENT = "ToNextLeague";
            public const string DAILY_LEAGUE_REWARDS_CONTENT = "DailyLeagueRewards";
            public const string FACEBOOK_BUTTON = "FacebookButton";
            public const string RATE_APP_CONTENT = "RateAppContent";
            public const string FACEBOOK_ASK_LIKE_CONTENT = "AskFBLikeContent";
            public const string FACEBOOK_ASK_LIKE_BUTTON = "AskFBLikeButton";
            public const string FACEBOOK_LOGIN_WITH_REWARD_CONTENT = "FBLoginWithRewardContent";
            public const string FACEBOOK_LOGIN_WITH_REWARD_BUTTON = "FBLoginWithRewardButton";
            public const string VIDEO_BOOST_CONTENT = "VideoBoostContent";
            public const string VIDEO_BUTTON = "VideoButton";
            public const string VIDEO_RESOURCE_CONTENT = "VideoResourceContent";
            public const string VIDEO_LIFE_CONTENT = "VideoLifeContent";
            public const string CHEST_INFO_CONTENT = "ChestInfoContent";
            public const string WAIT_LOCKER = "WaitLocker";
            public const string VILLAGE_BACKGROUND = "Village";
            public const string VILLAGE_COVER_UI = "CoverUI";
            public const string SALES_MODAL_CONTENT = "SalesModalContent";
            public const string RECEIVE_MAGIC_GIFT_CONTENT_PANEL = "ReceiveMagicGiftContentPanel";
            public const string MAGIC_GIFT_ITEM = "MagicGiftItem";
            public const string SEND_MAGIC_REACH_LIMIT_PANEL = "SendMagicReachLimitPanel";
            public const string CANT_CREATE_MAGIC_CONTENT_PANEL = "CantCreateMagicContentPanel";
            public const string QUEST_REWARD_CONTENT = "QuestRewardsContent";
            public const string DISTRICT_MAP = "DistrictMap";
            public const string DISTRICT_POINT_PANEL = "DistrictPointPanel";
            public const string BUY_LIFES_MODAL_CONTENT = "BuyLifesModalContent";
            public const string QUEST_DIALOG_PANEL = "QuestDialogPanel";
            public const string MIGRATION_DIALOG_PANEL = "MigrationDialogPanel";
            public const string PVP_PANEL = "PvpPanel";
            public const string PVP_UNIT_VIEW = "UnitView";
            public const string MISSING_MAGIC_RESOURCES = "MissingMagicResources";

            public const string RESOURCE_INDICATION_VFX_SCREEN_SPACE = "ResourceIndicationVFXScreenSpace";
        }

        /// <summary>
        /// These names pair with Paths.BATTLE_VFX_PREFABS_PATH only by convention, since no code
        /// here joins them.
        /// </summary>
        public static class VFX
        {
            public const string BLOW_VFX_PREFAB = "BlowVFXPrefab";
            public const string SPELL_VFX_PREFAB = "SpellVFXPrefab";
            public const string SOUL_VFX_PREFAB = "SoulVFXPrefab";
            public const string INDICATION_VFX_PREFAB = "DamageIndicationVFX";
            public const string MANACOUNTER_VFX_PREFAB = "ManaCounterVFX";
            public const string THE_END_VFX_PREFAB = "TheEndVFXPrefab";
            public const string ATTACK_GRAY_VFX_PREFAB="GreyAttackVFXPrefab";
            public const string MANA_GRAY_VFX_PREFAB="GreyManaVFXPrefab";
            public const string VSP_GRAY_VFX_PREFAB="GreyVspVFXPrefab";
            public const string CHARGE_GRAY_VFX_PREFAB="GreyChargeVFXPrefab";
        }
    }

    /// <summary>
    /// These are stored-key names plus a file extension. Because they are const, assemblies built
    /// against them keep the old text until rebuilt.
    /// </summary>
    public static class Prefs
    {
        public const string USER_ID_KEY = "UserId";
        public const string ENEMY_ID_KEY = "EnemyId";
        public const string LAST_ONLINE_KEY = "LastOnlineTime";
        public const string BOUGHT_SALES_KEY = "BoughtSales";
        public const string START_DAY_KEY = "StartDayTime";
        public const string LAST_FEEDBACK_SENDING = "LastFeedbackSending";
        public const string LAST_FEEDBACK_EMAIL = "LastFeedbackEmail";
        public const string GOOGLE_PLAY_GAME_ID = "GPGameID";
        public const string FACEBOOK_USER_ID = "FBUserID";
        public const string MUSIC = "Music";
        public const string SOUND = "Sound";
        public const string LANGUAGE = "Language";
        public const string TUTORIAL_IS_DONE = "TutorialIsDone";
        /// <summary>
        /// Unlike the other entries this is an extension, and it includes the leading dot.
        /// </summary>
        public const string GAME_FILE_EXTENSION = ".angoria";
        public const string MAGIC_GIFT_SEND_INFO = "magicGiftSendInfo";
        public const string MAGIC_GIFT_RECEIVE_INFO = "magicGiftReceiveInfo";
        public const string IS_FB_LOGGEDIN_BEGORE="IsFBLoggedInBefore";
        public const string IS_FB_LIKED="IsFBLiked";
        public const string IS_APP_RATED="IsAppRated";
    }

    /// <summary>
    /// Each value names a quest data source by text.
    /// </summary>
    public static class Quest
    {
        public const string HARM_QUESTS_DATA = "WinBattleQuestData";
        public const string DESTROY_GEM_DATA = "Match3QuestData";
        public const string HAS_UNIT_DATA = "HasUnitQuestData";
        public const string PAY_RES_DATA = "PayResQuestData";
        public const string SAVE_UNIT_DATA = "SaveUnitQuestData";
        public const string TIME_DATA = "TimeQuestData";
    }

    /// <summary>
    /// Scene names are plain strings that must match scene names elsewhere by exact text.
    /// </summary>
    public static class SceneName
    {
        public const string TEST_BATTLE = "BotVSBotBattle";
        public const string VILLAGE = "VillageScene";
        public const string BATTLE = "BattleScene";
        public const string LOAD = "LoadScene";
        public const string RESTART = "RestartScene";
        public const string STORY_LINE = "StoryLineScene";
        public const string METIS_D = "DistrictMetisScene";
        public const string SCENE_LOADER = "SceneLoaderScene";

    }
    /// <summary>
    /// The drop counts are a minimum and maximum pair of 2 and 4, fixed when built.
    /// </summary>
    public static class Shop
    {
        public const int MIN_DROP_COUNT = 2;
        public const int MAX_DROP_COUNT = 4;
        public const int COUNT_ENTRIES_TO_ADD_EXTRA_MAGIC = 10;
    }

    /// <summary>
    /// Constants.StoryLine holds a data file name and a stored-key name, unlike
    /// PrefabNames.StoryLine.
    /// </summary>
    public static class StoryLine
    {
        public const string STORY_LINE_DATA_FILE = "StoryLineWorldData";
        
        public const string LAST_STORY_PLACE = "LastStoryPlace";
    }

    /// <summary>
    /// Tag strings are compared by exact text, so spelling and case matter.
    /// </summary>
    public static class Tags
    {
        public const string LOADER_TAG = "Loader";
        public const string OVERLAY_CANVAS = "OverlayCanvas";
        public const string SECOND_OVERLAY_CANVAS = "SecondOverlayCanvas";
        public const string CAMERA_CANVAS = "CameraCanvas";
        public const string DEFENCE_COUNT = "DefenceCount";
        public const string NEW_ACHIEVEMENTS_COUNT = "NewAchievementsCount";
        public const string FREE_SHOP_ENTRY = "FreeShopEntry";
        public const string CREATE_MAGIC_COUNT = "CreateMagicCount";
        public const string BATTLE_SFX = "BattleSFX";
        public const string BC_MASK = "BoardControllerMask";
        public const string PLAYER_BOT = "PlayerBot";
        public const string WORLD_CANVAS = "WorldCanvas";
        /// <summary>
        /// This has the same text as PrefabNames.UI.DISTRICT_MAP but lives in a different class, so
        /// each can change without affecting the other.
        /// </summary>
        public const string DISTRICT_MAP = "DistrictMap";
    }
}
