/*
 * Wraps a Keys value and takes both its hash code and its equality from that value's integer form.
 */
using System.Windows.Forms;

namespace Utils
{
    public class AcceleratorKey
    {
        private Keys mKey;

        #region auto-generated

        public AcceleratorKey()
        {
        }

        public AcceleratorKey(Keys key)
        {
            this.mKey = key;
        }
        public Keys Key
        {
            get { return this.mKey; }
            set { this.mKey = value; }
        }

        #endregion

        #region overrides

        public override int GetHashCode()
        {
            return (int)this.mKey;
        }

        /// <summary>
        /// Two AcceleratorKey objects holding Keys.F1 are equal, because each hash code is 112 and
        /// this compares obj's hash with its own key.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null && obj.GetHashCode() == (int)this.mKey) return true;
            return false;
        }

        #endregion
    }
}
