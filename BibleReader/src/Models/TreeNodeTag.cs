namespace Models
{
    /// <summary>
    /// The Tag of a book tree item: the kind of node and its group or book id.
    /// </summary>
    internal class TreeNodeTag
    {
        private readonly TreeNodeKind kind;

        internal TreeNodeTag(TreeNodeKind kind, int id)
        {
            this.kind = kind;
            ID = id;
        }

        internal int ID { get; }

        internal TreeNodeKind GetKind()
        {
            return kind;
        }
    }

    internal enum TreeNodeKind
    {
        None,
        Group,
        Book
    }
}
