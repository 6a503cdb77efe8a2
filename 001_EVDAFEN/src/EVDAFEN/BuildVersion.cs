/*
 * Publishes one fixed build version through a static field of a class that cannot be instantiated.
 */
using System;

namespace EVDAFEN
{
    public abstract class BuildVersion
    {
        protected BuildVersion()
        { }

        public static readonly VersionNumber Version = new VersionNumber() {Major = 1, Minor = 2, Revision = 8, Build = 6261520};
    }
}
