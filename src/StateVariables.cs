/*
 * Wraps a float, int or Vector3 so it remembers both its initial value and the value before the
 * last change, which lets callers Reset to the first or Revert to the second. Every write path
 * (value, Set, Reset, Revert) moves the current value into previous before changing it, so a
 * single Revert undoes the latest change of any kind. Comparison operators and implicit
 * conversions let a wrapper stand in for its raw value. Each of those dereferences the wrapper, so
 * a null wrapper throws NullReferenceException.
 */
using UnityEngine;

[System.Serializable]
public class StateVariableFloat : System.IEquatable<StateVariableFloat>
{
	[SerializeField]
	private float m_originalValue;

	/// <summary>
	/// Not marked SerializeField, so Unity saves the original and current values but not this one.
	/// </summary>
	private float m_previousValue;

	[SerializeField]
	private float m_value;

	/// <summary>
	/// Defaults to zero; the initial, previous and current values all start equal.
	/// </summary>
	public StateVariableFloat(float initValue = 0f)
	{
		Init(initValue);
	}

	public float value
	{
		get { return m_value; }
		// Keeps the old value for Revert. For example, after Init(5) and value = 8, previous is 5.
		set
		{
			m_previousValue = m_value;
			m_value = value;
		}
	}

	public float previousValue
	{
		get { return m_previousValue; }
	}

	public float initialValue
	{
		get { return m_originalValue; }
	}

	public void Init(float initValue)
	{
		m_originalValue = initValue;
		m_previousValue = initValue;
		m_value = initValue;
	}

	/// <summary>
	/// Stores the current value as previous first, so a Revert right after Reset brings the
	/// pre-reset value back.
	/// </summary>
	public void Reset()
	{
		m_previousValue = m_value;
		m_value = m_originalValue;
	}

	/// <summary>
	/// Swaps current and previous, so a second call undoes the first: value 8 with previous 5
	/// becomes value 5 with previous 8.
	/// </summary>
	public void Revert()
	{
		float tmp = m_previousValue;
		m_previousValue = m_value;
		m_value = tmp;
	}

	public float Get()
	{
		return value;
	}

	public void Set(float val)
	{
		value = val;
	}

	public static bool operator ==(StateVariableFloat c1, float c2)
	{
		return c1.value == c2;
	}

	public static bool operator !=(StateVariableFloat c1, float c2)
	{
		return c1.value != c2;
	}

	public static bool operator >=(StateVariableFloat c1, float c2)
	{
		return c1.value >= c2;
	}

	public static bool operator <=(StateVariableFloat c1, float c2)
	{
		return c1.value <= c2;
	}

	public static bool operator >(StateVariableFloat c1, float c2)
	{
		return c1.value > c2;
	}

	public static bool operator <(StateVariableFloat c1, float c2)
	{
		return c1.value < c2;
	}

	/// <summary>
	/// Only a boxed float can match. Another StateVariableFloat, even one holding the same value,
	/// gives false here, whereas Equals(StateVariableFloat) compares values.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj is float)
		{
			return value == (float)obj;
		}

		return false;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public override string ToString()
	{
		return value.ToString();
	}

	/// <summary>
	/// Assigning a raw float to a wrapper variable builds a new instance, so the old initial and
	/// previous values are replaced rather than recorded.
	/// </summary>
	public static implicit operator StateVariableFloat(float value)
	{
		return new StateVariableFloat(value);
	}

	public static implicit operator float(StateVariableFloat value)
	{
		return value.value;
	}

	/// <summary>
	/// Throws NullReferenceException when other is null.
	/// </summary>
	public bool Equals(StateVariableFloat other)
	{
		return value == other.value;
	}
}

[System.Serializable]
public class StateVariableInt : System.IEquatable<StateVariableInt>
{
	[SerializeField]
	private int m_originalValue;

	private int m_previousValue;

	[SerializeField]
	private int m_value;

	/// <summary>
	/// Unlike the float and Vector3 wrappers, this constructor takes no default and needs an
	/// explicit starting value.
	/// </summary>
	public StateVariableInt(int initValue)
	{
		Init(initValue);
	}

	public int value
	{
		get { return m_value; }
		set
		{
			m_previousValue = m_value;
			m_value = value;
		}
	}

	public int previousValue
	{
		get { return m_previousValue; }
	}

	public int initialValue
	{
		get { return m_originalValue; }
	}

	public void Init(int initValue)
	{
		m_originalValue = initValue;
		m_previousValue = initValue;
		m_value = initValue;
	}

	public void Reset()
	{
		m_previousValue = m_value;
		m_value = m_originalValue;
	}

	public void Revert()
	{
		int tmp = m_previousValue;
		m_previousValue = m_value;
		m_value = tmp;
	}

	public int Get()
	{
		return value;
	}

	public void Set(int val)
	{
		value = val;
	}

	public static bool operator ==(StateVariableInt c1, int c2)
	{
		return c1.value == c2;
	}

	public static bool operator !=(StateVariableInt c1, int c2)
	{
		return c1.value != c2;
	}

	public static bool operator >=(StateVariableInt c1, int c2)
	{
		return c1.value >= c2;
	}

	public static bool operator <=(StateVariableInt c1, int c2)
	{
		return c1.value <= c2;
	}

	public static bool operator >(StateVariableInt c1, int c2)
	{
		return c1.value > c2;
	}

	public static bool operator <(StateVariableInt c1, int c2)
	{
		return c1.value < c2;
	}

	public override bool Equals(object obj)
	{
		if (obj is int)
		{
			return value == (int)obj;
		}

		return false;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public override string ToString()
	{
		return value.ToString();
	}

	/// <summary>
	/// Like the float conversion, this creates a fresh wrapper, so history is not kept.
	/// </summary>
	public static implicit operator StateVariableInt(int value)
	{
		return new StateVariableInt(value);
	}

	public static implicit operator int(StateVariableInt value)
	{
		return value.value;
	}

	public bool Equals(StateVariableInt other)
	{
		return value == other.value;
	}
}

[System.Serializable]
public class StateVariableVector3 : System.IEquatable<StateVariableVector3>
{
	[SerializeField]
	private Vector3 m_originalValue;

	private Vector3 m_previousValue;

	[SerializeField]
	private Vector3 m_value;

	public StateVariableVector3(Vector3 initValue = new Vector3())
	{
		Init(initValue);
	}

	public Vector3 value
	{
		get { return m_value; }
		set
		{
			m_previousValue = m_value;
			m_value = value;
		}
	}

	public Vector3 previousValue
	{
		get { return m_previousValue; }
	}

	public Vector3 initialValue
	{
		get { return m_originalValue; }
	}

	public void Init(Vector3 initValue)
	{
		m_originalValue = initValue;
		m_previousValue = initValue;
		m_value = initValue;
	}

	public void Reset()
	{
		m_previousValue = m_value;
		m_value = m_originalValue;
	}

	public void Revert()
	{
		Vector3 tmp = m_previousValue;
		m_previousValue = m_value;
		m_value = tmp;
	}

	public Vector3 Get()
	{
		return value;
	}

	public void Set(Vector3 val)
	{
		value = val;
	}

	public static bool operator ==(StateVariableVector3 c1, Vector3 c2)
	{
		// Uses Unity's Vector3 equality, which treats vectors within a small tolerance as equal.
		return c1.value == c2;
	}

	public static bool operator !=(StateVariableVector3 c1, Vector3 c2)
	{
		return c1.value != c2;
	}

	public override bool Equals(object obj)
	{
		if (obj is Vector3)
		{
			return value == (Vector3)obj;
		}

		return false;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public override string ToString()
	{
		return value.ToString();
	}

	public static implicit operator StateVariableVector3(Vector3 value)
	{
		return new StateVariableVector3(value);
	}

	public static implicit operator Vector3(StateVariableVector3 value)
	{
		return value.value;
	}

	public bool Equals(StateVariableVector3 other)
	{
		return value == other.value;
	}
}
