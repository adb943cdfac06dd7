/*
 * Hands out game assets loaded from Resources: prefab getters return the stored prefab asset for
 * the caller to instantiate, and sprite getters build a path from a folder and an enum name or a
 * given name. Every prefab getter passes its path through Load, and every sprite getter through
 * LoadSprite, so a missing asset shows up as a null result rather than an exception. League
 * sprites take their number from the league's position in LeagueManager's Leagues list, so that
 * list's order decides which icon each league shows.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// Prefabs and sprites from Resources. Prefab paths are Constants.Paths folders plus
/// Constants.PrefabNames; sprites load from Resources/Sprites by name.
/// </summary>
public class AngoriaAssetsStore : AManager<AngoriaAssetsStore> {
	/// <summary>
	/// Resources paths are relative to a Resources folder and have no file extension; this prefix
	/// is put in front of every sprite path, e.g. GetUnitClassSprite gives "Sprites/Units/Classes/"
	/// plus the unit type name.
	/// </summary>
	private const string SPRITES_PATH = "Sprites/";

	/// <summary>
	/// DDOnLoad.Add runs before base.Init, the same order AdsController, AudioSystem and BankClerk
	/// use.
	/// </summary>
	protected override void Init() {
		DDOnLoad.Add(gameObject);
		base.Init();
	}

	/// <summary>
	/// The prefab itself, not an instance; null when there is none at the path.
	/// </summary>
	public GameObject Load(string path) {
		// Resources.Load<GameObject> also gives null when the asset at the path is not a
		// GameObject; since each prefab getter below returns this value as is, callers must handle
		// null.
		return Resources.Load<GameObject>(path);
	}

	/// <summary>
	/// The component of a new instance of the prefab at path.
	/// </summary>
	public T LoadUIComponent<T>(string path) where T : Component {
		// A missing prefab makes Instantiate fail on the null original; a prefab without a T
		// component gives null here, while the new instance still stays in the scene.
		GameObject instance = Instantiate(Load(path));
		return instance.GetComponent<T>();
	}

	/// <summary>
	/// The sprite with this name, or null (also for a null array).
	/// </summary>
	public Sprite FindSprite(Sprite[] sprites, string spriteName) {
		if (sprites == null) {
			return null;
		}
		// The names are compared exactly and case-sensitively, null entries are skipped, and with
		// duplicate names the earliest sprite in the array is returned.
		return sprites.FirstOrDefault(sprite => sprite != null && sprite.name == spriteName);
	}

	private Sprite LoadSprite(string path) {
		// Gives null when no sprite is found at the path; every sprite getter below returns that
		// value unchanged.
		return Resources.Load<Sprite>(SPRITES_PATH + path);
	}

	public Sprite GetResSpriteByType(ResourceType type) {
		// The enum value's name is the file name, e.g. ResourceType.SPELL_HEAL loads
		// "Sprites/Resources/SPELL_HEAL", so renaming an enum member requires renaming its sprite
		// too.
		return LoadSprite("Resources/" + type);
	}

	public Sprite GetInventoryResourceIcon(ResourceType type) {
		// Same naming by type as GetResSpriteByType, but in the Inventory folder, so one resource
		// type can have a different sprite in each folder.
		return LoadSprite("Inventory/" + type);
	}

	public Sprite GetPossibleDropResourceSprite(ResourceType type) {
		return LoadSprite("PossibleDrop/" + type);
	}

	/// <summary>
	/// Leagues_icon_01 for the first league, Leagues_icon_02 for the second, and so on.
	/// </summary>
	public Sprite GetLeagueIconSprite(LeagueEntryData league) {
		// The first league has index 0 in the list, which gives 1 and "Leagues/Leagues_icon_01";
		// the number is appended after a fixed "0" and is not padded.
		return LoadSprite("Leagues/Leagues_icon_0" + LeagueNumber(league));
	}

	public Sprite GetLeaguePlaceholderSprite(LeagueEntryData league) {
		// Uses the same numbering as the icon, so a league's icon and its placeholder always come
		// from the same position in the list.
		return LoadSprite("Leagues/Leagues_placeholder_0" + LeagueNumber(league));
	}

	private int LeagueNumber(LeagueEntryData league) {
		// IndexOf compares with the list's equality, so the argument has to be an entry of the
		// Leagues list; a league not found gives -1 + 1 = 0.
		return AManager<LeagueManager>.Instance.Leagues.IndexOf(league) + 1;
	}

	public Sprite GetUnitAvatarByName(string iconSpriteName) {
		// The name is used as given, with no suffix, unlike the big avatars below.
		return LoadSprite("Units/Avatars/" + iconSpriteName);
	}

	/// <summary>
	/// A unit that cannot be hired yet shows the locked variant of its avatar.
	/// </summary>
	public Sprite GetHireUnitBigAvatar(string iconSpriteName, bool available) {
		// For example, the name "archer" loads "Units/BigAvatars/archer" when available is true
		// and "Units/BigAvatars/archer_locked" when it is false, so both files must exist for each
		// unit.
		return LoadSprite("Units/BigAvatars/" + iconSpriteName + (available ? "" : "_locked"));
	}

	public Sprite GetHireUnitBackground(UnitType type) {
		// Background and class sprites are named after the UnitType value, so both folders need
		// one file for each unit type.
		return LoadSprite("Units/Backgrounds/" + type);
	}

	public Sprite GetUnitClassSprite(UnitType type) {
		return LoadSprite("Units/Classes/" + type);
	}

	public Sprite GetPvpRankUnitSprite(Txt rankString) {
		// String concatenation turns the rank value into text, so the file name is whatever text
		// Txt produces.
		return LoadSprite("Units/Ranks/" + rankString);
	}

	/// <summary>
	/// From here on, each getter only joins a Constants.Paths folder with a Constants.PrefabNames
	/// entry; moving a prefab to another Resources folder means changing the folder constant used
	/// here too.
	/// </summary>
	public GameObject AccelerateAnotherUnitModalContent() {
		return Load(Constants.Paths.UI_UNITS_PREF_PATH + Constants.PrefabNames.UI.ACCELERATE_OTHER_UNIT_MODAL_CONTENT);
	}

	public GameObject AccelerateCurrentUnitModalContent() {
		return Load(Constants.Paths.UI_UNITS_PREF_PATH + Constants.PrefabNames.UI.ACCELERATE_CURRENT_UNIT_MODAL_CONTENT);
	}

	public GameObject BuyLifesModalContent() {
		return Load(Constants.Paths.UI_LIFE_PATH + Constants.PrefabNames.UI.BUY_LIFES_MODAL_CONTENT);
	}

	/// <summary>
	/// The general UI folder also holds the settings, feedback, tech works, migration, message,
	/// error text and main modal prefabs.
	/// </summary>
	public GameObject ChooseLanguagePanel() {
		return Load(Constants.Paths.UI_GENERAL_PREF_PATH + Constants.PrefabNames.UI.CHOOSE_LANGUAGE_PANEL);
	}

	public GameObject ConfirmDiamondsSpendingContent() {
		return Load(Constants.Paths.UI_GENERAL_PREF_PATH + Constants.PrefabNames.UI.CONFIRM_DIAMOND_SPENDING_CONTENT);
	}

	public GameObject FeedbackPanel() {
		return Load(Constants.Paths.UI_GENERAL_PREF_PATH + Constants.PrefabNames.UI.FEEDBACK_PANEL);
	}

	public GameObject SettingsContent() {
		return Load(Constants.Paths.UI_GENERAL_PREF_PATH + Constants.PrefabNames.UI.SETTINGS_PANEL);
	}

	public GameObject TechWorksModalContent() {
		return Load(Constants.Paths.UI_GENERAL_PREF_PATH + Constants.PrefabNames.UI.TECH_WORK);
	}

	public GameObject MigrationModalContent() {
		return Load(Constants.Paths.UI_GENERAL_PREF_PATH + Constants.PrefabNames.UI.MIGRATION_DIALOG_PANEL);
	}

	public GameObject GetAchievementCongratsPanel() {
		return Load(Constants.Paths.UI_ACHIEVEMENTS_PATH + Constants.PrefabNames.UI.ACHIEVEMENT_CONGRATS_PANEL);
	}

	public GameObject GetAskFbLikeButton() {
		return Load(Constants.Paths.UI_FACEBOOK_PATH + Constants.PrefabNames.UI.FACEBOOK_ASK_LIKE_BUTTON);
	}

	public GameObject GetAskFbLikeContent() {
		return Load(Constants.Paths.UI_FACEBOOK_PATH + Constants.PrefabNames.UI.FACEBOOK_ASK_LIKE_CONTENT);
	}

	public GameObject GetBattleHelp() {
		return Load(Constants.Paths.UI_BATTLE_PREF_PATH + Constants.PrefabNames.UI.BATTLE_HELP);
	}

	public GameObject GetBattleRewardViewPrefab() {
		return Load(Constants.Paths.UI_BATTLE_PREF_PATH + Constants.PrefabNames.UI.BATTLE_REWARD_VIEW_PREFAB);
	}

	public GameObject GetBlockPrefab() {
		// Battle board pieces come from the battle prefab folder and the Block names group, not
		// from the UI folders the other getters use.
		return Load(Constants.Paths.BATTLE_PREFABS_PATH + Constants.PrefabNames.Block.BLOCK_PREFAB);
	}

	public GameObject GetCellBgPrefab() {
		return Load(Constants.Paths.BATTLE_PREFABS_PATH + Constants.PrefabNames.Block.CELL_BG_PREFAB);
	}

	public GameObject GetBuyResFromBankInfo() {
		return Load(Constants.Paths.UI_BANK_PREF_PATH + Constants.PrefabNames.UI.BUY_RES_FROM_BANK_INFO);
	}

	public GameObject GetCantCreateMagicContent() {
		return Load(Constants.Paths.UI_MAGIC_PATH + Constants.PrefabNames.UI.CANT_CREATE_MAGIC_CONTENT_PANEL);
	}

	public GameObject GetChestInfo() {
		// The chest info content comes from the ads folder, the same folder as the video boost,
		// video button, video life and video resource prefabs.
		return Load(Constants.Paths.UI_ADS_PATH + Constants.PrefabNames.UI.CHEST_INFO_CONTENT);
	}

	public GameObject GetDailyLeagueRewardsPrefab() {
		return Load(Constants.Paths.UI_RATING_PREF_PATH + Constants.PrefabNames.UI.DAILY_LEAGUE_REWARDS_CONTENT);
	}

	public GameObject GetErrorText() {
		return Load(Constants.Paths.UI_GENERAL_PREF_PATH + Constants.PrefabNames.UI.ERROR_TEXT);
	}

	public GameObject GetFacebookButtonPrefab() {
		return Load(Constants.Paths.UI_FACEBOOK_PATH + Constants.PrefabNames.UI.FACEBOOK_BUTTON);
	}

	public GameObject GetFacebookLoginWithRewardButton() {
		return Load(Constants.Paths.UI_FACEBOOK_PATH + Constants.PrefabNames.UI.FACEBOOK_LOGIN_WITH_REWARD_BUTTON);
	}

	public GameObject GetFacebookLoginWithRewardContent() {
		return Load(Constants.Paths.UI_FACEBOOK_PATH + Constants.PrefabNames.UI.FACEBOOK_LOGIN_WITH_REWARD_CONTENT);
	}

	public GameObject GetHintPanel() {
		return Load(Constants.Paths.UI_TUTORIAL_PATH + Constants.PrefabNames.UI.TUTORIAL_HINT_PANEL);
	}

	public GameObject GetHireOpenButton() {
		return Load(Constants.Paths.UI_PUBLIC_HOUSE_PREF_PATH + Constants.PrefabNames.UI.OPEN_PUBLIC_HOUSE_BUTTON);
	}

	public GameObject GetHireRanksInfoPrefab() {
		return Load(Constants.Paths.UI_PUBLIC_HOUSE_PREF_PATH + Constants.PrefabNames.UI.HIRE_RANKS_INFO_PANEL);
	}

	public GameObject GetHireUnitInfoPrefab() {
		return Load(Constants.Paths.UI_PUBLIC_HOUSE_PREF_PATH + Constants.PrefabNames.UI.HIRE_UNIT_FULL_INFO_PANEL);
	}

	public GameObject GetLeaguesInfoPrefab() {
		return Load(Constants.Paths.UI_RATING_PREF_PATH + Constants.PrefabNames.UI.LEAGUES_INFO_CONTENT);
	}

	public GameObject GetMessagePrefab() {
		return Load(Constants.Paths.UI_GENERAL_PREF_PATH + Constants.PrefabNames.UI.MESSAGE_PANEL);
	}

	public GameObject GetMissingLife() {
		return Load(Constants.Paths.UI_LIFE_PATH + Constants.PrefabNames.UI.MISSING_LIFE_CONTENT);
	}

	public GameObject GetMissingMagicResources() {
		return Load(Constants.Paths.UI_MAGIC_PATH + Constants.PrefabNames.UI.MISSING_MAGIC_RESOURCES);
	}

	public GameObject GetMissingResources() {
		return Load(Constants.Paths.UI_RESOURCES_PATH + Constants.PrefabNames.UI.MISSING_RESOURCES_MODAL_CONTENT);
	}

	public GameObject GetModalPanel() {
		return Load(Constants.Paths.UI_GENERAL_PREF_PATH + Constants.PrefabNames.UI.MAIN_MODAL_PANEL);
	}

	public GameObject GetQuestDialogPanel() {
		// The quest dialog and quest reward prefabs both come from the story UI folder.
		return Load(Constants.Paths.STORY_UI_PATH + Constants.PrefabNames.UI.QUEST_DIALOG_PANEL);
	}

	public GameObject GetQuestRewardPrefab() {
		return Load(Constants.Paths.STORY_UI_PATH + Constants.PrefabNames.UI.QUEST_REWARD_CONTENT);
	}

	public GameObject GetRateAppContentPrefab() {
		return Load(Constants.Paths.UI_RATE_APP_PATH + Constants.PrefabNames.UI.RATE_APP_CONTENT);
	}

	public GameObject GetResourceContainer() {
		return Load(Constants.Paths.UI_REWARD_PREF_PATH + Constants.PrefabNames.UI.RES_CONTAINER);
	}

	public GameObject GetResourceContainerInfo() {
		return Load(Constants.Paths.UI_RESOURCES_PATH + Constants.PrefabNames.UI.RESOURCE_CONTAINER_INFO);
	}

	public GameObject GetResourceIndicationVfxScreenSpace() {
		return Load(Constants.Paths.UI_RESOURCES_PATH + Constants.PrefabNames.UI.RESOURCE_INDICATION_VFX_SCREEN_SPACE);
	}

	public GameObject GetRewardPrefab() {
		return Load(Constants.Paths.UI_REWARD_PREF_PATH + Constants.PrefabNames.UI.REWARDS_PANEL);
	}

	public GameObject GetSalesModalPrefab() {
		return Load(Constants.Paths.UI_SALES_PATH + Constants.PrefabNames.UI.SALES_MODAL_CONTENT);
	}

	public GameObject GetSendMagicReachLimitPanel() {
		return Load(Constants.Paths.UI_MAGIC_PATH + Constants.PrefabNames.UI.SEND_MAGIC_REACH_LIMIT_PANEL);
	}

	public GameObject GetSpendingResourceButton() {
		return Load(Constants.Paths.UI_RESOURCES_PATH + Constants.PrefabNames.UI.SPENDING_RESOURCE_BUTTON);
	}

	public GameObject GetStepDebugPanel() {
		// The step debug panel is kept in the tutorial folder, next to the hint and tutorial
		// dialog panels.
		return Load(Constants.Paths.UI_TUTORIAL_PATH + Constants.PrefabNames.UI.STEP_DEBUG_PANEL);
	}

	public GameObject GetTeamInfoContentPrefab() {
		return Load(Constants.Paths.UI_USER_PREF_PATH + Constants.PrefabNames.UI.TEAM_INFO_CONTENT_PANEL);
	}

	public GameObject GetToNextLeaguePrefab() {
		return Load(Constants.Paths.UI_RATING_PREF_PATH + Constants.PrefabNames.UI.TO_NEXT_LEAGUE_CONTENT);
	}

	public GameObject GetTrainingDoneContent() {
		return Load(Constants.Paths.UI_UNITS_PREF_PATH + Constants.PrefabNames.UI.TRAINING_DONE_CONTENT);
	}

	public GameObject GetTutorialDialogPanel() {
		return Load(Constants.Paths.UI_TUTORIAL_PATH + Constants.PrefabNames.UI.TUTORIAL_DIALOG_PANEL);
	}

	public GameObject GetUnitInfoPrefab() {
		return Load(Constants.Paths.UI_UNITS_PREF_PATH + Constants.PrefabNames.UI.PLAYER_UNIT_FULL_INFOPANEL);
	}

	public GameObject GetUserShortInfo() {
		return Load(Constants.Paths.UI_USER_PREF_PATH + Constants.PrefabNames.UI.PLAYER_SHORT_VIEW);
	}

	public GameObject GetVideoBoost() {
		return Load(Constants.Paths.UI_ADS_PATH + Constants.PrefabNames.UI.VIDEO_BOOST_CONTENT);
	}

	public GameObject GetVideoButton() {
		return Load(Constants.Paths.UI_ADS_PATH + Constants.PrefabNames.UI.VIDEO_BUTTON);
	}

	public GameObject GetVideoLifeContent() {
		return Load(Constants.Paths.UI_ADS_PATH + Constants.PrefabNames.UI.VIDEO_LIFE_CONTENT);
	}

	public GameObject GetVideoResource() {
		return Load(Constants.Paths.UI_ADS_PATH + Constants.PrefabNames.UI.VIDEO_RESOURCE_CONTENT);
	}

	public GameObject GetWelcomeContentPanel() {
		// The welcome panel comes from the user folder, like the team info and short player view
		// prefabs.
		return Load(Constants.Paths.UI_USER_PREF_PATH + Constants.PrefabNames.UI.WELCOME_CONTENT_PANEL);
	}
}
