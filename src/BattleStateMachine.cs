/// <summary>
/// Holds the battle phase; every switch is announced at once to the battle, the board and the
/// tutorial.
/// </summary>
public class BattleStateMachine
{
	public delegate void PhaseChanged(BattlePhase newPhase);
	public event PhaseChanged onPhaseChange;

	private BattlePhase phase;

	public BattlePhase GetPhase()
	{
		return phase;
	}

	public void SwitchPhase(BattlePhase newPhase)
	{
		phase = newPhase;

		if (onPhaseChange != null)
		{
			onPhaseChange(newPhase);
		}
	}
}
