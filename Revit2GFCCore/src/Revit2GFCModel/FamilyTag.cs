namespace Revit2GFCModel
{
    /// <summary>
    /// Names one Revit category, family or family type in the tables of RevitData. ID is the
    /// category id for category and family tags and the ElementType id for type tags (-1 for
    /// elements without a type). SystemTypeName splits one MEP type by the system its elements
    /// belong to; it is empty for all other elements.
    /// </summary>
    public class FamilyTag
    {
        public FamilyTag(string name, int id)
            : this(name, id, "")
        {
        }

        public FamilyTag(string name, int id, string systemTypeName)
        {
            Name = name ?? "";
            ID = id;
            SystemTypeName = systemTypeName ?? "";
        }

        /// <summary>
        /// The name can change when the type is renamed; the hash code stays on ID, so a tag used
        /// as a key is still found after its name changed.
        /// </summary>
        public string Name { get; set; }

        public int ID { get; private set; }

        public string SystemTypeName { get; private set; }

        /// <summary>
        /// True when name and id agree, whatever the system type.
        /// </summary>
        public bool AlmostEqual(FamilyTag other)
        {
            return other != null && ID == other.ID && string.Equals(Name, other.Name);
        }

        public override bool Equals(object obj)
        {
            FamilyTag other = obj as FamilyTag;
            return AlmostEqual(other) && string.Equals(SystemTypeName, other.SystemTypeName);
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public override string ToString()
        {
            return Name + "|" + ID + "|" + SystemTypeName;
        }
    }
}
