/*
 * Holds descriptive metadata for a document: name, label, owner, path, category, comment, a
 * version string and optional creation and update timestamps, each read and written through paired
 * get/set methods or the Version property. The constructor sets every string to empty and leaves
 * both timestamps null. Two instances are equal when all these values match.
 */
using System;

namespace DocumentModel
{
    class DocumentInfo
    {
        /// <summary>
        /// Tag is left out of Equals, so two instances that differ only in Tag count as equal.
        /// </summary>
        internal object Tag;
		#region Constructor

		internal DocumentInfo()
        {
            // Strings start empty rather than null, so a getter returns null only after a caller
            // has set null.
            SetComment("");
            SetCategory("");
            SetPath("");
            SetOwner("");
            SetLabel("");
            SetName("");
            Version = "";
        }

        #endregion

        #region Methods

        internal string GetName()
        {
            return name;
        }

        internal void SetName(string value)
        {
            name = value;
        }

        internal string GetLabel()
        {
            return label;
        }

        internal void SetLabel(string value)
        {
            label = value;
        }

        internal string GetOwner()
        {
            return owner;
        }

        internal void SetOwner(string value)
        {
            owner = value;
        }

        internal string GetPath()
        {
            return path;
        }

        internal void SetPath(string value)
        {
            path = value;
        }

        internal string GetCategory()
        {
            return category;
        }

        internal void SetCategory(string value)
        {
            category = value;
        }

        internal string GetComment()
        {
            return comment;
        }

        internal void SetComment(string value)
        {
            comment = value;
        }

        internal DateTime? GetCreatedAt()
        {
            return createdAt;
        }

        internal void SetCreatedAt(DateTime? value)
        {
            createdAt = value;
        }

        internal DateTime? GetUpdatedAt()
        {
            return updatedAt;
        }

        internal void SetUpdatedAt(DateTime? value)
        {
            updatedAt = value;
        }

        #endregion

        #region Properties
        internal string Version
        {
            get { return version; }
            set { version = value; }
        }

        #endregion

        #region Fields

        private string version;
        private string name;
        private string label;
        private string owner;
        private string path;
        private string category;
        private string comment;

		/// <summary>
		/// Null marks an unknown time; Equals uses the nullable == on these, so null matches null
		/// but never a set value.
		/// </summary>
		private DateTime? createdAt = null;
		private DateTime? updatedAt = null;
		
        #endregion
        
        #region Objects operations

        #region Equals
        
        public override bool Equals(object obj)
        {
			// A null argument or one of another type makes the as cast give null, so the method
			// returns false.
			var o = obj as DocumentInfo;
			// String == compares by ordinal value and is case-sensitive, so "Genesis" and
			// "genesis" make the objects unequal.
			return o != null && 
				Version == o.Version && GetName() == o.GetName() && GetLabel() == o.GetLabel() && GetOwner() == o.GetOwner() && GetPath() == o.GetPath() && GetCategory() == o.GetCategory() && GetComment() == o.GetComment() &&
				GetCreatedAt() == o.GetCreatedAt() && GetUpdatedAt() == o.GetUpdatedAt();
        }
        #endregion

        #endregion
    }
}
