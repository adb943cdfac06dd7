using UnityEngine;

/// <summary>
/// Background music and sound effects. The music and sound switches are kept in
/// PersistenceManager; clips load from Resources/Sounds by name.
/// </summary>
public class AudioSystem : AManager<AudioSystem> {
	private const string SOUNDS_PATH = "Sounds/";

	/// <summary>
	/// Silences every sound effect, e.g. in bot-vs-bot battles.
	/// </summary>
	public bool DISABLE;

	private AudioSource musicSource;
	private AudioSource sfxSource;

	public bool BGMusicOnOff {
		get { return PersistenceManager.Instance.MusicOn; }
		set {
			PersistenceManager.Instance.MusicOn = value;
			if (value) {
				musicSource.Play();
			} else {
				musicSource.Stop();
			}
		}
	}

	public bool SFXOnOff {
		get { return PersistenceManager.Instance.SoundOn; }
		set { PersistenceManager.Instance.SoundOn = value; }
	}

	protected override void Init() {
		DDOnLoad.Add(gameObject);
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.clip = Resources.Load<AudioClip>(SOUNDS_PATH + "BackgroundMusic");
		musicSource.loop = true;
		sfxSource = gameObject.AddComponent<AudioSource>();
		if (BGMusicOnOff) {
			musicSource.Play();
		}
		base.Init();
	}

	private void PlaySound(string clipName, float volume) {
		if (DISABLE || !SFXOnOff) {
			return;
		}
		sfxSource.PlayOneShot(Resources.Load<AudioClip>(SOUNDS_PATH + clipName), volume);
	}

	public void OnClick(float volume) {
		PlaySound("Click", volume);
	}

	/// <summary>
	/// One clip per spell, named after its type, e.g. "SPELL_HEAL".
	/// </summary>
	public void OnSpellUse(ResourceType spell, float volume) {
		PlaySound(spell.ToString(), volume);
	}

	/// <summary>
	/// Bigger matches get their own clip: BlockDestroy3, BlockDestroy4 and BlockDestroy5 for five or more.
	/// </summary>
	public void OnBlockDestroy(int count, float volume) {
		PlaySound("BlockDestroy" + Mathf.Clamp(count, 3, 5), volume);
	}

	public void OnUnitDeath(float volume) {
		PlaySound("UnitDeath", volume);
	}

	public void OnUnitDamage(float volume) {
		PlaySound("UnitDamage", volume);
	}

	public void OnUnitCharge(float volume) {
		PlaySound("UnitCharge", volume);
	}

	public void OnUnitGotMana(float volume) {
		PlaySound("UnitGotMana", volume);
	}

	public void OnBattleWin(float volume) {
		PlaySound("BattleWin", volume);
	}

	public void OnBattleLose(float volume) {
		PlaySound("BattleLose", volume);
	}

	public void OnBlockMove(float volume) {
		PlaySound("BlockMove", volume);
	}

	public void OnStonesFall(float volume) {
		PlaySound("StonesFall", volume);
	}

	public void OnNoMovesFall(float volume) {
		PlaySound("NoMovesFall", volume);
	}

	/// <summary>
	/// tier 0 is a free chest, 1 a cheap one, 2 an expensive one or a bank purchase.
	/// </summary>
	public void OnShopEntryOpen(int tier, float volume) {
		PlaySound("ShopEntryOpen" + tier, volume);
	}

	public void OnWin(float volume = 1f) {
		PlaySound("Win", volume);
	}
}
