using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The player's wallet: amounts and maximums of every resource, seeded from and saved into
/// UserData.userResources. For MEDAL, maxCount is the best count ever reached.
/// </summary>
public class ResourceManager : AManager<ResourceManager> {

	public delegate void ResourceDelegate(Resource res);
	public delegate void MaxResourceDelegate(Resource oldRes, Resource newRes);
	public delegate void SpheresDelegate(int count);

	/// <summary>
	/// Carries the stored resource after any change.
	/// </summary>
	public event ResourceDelegate onResChange;
	/// <summary>
	/// onResAdded and onResRemoved carry the amount added or taken.
	/// </summary>
	public event ResourceDelegate onResAdded;
	public event ResourceDelegate onResRemoved;
	public event MaxResourceDelegate onMaxResChanges;
	public event SpheresDelegate onSpheresUpacked;

	/// <summary>
	/// The wallet of a new player, before any saved data.
	/// </summary>
	public int startLife = 3;
	public int startFood = 50;
	public int startLightSpell = 1; // cast in the tutorial's first battle

	private Dictionary<ResourceType, Resource> resources;
	private ShopDropFactory shopDropFactory;
	private MagicGiftsDropFactory magicGiftsDropFactory;

	private static readonly ResourceType[] otherResourceTypes = { ResourceType.PIRIT, ResourceType.LIQUANUM, ResourceType.ILMETIN };

	public int Rating { get { return GetRes(ResourceType.MEDAL).count; } }
	public int MaxMedals { get { return GetRes(ResourceType.MEDAL).maxCount; } }
	public int Life { get { return GetRes(ResourceType.LIFE).count; } }
	public int MaxLife { get { return GetRes(ResourceType.LIFE).maxCount; } }
	public int Diamods { get { return GetRes(ResourceType.DIAMOND).count; } }
	public int QuestPoint { get { return GetRes(ResourceType.QUEST_POINT).count; } }
	public int HealSpell { get { return GetRes(ResourceType.SPELL_HEAL).count; } }
	public int ResurrectSpell { get { return GetRes(ResourceType.SPELL_RESURRECTION).count; } }
	public int LightSpell { get { return GetRes(ResourceType.SPELL_LIGHT).count; } }
	public bool FoodIsMax { get { return ResourceIsMax(ResourceType.FOOD); } }

	public IEnumerable<ResourceType> OtherResourceTypes { get { return otherResourceTypes; } }

	public List<ResourceType> SpellTypes {
		get { return new List<ResourceType> { ResourceType.SPELL_LIGHT, ResourceType.SPELL_HEAL, ResourceType.SPELL_RESURRECTION }; }
	}

	private ShopDropFactory ShopDrop {
		get {
			if (shopDropFactory == null) {
				shopDropFactory = gameObject.AddComponent<ShopDropFactory>();
				shopDropFactory.Init();
			}
			return shopDropFactory;
		}
	}

	private MagicGiftsDropFactory MagicGiftsDrop {
		get {
			if (magicGiftsDropFactory == null) {
				magicGiftsDropFactory = gameObject.AddComponent<MagicGiftsDropFactory>();
				magicGiftsDropFactory.Init();
			}
			return magicGiftsDropFactory;
		}
	}

	protected override void Init() {
		DDOnLoad.Add(gameObject);
		resources = new Dictionary<ResourceType, Resource>();
		resources[ResourceType.LIFE] = new Resource(ResourceType.LIFE, startLife, startLife);
		resources[ResourceType.FOOD] = new Resource(ResourceType.FOOD, startFood, startFood);
		resources[ResourceType.SPELL_LIGHT] = new Resource(ResourceType.SPELL_LIGHT, startLightSpell);
		base.Init();
	}

	/// <summary>
	/// Saved resources replace the start values of their type.
	/// </summary>
	public void InitWithUserData(UserData uData) {
		if (uData.userResources == null) {
			return;
		}
		foreach (Resource res in uData.userResources) {
			resources[res.type] = new Resource(res);
		}
	}

	public List<Resource> GetSaveData() {
		return resources.Values.Select(res => new Resource(res)).ToList();
	}

	/// <summary>
	/// A type never held is stored with count 0.
	/// </summary>
	public Resource GetRes(ResourceType type) {
		Resource res;
		if (!resources.TryGetValue(type, out res)) {
			res = new Resource(type, 0);
			resources[type] = res;
		}
		return res;
	}

	public void AddRes(ResourceType type, int count) {
		AddRes(new Resource(type, count));
	}

	public void AddRes(List<Resource> list) {
		if (list == null) {
			return;
		}
		foreach (Resource res in list) {
			AddRes(res);
		}
	}

	public void AddRes(Resource res) {
		Resource stored = GetRes(res.type);
		Resource oldRes = new Resource(stored);
		stored.count += res.count;

		if (res.type == ResourceType.MEDAL && stored.count > stored.maxCount) {
			stored.maxCount = stored.count;
			if (onMaxResChanges != null) {
				onMaxResChanges(oldRes, new Resource(stored));
			}
		}

		if (onResAdded != null) {
			onResAdded(new Resource(res));
		}
		if (onResChange != null) {
			onResChange(stored);
		}
	}

	/// <summary>
	/// Takes nothing and returns false when the player holds less than the price.
	/// </summary>
	public bool PayRes(Resource res) {
		if (!HasRes(res)) {
			return false;
		}
		Resource stored = GetRes(res.type);
		stored.count -= res.count;

		if (onResRemoved != null) {
			onResRemoved(new Resource(res));
		}
		if (onResChange != null) {
			onResChange(stored);
		}
		return true;
	}

	/// <summary>
	/// The whole price or nothing.
	/// </summary>
	public bool PayRes(List<Resource> price) {
		if (!UserHasResources(price)) {
			return false;
		}
		if (price != null) {
			price.ForEach(res => PayRes(res));
		}
		return true;
	}

	public bool HasRes(Resource res, bool logIfMissing = true) {
		bool has = GetRes(res.type).count >= res.count;
		if (!has && logIfMissing) {
			Utils.Log("Not enough resources: " + res);
		}
		return has;
	}

	public bool UserHasResources(List<Resource> price) {
		return CalculateMissingResources(price).Count == 0;
	}

	/// <summary>
	/// A maxCount of 0 or less means no maximum.
	/// </summary>
	public bool ResourceIsMax(ResourceType type) {
		Resource res = GetRes(type);
		return res.maxCount > 0 && res.count >= res.maxCount;
	}

	public bool IsOtherResource(ResourceType type) {
		return otherResourceTypes.Contains(type);
	}

	public List<Resource> GetOtherResources() {
		return otherResourceTypes.Select(type => GetRes(type)).ToList();
	}

	public Resource GetResForFight() {
		return new Resource(ResourceType.LIFE, 1);
	}

	/// <summary>
	/// The price entries are summed by type; each type short of its total gives one entry with the
	/// shortfall.
	/// </summary>
	public List<Resource> CalculateMissingResources(List<Resource> price) {
		List<Resource> missing = new List<Resource>();
		if (price == null) {
			return missing;
		}
		foreach (var group in price.GroupBy(res => res.type)) {
			int lack = group.Sum(res => res.count) - GetRes(group.Key).count;
			if (lack > 0) {
				missing.Add(new Resource(group.Key, lack));
			}
		}
		return missing;
	}

	/// <summary>
	/// Rounded up, so any shortfall costs at least one diamond.
	/// </summary>
	public Resource CalculateDiamondsForPrice(List<Resource> price) {
		float diamonds = 0f;
		foreach (Resource res in price) {
			diamonds += res.count * DiamondsPerUnit(res.type);
		}
		return new Resource(ResourceType.DIAMOND, Mathf.CeilToInt(diamonds));
	}

	/// <summary>
	/// Types with no rate in Constants.Resources cost one diamond each.
	/// </summary>
	private float DiamondsPerUnit(ResourceType type) {
		switch (type) {
			case ResourceType.PIRIT:
				return Constants.Resources.PIRIT_TO_GEM;
			case ResourceType.LIQUANUM:
				return Constants.Resources.LIQUANUM_TO_GEM;
			case ResourceType.ILMETIN:
				return Constants.Resources.ILMETIN_TO_GEM;
			case ResourceType.LIFE:
				return Constants.Resources.LIFE_TO_GEM;
			case ResourceType.ENERGY_WATER:
				return Constants.Resources.ENERGY_WATER_TO_GEM;
			case ResourceType.SHARDS_OF_CLOCK:
				return Constants.Resources.SHARDS_OF_CLOCK_TO_GEM;
			case ResourceType.SAGE_LEAVES:
				return Constants.Resources.SAGE_LEAVES_TO_GEM;
			default:
				return 1f;
		}
	}

	/// <summary>
	/// Drops the shop spheres through ShopDropFactory (DropResources config) and adds them.
	/// </summary>
	public List<Resource> UnpackSpheres(int count) {
		List<Resource> dropped = ShopDrop.DropResources(new ShopEntryData { count = count });
		AddRes(dropped);
		if (onSpheresUpacked != null) {
			onSpheresUpacked(count);
		}
		return dropped;
	}

	/// <summary>
	/// Drops count magic gifts (CreateMagicDrop config) merged by type; the caller adds them.
	/// </summary>
	public List<Resource> DropMagicGifts(int count) {
		List<Resource> gifts = new List<Resource>();
		for (int i = 0; i < count; i++) {
			Resource gift = MagicGiftsDrop.DropResource();
			if (gift == null) {
				continue;
			}
			Resource found = gifts.Find(res => res.type == gift.type);
			if (found == null) {
				gifts.Add(new Resource(gift.type, gift.count));
			} else {
				found.count += gift.count;
			}
		}
		return gifts;
	}
}
