/*
 * Loads shop entries from the ShopEntryData config into a dictionary by id, answers lookups and
 * drives the "!" badge on the FreeShopEntry object in VillageScene. Init forces the load, which
 * HasOpenableEntries and OpenableEntry rely on because they read the entries field directly. On a
 * village load the badge shows when OpenableEntry is out of cooldown and a handler is subscribed;
 * other scenes drop the badge and the handler.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ShopManager : AManager<ShopManager> {
	private XMLLoader<ShopEntryData> xmlLoader;

	private XMLLoader<ShopEntryData> XmlLoader {
		get {
			if (xmlLoader == null) {
				xmlLoader = new XMLLoader<ShopEntryData>();
			}
			return xmlLoader;
		}
	}

	private Dictionary<string, ShopEntryData> entries; //<id,entry>
	private Dictionary<string, ShopEntryData> Entries {
		get {
			if (entries == null) {
				entries = new Dictionary<string, ShopEntryData>();
				string xmlData = PersistenceManager.Instance.LoadConfigFile("ShopEntryData");
				var loaded = XmlLoader.LoadFromString(xmlData);

				foreach (var shopEntryData in loaded) {
					// A later entry with a duplicate id replaces the earlier one.
					entries[shopEntryData.id] = shopEntryData;
				}
			}

			return entries;
		}
	}

	public bool HasOpenableEntries {
		get {
			// True for the first entry that is out of cooldown and whose price the user can pay.
			foreach (var shopEntry in entries) {
				if (ActivityManager.Instance.IsEntryInCooldown(shopEntry.Value)) {
					continue;
				}

				if (!ResourceManager.Instance.UserHasResources(shopEntry.Value.price)) {
					continue;
				}

				return true;
			}

			return false;
		}
	}

	private BadgeCount freeEntryCount;

	public ShopEntryData OpenableEntry {
		get {
				// First entry with a positive cooldown, in dictionary enumeration order; null when
				// none has one.
				return entries
				.Where(shopEntryData => shopEntryData.Value.cooldownInSeconds > 0)
				.Select(shopEntryData => shopEntryData.Value)
				.FirstOrDefault();
		}
	}

	protected override void Init() {
		DDOnLoad.Add(gameObject);
		LoadingEntryData();
		base.Init();
	}

	public override void StartUp() {

	}

	private Dictionary<string, ShopEntryData> LoadingEntryData() {
		return Entries;
	}

	public ShopEntryData GetEntryData(string id) {
		// Unknown ids give null rather than throwing.
		if (!Entries.ContainsKey(id)) {
			return null;
		}
		return Entries[id];
	}

	void OnLevelWasLoaded(int level) {
		if (Application.loadedLevelName.Equals("VillageScene")) {
			GameObject background = GameObject.FindGameObjectWithTag("FreeShopEntry");
			if (background == null) {
				return;
			}
			freeEntryCount = background.GetComponent<BadgeCount>();

			if (OpenableEntry == null) {
				return;
			}

			bool inCooldown = ActivityManager.Instance.IsEntryInCooldown(OpenableEntry);
			freeEntryCount.gameObject.SetActive(false == inCooldown);
			freeEntryCount.SetSimbol("!");
		    
            ActivityManager.Instance.onCoolDownActivityFinish += this.OnCooldown;
		}
		else {
			freeEntryCount = null;
			ActivityManager.Instance.onCoolDownActivityFinish -= this.OnCooldown;
		}
	}

	private void OnCooldown(ActivityType type, ShopEntryData data){
		if (type != ActivityType.COOLDOWN) {
			return;
		}

		if (freeEntryCount == null) {
			return;
		}

		// Only the end of OpenableEntry's cooldown re-shows the badge.
		if (data.id != OpenableEntry.id) {
			return;
		}
		
		freeEntryCount.gameObject.SetActive(true);
	}
}
