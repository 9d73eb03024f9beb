/*
 * Records one run of a level as counters and timings, and lets other code read, set or add to any
 * of them by member name through reflection. GetMemberInfo resolves a name to a public field first
 * and a property second. CreditStat, GetStat, GetStatType and SetStat all go through it, and when
 * the name is unknown they do nothing or return a default. The computed enemies and obstacles
 * totals can be read by name but never written, since they have no setter.
 */
using System;
using System.Reflection;
using UnityEngine;

[Serializable]
public class PlayStats {

	public int levelID;
	public float elapsedTime;

	public DateTime startTime;
	public DateTime endTime;

	public int score;
	public int stars;

	public ushort bonusScore;
	public ushort giantStars;
	public ushort surprises;
	public ushort collectableItems;
	public ushort collectors;
	public ushort guards;
	public ushort flyers;
	public ushort syncedTakeDowns;
	public ushort goldenEnemies;
	public ushort stomps;
	public ushort pitStomps;
	public ushort wallRuns;
	public ushort flyerRides;
	public ushort rocketBoosts;
	public ushort starSpeed;
	public ushort magnets;
	public ushort multipliers;
	public ushort shields;
	public ushort revives;
	public ushort replays;
	public ushort highestStreak;
	public ushort streakCount;
	public ushort tutorials;
	public ushort objectivesCompleted;
	public ushort quickEvades;
	public ushort inAirMoves;
	public ushort swipeUp;
	public ushort swipeDown;
	public ushort swipeLeft;
	public ushort swipeRight;
	public ushort maxSpeed;
	public ushort crystals;
	public ushort sinkHoles;
	public ushort struggleFailed;
	public ushort stingers;
	public ushort stung;
	public ushort fails;
	public ushort failByLaser;

	public float distance;
	public float levelDuration;

	public byte paused;
	public byte musicMuted;
	public byte soundMuted;

	public ushort starsGenerated;
	public ushort obstacleGenerated;
	public ushort powerupsGenerated;
	public ushort modulesPlayed;

	public string lastModulePlayed;
	public string character;

	public bool levelComplete;
	public byte levelCompleteWithFlyer;
	public byte portal;
	public float portalTime;

	public PlayStats() {
		startTime = DateTime.Now;
	}

	public PlayStats(ushort levelId) {
		startTime = DateTime.Now;
		levelID = levelId;
	}

	/// <summary>
	/// Ushort counts are promoted to int before adding, so this total does not wrap at 65535.
	/// </summary>
	public int enemies {
		get { return collectors + guards + flyers; }
	}

	public int obstacles {
		get { return pitStomps + stingers + crystals + sinkHoles; }
	}

	public void CreditStat(string memberName, float val) {
		var member = GetMemberInfo(memberName);
		if (member == null)
			return;

		if (member.MemberType == MemberTypes.Field) {
			var field = (FieldInfo) member;
			field.SetValue(this, AddToStat(field.FieldType, field.GetValue(this), val));
		} else if (member.MemberType == MemberTypes.Property) {
			var property = (PropertyInfo) member;
			// Read-only properties such as enemies and obstacles are skipped rather than raising
			// an error.
			if (property.CanWrite)
				property.SetValue(this, AddToStat(property.PropertyType, property.GetValue(this, null), val), null);
		}
	}

	/// <summary>
	/// Only float stats keep fractions: int, byte and ushort stats add Mathf.CeilToInt(val), so
	/// crediting 0.2 adds 1 and crediting 2.0 adds 2. Byte and ushort sums are cast back and wrap,
	/// so a ushort at 65535 credited 1 becomes 0.
	/// </summary>
	private static object AddToStat(Type statType, object current, float val) {
		if (statType == typeof(float))
			return (float) current + val;
		if (statType == typeof(int))
			return (int) current + Mathf.CeilToInt(val);
		if (statType == typeof(byte))
			return (byte) ((byte) current + (byte) Mathf.CeilToInt(val));
		// Any type not matched above is unboxed as ushort, so crediting a string or bool member
		// throws InvalidCastException.
		return (ushort) ((ushort) current + (ushort) Mathf.CeilToInt(val));
	}

	public Type GetStatType(string memberName) {
		var member = GetMemberInfo(memberName);
		if (member != null) {
			if (member.MemberType == MemberTypes.Field)
				return ((FieldInfo) member).FieldType;
			if (member.MemberType == MemberTypes.Property)
				return ((PropertyInfo) member).PropertyType;
		}
		return null;
	}

	/// <summary>
	/// Unboxing needs T to match the member's exact type: GetStat&lt;int&gt;("stars") works, but
	/// GetStat&lt;int&gt;("guards") throws because guards is a ushort.
	/// </summary>
	public T GetStat<T>(string memberName) {
		var member = GetMemberInfo(memberName);
		if (member == null)
			return default(T);
		return GetStat<T>(member);
	}

	public T GetStat<T>(MemberInfo memberInfo) {
		if (memberInfo.MemberType == MemberTypes.Field) {
			var field = memberInfo as FieldInfo;
			if (field != null)
				return (T) field.GetValue(this);
		} else if (memberInfo.MemberType == MemberTypes.Property) {
			var property = memberInfo as PropertyInfo;
			if (property != null && property.CanRead)
				return (T) property.GetValue(this, null);
		}
		return default(T);
	}

	/// <summary>
	/// Unlike the MemberInfo overload, these two skip the CanRead and null checks.
	/// </summary>
	public T GetStat<T>(PropertyInfo propertyInfo) {
		return (T) propertyInfo.GetValue(this, null);
	}

	public T GetStat<T>(FieldInfo fieldInfo) {
		return (T) fieldInfo.GetValue(this);
	}

	public MemberInfo GetMemberInfo(string memberName) {
		// GetField and GetProperty with no binding flags match public members by exact,
		// case-sensitive name.
		MemberInfo member = GetType().GetField(memberName);
		if (member == null)
			member = GetType().GetProperty(memberName);
		return member;
	}

	/// <summary>
	/// Writes only when T equals the member's declared type, so SetStat("guards", 5) passes an int
	/// to a ushort field and is ignored without error.
	/// </summary>
	public void SetStat<T>(string memberName, T val) {
		var member = GetMemberInfo(memberName);
		if (member == null)
			return;

		if (member.MemberType == MemberTypes.Field) {
			var field = (FieldInfo) member;
			if (field.FieldType == typeof(T))
				field.SetValue(this, val);
		} else if (member.MemberType == MemberTypes.Property) {
			var property = (PropertyInfo) member;
			if (property.CanWrite && property.PropertyType == typeof(T))
				property.SetValue(this, val, null);
		}
	}
}
