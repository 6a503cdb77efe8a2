/*
 * Wraps an int together with a hash of it, so that a change to the stored value without a matching
 * hash shows up through IsConsistent. The constructors and the Value setter store a hash alongside
 * the value, and comparisons, equality and arithmetic check consistency first. When the check
 * fails they fall back to false, zero or a new default instance. Leaderboard submission and the
 * offline score store read values through this check before using them.
 */
using System;
using UnityEngine;

namespace Quaravel
{
    public struct SecureInt : IComparable<SecureInt>, IEquatable<SecureInt>
    {
        private int _value;
        /// <summary>
        /// Equals CalculateHash(_value) exactly when the instance is consistent.
        /// </summary>
        private int _valueHash;

        public SecureInt(int value)
        {
            _value = value;
            _valueHash = CalculateHash(_value);
        }

        /// <summary>
        /// Copies the stored hash as it is rather than recomputing it from the value.
        /// </summary>
        public SecureInt(SecureInt value)
        {
            _value = value.Value;
            _valueHash = value._valueHash;
        }

        /// <summary>
        /// Reading an inconsistent value logs an error and yields 0; writing to an inconsistent one
        /// logs and sets _value to 0 without touching the hash.
        /// </summary>
        public int Value { get { if (IsConsistent) { return _value; } else { Debug.LogError("Score inconsistent"); return 0; } } set { if (IsConsistent) { _value = value; _valueHash = CalculateHash(value); } else { Debug.LogError("Score inconsistent"); _value = 0; } } }
        public bool IsConsistent { get { return _valueHash == CalculateHash(_value); } }

        public static bool operator ==(SecureInt lhs, SecureInt rhs)
        {
            return lhs.IsConsistent && rhs.IsConsistent && lhs._value == rhs._value;
        }

        public static bool operator ==(SecureInt lhs, int rhs)
        {
            return lhs.IsConsistent && lhs._value == rhs;
        }

        /// <summary>
        /// For an inconsistent operand != is true while == is false, so the two stay opposite; the
        /// ordering operators all return false in that case.
        /// </summary>
        public static bool operator !=(SecureInt lhs, SecureInt rhs)
        {
            return !lhs.IsConsistent || !rhs.IsConsistent || lhs._value != rhs._value;
        }

        public static bool operator !=(SecureInt lhs, int rhs)
        {
            return !lhs.IsConsistent || lhs._value != rhs;
        }

        public static bool operator >(SecureInt lhs, SecureInt rhs)
        {
            return lhs.IsConsistent && rhs.IsConsistent && lhs._value > rhs._value;
        }

        public static bool operator >(SecureInt lhs, int rhs)
        {
            return lhs.IsConsistent && lhs._value > rhs;
        }

        public static bool operator >=(SecureInt lhs, SecureInt rhs)
        {
            return lhs.IsConsistent && rhs.IsConsistent && lhs._value >= rhs._value;
        }

        public static bool operator >=(SecureInt lhs, int rhs)
        {
            return lhs.IsConsistent && lhs._value >= rhs;
        }

        public static bool operator <(SecureInt lhs, SecureInt rhs)
        {
            return lhs.IsConsistent && rhs.IsConsistent && lhs._value < rhs._value;
        }

        public static bool operator <(SecureInt lhs, int rhs)
        {
            return lhs.IsConsistent && lhs._value < rhs;
        }

        public static bool operator <=(SecureInt lhs, SecureInt rhs)
        {
            return lhs.IsConsistent && rhs.IsConsistent && lhs._value <= rhs._value;
        }

        public static bool operator <=(SecureInt lhs, int rhs)
        {
            return lhs.IsConsistent && lhs._value <= rhs;
        }

        public static SecureInt operator +(SecureInt lhs, SecureInt rhs)
        {
            // An inconsistent operand yields a new default SecureInt instead of a sum.
            if (!lhs.IsConsistent || !rhs.IsConsistent) return new SecureInt();

            return new SecureInt(lhs._value + rhs._value);
        }

        public static SecureInt operator +(SecureInt lhs, int rhs)
        {
            if (!lhs.IsConsistent) return new SecureInt();

            return new SecureInt(lhs._value + rhs);
        }

        public static SecureInt operator -(SecureInt lhs, SecureInt rhs)
        {
            if (!lhs.IsConsistent || !rhs.IsConsistent) return new SecureInt();

            return new SecureInt(lhs.Value - rhs.Value);
        }

        public static SecureInt operator -(SecureInt lhs, int rhs)
        {
            if (!lhs.IsConsistent) return new SecureInt();

            return new SecureInt(lhs.Value - rhs);
        }

        public static SecureInt operator ++(SecureInt lhs)
        {
            if (!lhs.IsConsistent) return new SecureInt();

            // lhs is a copy, so setting Value recomputes the hash on that copy, which is then
            // returned.
            lhs.Value++;
            return lhs;
        }

        public static SecureInt operator --(SecureInt lhs)
        {
            if (!lhs.IsConsistent) return new SecureInt();

            lhs.Value--;
            return lhs;
        }

        /// <summary>
        /// Only determinism matters here: the same input always gives the same hash, which
        /// IsConsistent relies on.
        /// </summary>
        private static int CalculateHash(int h)
        {
            h ^= 0x3D;
            h ^= h >> 16;
            h += h << 3;
            h ^= h >> 4;
            h *= 0x27d4eb2d;
            h ^= h >> 15;
            return h;
        }

        public static implicit operator SecureInt(int value)
        {
            return new SecureInt(value);
        }

        public int CompareTo(object obj)
        {
            if (obj is SecureInt)
            {
                SecureInt rhs = (SecureInt)obj;
                if (!IsConsistent || !rhs.IsConsistent)
                {
                    // Inconsistent operands compare as equal.
                    return 0;
                }
                // The sign of the raw difference gives the order; for example 7 against 5 returns
                // 2.
                return _value - rhs._value;
            }

            // Any argument that is not a SecureInt, null included, throws ArgumentException.
            throw new ArgumentException();
        }

        public int CompareTo(SecureInt other)
        {
            if (!IsConsistent || !other.IsConsistent)
            {
                return 0;
            }
            return _value - other._value;
        }

        public bool Equals(SecureInt other)
        {
            return IsConsistent && other.IsConsistent && _value == other._value;
        }

        public bool Equals(int other)
        {
            return IsConsistent && _value == other;
        }

        public override string ToString()
        {
            return _value.ToString();
        }

        public override int GetHashCode()
        {
            // Uses only _value, so equal consistent values share a hash code.
            return _value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }
            if (obj is SecureInt)
            {
                // Delegates to ==, so an inconsistent instance never equals anything, not even
                // itself.
                return (SecureInt)obj == this;
            }
            return false;
        }
    }
}
