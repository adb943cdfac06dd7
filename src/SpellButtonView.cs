/*
 * Drives one spell button: SetData fixes the spell and sends clicks to the panel, and the cooldown
 * methods set or lower the turns left. Each of these ends in Refresh, which shows the held count
 * and enables the button only while CanCast holds.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One spell of the spell panel: how many the player holds and the turns left before it can be
/// cast again.
/// </summary>
[RequireComponent(typeof(Button))]
public class SpellButtonView : MonoBehaviour
{
	public Text count;

	public Resource Spell { get; private set; }
	public int Cooldown { get; private set; }

	public bool CanCast
	{
		// Holding one is enough, since Spell has count 1, and HasRes logs nothing here.
		get { return Cooldown == 0 && AManager<ResourceManager>.Instance.HasRes(Spell, false); }
	}

	public void SetData(ResourceType spell, SpellPanel panel)
	{
		Spell = new Resource(spell, 1);
		GetComponent<Button>().onClick.AddListener(() => panel.OnSpellButtonClick(this));
		Refresh();
	}

	public void StartCooldown()
	{
		switch (Spell.type)
		{
			case ResourceType.SPELL_LIGHT:
				Cooldown = Constants.Spells.SPELL_LIGHT_COOLDOWN;
				break;
			case ResourceType.SPELL_HEAL:
				Cooldown = Constants.Spells.SPELL_HEAL_COOLDOWN;
				break;
			case ResourceType.SPELL_RESURRECTION:
				Cooldown = Constants.Spells.SPELL_RESURRECT_COOLDOWN;
				break;
		}
		Refresh();
	}

	public void DecreaseCooldown()
	{
		// Stops at 0, the only value at which CanCast can hold.
		if (Cooldown > 0)
			Cooldown--;
		Refresh();
	}

	public void Refresh()
	{
		count.text = AManager<ResourceManager>.Instance.GetRes(Spell.type).count.ToString();
		GetComponent<Button>().interactable = CanCast;
	}
}
