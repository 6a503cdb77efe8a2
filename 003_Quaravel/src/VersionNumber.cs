using System;
using UnityEngine;

namespace Quaravel
{
	/// <summary>
	/// Immutable structure that represents standard version numbers.
	/// </summary>
	public struct VersionNumber
	{
		private int _major;
		private int _minor;
		private string _revision;

		/// <summary>
		/// Creates a new VersionNumber, specifying its major and minor values.
		/// </summary>
		/// <param name="pMajor">Major version number</param>
		/// <param name="pMinor">Minor version number</param>
		/// <param name="pRevision">Revision</param>
		public VersionNumber(int pMajor, int pMinor, string pRevision)
		{
			_major = pMajor;
			_minor = pMinor;
			_revision = pRevision;
		}

		/// <summary>
		/// Creates a new VersionNumber by parsing the specified string.
		/// The string should be in the format major.minor.revision .
		/// If the string is null or empty, both major and minor will be set to 0.
		/// If it cannot be parsed, it will report the error and set both major and minor to 0.
		/// </summary>
		/// <param name="pVersion">Version string</param>
		public VersionNumber(string pVersion)
		{
			_major = _minor = 0;
			_revision = String.Empty;

			if (!string.IsNullOrEmpty(pVersion))
			{
				string[] parts = pVersion.Split(new char[] { '.' });
				bool result = true;
				if (parts.Length >= 1)
				{
					result &= int.TryParse(parts[0], out _major);
				}
				if (parts.Length >= 2)
				{
					result &= int.TryParse(parts[1], out _minor);
				}
				if (parts.Length >= 3)
				{
					_revision = parts[2];
				}
				if (!result)
				{
					Debug.LogWarning(String.Format("Failed to parse version string \"{0}\"", pVersion));
					_major = _minor = 0;
					_revision = String.Empty;
				}
			}
		}

		/// <summary>
		/// Gets the major value of the version number.
		/// </summary>
		public int Major
		{
			get
			{
				return _major;
			}
		}

		/// <summary>
		/// Gets the minor value of the version number.
		/// </summary>
		public int Minor
		{
			get
			{
				return _minor;
			}
		}

		/// <summary>
		/// Gets the revision value of the version number.
		/// </summary>
		public string Revision
		{
			get
			{
				return _revision;
			}
		}

		/// <summary>
		/// Compares two VersionNumbers and returns a value indicating whether the first is equal to the second one.
		/// </summary>
		/// <param name="lhs">First VersionNumber</param>
		/// <param name="rhs">Second VersionNumber</param>
		/// <returns>True if they are equal, False otherwise.</returns>
		public static bool operator ==(VersionNumber lhs, VersionNumber rhs)
		{
			return lhs.Equals(rhs);
		}
		
		/// <summary>
		/// Compares two VersionNumbers and returns a value indicating whether the first is different than the second one.
		/// </summary>
		/// <param name="lhs">First VersionNumber</param>
		/// <param name="rhs">Second VersionNumber</param>
		/// <returns>True if they are not equal, False otherwise.</returns>
		public static bool operator !=(VersionNumber lhs, VersionNumber rhs)
		{
			return !(lhs == rhs);
		}

		/// <summary>
		/// Compares two VersionNumbers and returns a value indicating whether the first is less or equal than the second one.
		/// </summary>
		/// <param name="lhs">First VersionNumber</param>
		/// <param name="rhs">Second VersionNumber</param>
		/// <returns>True if the first VersionNumber is less or equal than the second one, False otherwise.</returns>
		public static bool operator <=(VersionNumber lhs, VersionNumber rhs)
		{
			if (lhs.Major > rhs.Major)
			{
				return false;
			}

			if (lhs.Major == rhs.Major && lhs.Minor > rhs.Minor)
			{
				return false;
			}

			if (lhs.Major == rhs.Major && lhs.Minor == rhs.Minor && lhs.GetRevisionNumber() > rhs.GetRevisionNumber())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Compares two VersionNumbers and returns a value indicating whether the first is greater than the second one.
		/// </summary>
		/// <param name="lhs">First VersionNumber</param>
		/// <param name="rhs">Second VersionNumber</param>
		/// <returns>True if the first VersionNumber is greater than the second one, False otherwise.</returns>
		public static bool operator >(VersionNumber lhs, VersionNumber rhs)
		{
			return !(lhs <= rhs);
		}

		/// <summary>
		/// Compares two VersionNumbers and returns a value indicating whether the first is greater or equal than the second one.
		/// </summary>
		/// <param name="lhs">First VersionNumber</param>
		/// <param name="rhs">Second VersionNumber</param>
		/// <returns>True if the first VersionNumber is greater or equal than the second one, False otherwise.</returns>
		public static bool operator >=(VersionNumber lhs, VersionNumber rhs)
		{
			if (lhs.Major < rhs.Major)
			{
				return false;
			}

			if (lhs.Major == rhs.Major && lhs.Minor < rhs.Minor)
			{
				return false;
			}

			if (lhs.Major == rhs.Major && lhs.Minor == rhs.Minor && lhs.GetRevisionNumber() < rhs.GetRevisionNumber())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns a revision number based on the revision string.  
		/// </summary>
		/// <returns>-1 if there is no revision.  0 if the revision is unrecognized.  1 if the revision is 'final'.  Otherwise, a numeric value based on R# (the R suffix is optional).  Higher numbers mean more recent revisions.</returns>
		internal int GetRevisionNumber()
		{
			if (string.IsNullOrEmpty(_revision))
			{
				return -1;
			}

			int revisionNumber = 0;

			// The comparison with "final" is case-sensitive, while the "r" prefix check is not.
			if (_revision.Trim() == AssemblyVersionInfo.ReleaseRevisionName)
			{
				return 1;
			}

			if (_revision.Trim().ToLower().StartsWith("r"))
			{
				string revisionString = _revision.Trim().Substring(1);
				if (int.TryParse(revisionString, out revisionNumber))
				{
					return revisionNumber + 1;
				}
				return 0;
			}

			int.TryParse(_revision, out revisionNumber);

			return revisionNumber;
		}

		/// <summary>
		/// Compares two VersionNumbers and returns a value indicating whether the first is less than the second one.
		/// </summary>
		/// <param name="lhs">First VersionNumber</param>
		/// <param name="rhs">Second VersionNumber</param>
		/// <returns>True if the first VersionNumber is less than the second one, False otherwise.</returns>
		public static bool operator <(VersionNumber lhs, VersionNumber rhs)
		{
			return !(lhs >= rhs);
		}

		/// <summary>
		/// Compares two VersionNumbers and returns a value indicating whether the first is equal to the second one.
		/// </summary>
		/// <param name="obj">VersionNumber that is being compared against.</param>
		/// <returns>True if they are equal, False otherwise.</returns>
		public override bool Equals(object obj)
		{
			if (obj is VersionNumber)
			{
				VersionNumber other = (VersionNumber)obj;
				if (Major != other.Major || Minor != other.Minor || GetRevisionNumber() != other.GetRevisionNumber())
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the hash code for this version number.
		/// </summary>
		/// <returns>An integer combining the three components with XOR.</returns>
		public override int GetHashCode()
		{
			return Major ^ Minor ^ GetRevisionNumber();
		}

		/// <summary>
		/// Gets the string representation of this version number, in the [Major].[Minor].[Revision] format.
		/// </summary>
		/// <returns>A string in the [Major].[Minor].[Revision] format.</returns>
		public override String ToString()
		{
			string ret = Major.ToString();
			// A negative minor hides the minor and the revision. A revision that ranks as unknown
			// is still printed.
			if (Minor >= 0)
			{
				ret = ret + "." + Minor.ToString();
				if (GetRevisionNumber() >= 0)
				{
					ret = ret + "." + _revision;
				}
			}
			return ret;
		}
	}
}
