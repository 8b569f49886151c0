/*
 * A License that only carries the key string it was built with; after Dispose drops it, LicenseKey
 * returns null.
 */
using System;
using System.ComponentModel;

namespace EasyScript
{
    internal class RegLicense : License
    {
        private String mKey = null;

        public RegLicense(string sKey)
        {
            this.mKey = sKey;
        }

        public override void Dispose()
        {
            this.mKey = null;
        }

        public override string LicenseKey
        {
            get { return this.mKey; }
        }
    }
}
