// Stand-in for CodeStage.AntiCheat.ObscuredTypes (Anti-Cheat Toolkit): plain value holders with the conversions and operators of the originals, nothing hidden.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>
	{
		/// <summary>
		/// The number is held and serialized as it is, unlike the Anti-Cheat Toolkit's ObscuredInt,
		/// which keeps it encrypted with a key and can report a changed value to its cheating
		/// detector; GetDecrypted here only returns the field.
		/// </summary>
		[SerializeField]
		int value;

		ObscuredInt(int value)
		{
			this.value = value;
		}

		public int GetDecrypted()
		{
			return value;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt obscured)
		{
			return obscured.value;
		}

		/// <summary>
		/// Only decrement is defined here, while the toolkit's ObscuredInt also has its own
		/// increment operator.
		/// </summary>
		public static ObscuredInt operator --(ObscuredInt input)
		{
			return new ObscuredInt((int)(input.value - 1));
		}

		public bool Equals(ObscuredInt other)
		{
			return value.Equals(other.value);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredInt && Equals((ObscuredInt)obj);
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	/// <summary>
	/// As with ObscuredInt, this type and the ones below keep their value in plain form, where the
	/// toolkit stores it encrypted.
	/// </summary>
	[Serializable]
	public struct ObscuredUInt : IEquatable<ObscuredUInt>
	{
		[SerializeField]
		uint value;

		ObscuredUInt(uint value)
		{
			this.value = value;
		}

		public uint GetDecrypted()
		{
			return value;
		}

		public static implicit operator ObscuredUInt(uint value)
		{
			return new ObscuredUInt(value);
		}

		public static implicit operator uint(ObscuredUInt obscured)
		{
			return obscured.value;
		}

		public bool Equals(ObscuredUInt other)
		{
			return value.Equals(other.value);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredUInt && Equals((ObscuredUInt)obj);
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	[Serializable]
	public struct ObscuredShort : IEquatable<ObscuredShort>
	{
		[SerializeField]
		short value;

		ObscuredShort(short value)
		{
			this.value = value;
		}

		public short GetDecrypted()
		{
			return value;
		}

		public static implicit operator ObscuredShort(short value)
		{
			return new ObscuredShort(value);
		}

		public static implicit operator short(ObscuredShort obscured)
		{
			return obscured.value;
		}

		public bool Equals(ObscuredShort other)
		{
			return value.Equals(other.value);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredShort && Equals((ObscuredShort)obj);
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	[Serializable]
	public struct ObscuredUShort : IEquatable<ObscuredUShort>
	{
		[SerializeField]
		ushort value;

		ObscuredUShort(ushort value)
		{
			this.value = value;
		}

		public ushort GetDecrypted()
		{
			return value;
		}

		public static implicit operator ObscuredUShort(ushort value)
		{
			return new ObscuredUShort(value);
		}

		public static implicit operator ushort(ObscuredUShort obscured)
		{
			return obscured.value;
		}

		public bool Equals(ObscuredUShort other)
		{
			return value.Equals(other.value);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredUShort && Equals((ObscuredUShort)obj);
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	[Serializable]
	public struct ObscuredLong : IEquatable<ObscuredLong>
	{
		[SerializeField]
		long value;

		ObscuredLong(long value)
		{
			this.value = value;
		}

		public long GetDecrypted()
		{
			return value;
		}

		public static implicit operator ObscuredLong(long value)
		{
			return new ObscuredLong(value);
		}

		public static implicit operator long(ObscuredLong obscured)
		{
			return obscured.value;
		}

		public bool Equals(ObscuredLong other)
		{
			return value.Equals(other.value);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredLong && Equals((ObscuredLong)obj);
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	[Serializable]
	public struct ObscuredByte : IEquatable<ObscuredByte>
	{
		[SerializeField]
		byte value;

		ObscuredByte(byte value)
		{
			this.value = value;
		}

		public byte GetDecrypted()
		{
			return value;
		}

		public static implicit operator ObscuredByte(byte value)
		{
			return new ObscuredByte(value);
		}

		public static implicit operator byte(ObscuredByte obscured)
		{
			return obscured.value;
		}

		public bool Equals(ObscuredByte other)
		{
			return value.Equals(other.value);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredByte && Equals((ObscuredByte)obj);
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	[Serializable]
	public struct ObscuredFloat : IEquatable<ObscuredFloat>
	{
		[SerializeField]
		float value;

		ObscuredFloat(float value)
		{
			this.value = value;
		}

		public float GetDecrypted()
		{
			return value;
		}

		public static implicit operator ObscuredFloat(float value)
		{
			return new ObscuredFloat(value);
		}

		public static implicit operator float(ObscuredFloat obscured)
		{
			return obscured.value;
		}

		public bool Equals(ObscuredFloat other)
		{
			return value.Equals(other.value);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredFloat && Equals((ObscuredFloat)obj);
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	[Serializable]
	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		[SerializeField]
		bool value;

		ObscuredBool(bool value)
		{
			this.value = value;
		}

		public bool GetDecrypted()
		{
			return value;
		}

		public static implicit operator ObscuredBool(bool value)
		{
			return new ObscuredBool(value);
		}

		public static implicit operator bool(ObscuredBool obscured)
		{
			return obscured.value;
		}

		public bool Equals(ObscuredBool other)
		{
			return value.Equals(other.value);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredBool && Equals((ObscuredBool)obj);
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	[Serializable]
	public sealed class ObscuredString : IEquatable<ObscuredString>
	{
		[SerializeField]
		string value;

		ObscuredString(string value)
		{
			this.value = value;
		}

		public string GetDecrypted()
		{
			return value;
		}

		public static implicit operator ObscuredString(string value)
		{
			return value == null ? null : new ObscuredString(value);
		}

		public static implicit operator string(ObscuredString obscured)
		{
			return ReferenceEquals(obscured, null) ? null : obscured.value;
		}

		public bool Equals(ObscuredString other)
		{
			return !ReferenceEquals(other, null) && value == other.value;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ObscuredString);
		}

		public override int GetHashCode()
		{
			return value == null ? 0 : value.GetHashCode();
		}

		public override string ToString()
		{
			return value;
		}
	}
}
