namespace EVDAFEN
{
	using System;
	using UnityEngine;
	
    public struct VersionNumber
    {
        public int Major;
        public int Minor;
        public int Revision;
        public int Build;
		
		public VersionNumber( int pMajor, int pMinor, int pRevision )
		{
			Major = pMajor;
			Minor = pMinor;
			Revision = pRevision;
			// -1 marks the build as absent; see HasBuildNumber.
			Build = -1;
		}
		
		public VersionNumber( string pVersion )
		{
			// These defaults are kept for null or empty input and restored on any parse failure.
			Major = Minor = Revision = 0;
			Build = -1;
	
			if( !string.IsNullOrEmpty( pVersion ))
			{
				// Parts beyond the fourth are ignored, and "1.2" gives 1.2.0 with no build.
				string[] split = pVersion.Split( new char[]{ '.' });
				bool ok = true;
				if( split.Length >= 1 )
				{
					ok &= int.TryParse( split[ 0 ], out Major );
				}
				if( split.Length >= 2 )
				{
					ok &= int.TryParse( split[ 1 ], out Minor );
				}
				if( split.Length >= 3 )
				{
					ok &= int.TryParse( split[ 2 ], out Revision );
				}
				if( split.Length >= 4 )
				{
					ok &= int.TryParse( split[ 3 ], out Build );
				}
				
				// One bad part discards every part: "1.x.3" logs a warning and yields 0.0.0 with
				// Build -1, even though Major parsed.
				if( !ok )
				{
					Debug.LogWarning( string.Format( "Failed to parse version string \"{0}\"", pVersion ));
					Major = Minor = Revision = 0;
					Build = -1;
				}
			}
		}

        public bool HasBuildNumber
        {
            get { return Build >= 0; }
        }

        override public bool Equals( object obj )
        {
            if( obj is VersionNumber )
            {
                VersionNumber theVersion = (VersionNumber) obj;
                if( Major != theVersion.Major || Minor != theVersion.Minor || Revision != theVersion.Revision )
                {
                    return false;
                }

                // Build only breaks equality when both versions carry one; otherwise the first
                // three parts decide.
                if( HasBuildNumber && theVersion.HasBuildNumber && Build != theVersion.Build  )
                {
                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }
		
		override public int GetHashCode()
		{
			return Major ^ Minor ^ Revision ^ Build;
		}
		
		// 0.1.2.3
		override public string ToString()
		{
			return ToString( true );
		}

		public string ToString( bool includeBuild )
		{
			string version = Major.ToString();

			// A negative Minor or Revision is left out of the text, so 1.2.3 with no build prints
			// "1.2.3".
			if( Minor >= 0 )
			{
				version += "." + Minor.ToString();
			}

			if( Revision >= 0 )
			{
				version += "." + Revision.ToString();
			}

			// Passing false gives the three-part form even when a build exists.
			if( includeBuild && Build >= 0 )
			{
				version += "." + Build.ToString();
			}

			return version;
		}

        public static bool operator==( VersionNumber lhs, VersionNumber rhs )
        {
            return lhs.Equals( rhs );
        }

        public static bool operator!=( VersionNumber lhs, VersionNumber rhs )
        {
            return !( lhs == rhs );
        }

        public static bool operator<=( VersionNumber lhs, VersionNumber rhs )
        {
            if( lhs.Major > rhs.Major )
            {
                return false;
            }

            if( ( lhs.Major == rhs.Major ) && ( lhs.Minor > rhs.Minor ))
            {
                return false;
            }

            if( ( lhs.Major == rhs.Major ) && ( lhs.Minor == rhs.Minor ) && ( lhs.Revision > rhs.Revision ))
            {
                return false;
            }

            if( lhs.HasBuildNumber && rhs.HasBuildNumber && ( lhs.Major == rhs.Major ) && ( lhs.Minor == rhs.Minor ) && ( lhs.Revision == rhs.Revision ) && ( lhs.Build > rhs.Build ))
            {
                return false;
            }

            return true;
        }

        public static bool operator>( VersionNumber lhs, VersionNumber rhs )
        {
            return !( lhs <= rhs );
        }

        /// <summary>
        /// Mirrors &lt;=, returning false at the first part where lhs is smaller.
        /// </summary>
        public static bool operator>=( VersionNumber lhs, VersionNumber rhs )
        {
            if( lhs.Major < rhs.Major )
            {
                return false;
            }

            if( lhs.Major == rhs.Major && lhs.Minor < rhs.Minor )
            {
                return false;
            }

            if( lhs.Major == rhs.Major && lhs.Minor == rhs.Minor && lhs.Revision < rhs.Revision )
            {
                return false;
            }

            if( lhs.HasBuildNumber && rhs.HasBuildNumber && lhs.Major == rhs.Major && lhs.Minor == rhs.Minor && lhs.Revision == rhs.Revision && lhs.Build < rhs.Build )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Negation of &gt;=, so it follows the same build-number rule.
        /// </summary>
        public static bool operator<( VersionNumber lhs, VersionNumber rhs )
        {
            return !( lhs >= rhs );
        }
	}
}
