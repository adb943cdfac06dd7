/*
 * Builds the shop list from the ShopEntryData config each time it is enabled, brings mainPanel to
 * the front and shows the player's other resources.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ShopEntriesBuilder : UIView<List<ShopEntryData>> {
	public GameObject shopEntryPrefab;
	public Transform panel;
	public Transform mainPanel;
	public PriceView resources;

	private XMLLoader<ShopEntryData> xmlLoader;
	private List<ShopEntryData> data;

	private XMLLoader<ShopEntryData> XmlLoader {
		get {
			return xmlLoader ?? (xmlLoader = new XMLLoader<ShopEntryData>());
		}
	}

	public List<ShopEntryView> Views {
		get {
			// Direct children of panel that carry a ShopEntryView; others are skipped.
			return panel.Cast<Transform>()
				.Select(child => (child.GetComponent<ShopEntryView>()))
				.Where(view => view != null).ToList();
		}
	}

	private void OnEnable() {
		Refresh();

		if (mainPanel) {
			// The last sibling is drawn on top of the others in a Unity UI hierarchy.
			mainPanel.SetAsLastSibling();
		}

		resources.SetData(ResourceManager.Instance.GetOtherResources());
	}

	private void OnDisable() {
	}
	
	public override void SetData(List<ShopEntryData> data) {
		this.data = data;
	}

	public override void Clear() {
		panel.ClearViewList();
		data = null;
	}

	public override void Refresh() {
		// Clear sets data to null, so BuildView always reloads from the config file and data set
		// through SetData is replaced.
		Clear();
		BuildView();
	}

	private void BuildView() {
		if (data != null) {
			return;
		}
		string xmlData = PersistenceManager.Instance.LoadConfigFile("ShopEntryData");
		SetData(XmlLoader.LoadFromString(xmlData));
		panel.CreateViewList<ShopEntryView, ShopEntryData>(shopEntryPrefab, data);
	}
}
