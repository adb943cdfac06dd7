using System;
using System.Collections.Generic;

/// <summary>
/// Achievement progress that gets saved: reached stat values and per-achievement states.
/// </summary>
[Serializable]
public class AchievementsSaveData
{
	/// <summary>
	/// Gets or sets the reached stats.
	/// </summary>
	/// <value>The reached stats.</value>
	public virtual List<StatValue> reachedStats { get; set; }
	
	/// <summary>
	/// Gets or sets the state.
	/// </summary>
	/// <value>The state.</value>
	public virtual List<AchievementState> state { get; set; }
}

/// <summary>
/// Achievement state.
/// </summary>
public class AchievementState
{
	/// <summary>
	/// Achievement id.
	/// </summary>
	public string id;
	
	/// <summary>
	/// Level.
	/// </summary>
	public int level;
	
	/// <summary>
	/// Accepted level.
	/// </summary> 
	public int acceptedLevel;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="AchievementState"/> class.
	/// </summary>
	public AchievementState()
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="AchievementState"/> class.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public AchievementState(string id)
	{
		// level and acceptedLevel start at 0. AchievementEntryView treats an acceptedLevel of 5 as
		// fully complete.
		this.id = id;
	}
}

/// <summary>
/// Stat value.
/// </summary>
public class StatValue
{
	/// <summary>
	/// The identifier.
	/// </summary>
	public string id;
	
	/// <summary>
	/// The value.
	/// </summary>
	public int value;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="StatValue"/> class.
	/// </summary>
	public StatValue()
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="StatValue"/> class.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="value">Value.</param>
	public StatValue(string id, int value)
	{
		// Pairs a stat id with its count.
		this.id = id;
		this.value = value;
	}
}
