// Stand-in for Autodesk.Revit.DB.Category, Categories and Settings (Revit API): the categories of a
// document; their names come from the model file (the default is the built-in name without "OST_").
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum CategoryType
    {
        Model,
        Annotation,
        AnalyticalModel
    }

    public class Category
    {
        internal Category(BuiltInCategory builtIn, string name)
        {
            BuiltInCategory = builtIn;
            Id = new ElementId((int)builtIn);
            Name = name;
            // Of the categories the stand-in knows, levels and grids are annotation categories, as in Revit.
            CategoryType = builtIn == BuiltInCategory.OST_Levels || builtIn == BuiltInCategory.OST_Grids ? CategoryType.Annotation : CategoryType.Model;
        }

        public ElementId Id { get; }

        public string Name { get; internal set; }

        public BuiltInCategory BuiltInCategory { get; }

        public CategoryType CategoryType { get; }

        public override string ToString() => Name;
    }

    public class Categories : IEnumerable
    {
        private readonly Dictionary<BuiltInCategory, Category> table = new Dictionary<BuiltInCategory, Category>();

        internal Category GetOrAdd(BuiltInCategory bic, string name = null)
        {
            if (!table.TryGetValue(bic, out Category c))
            {
                c = new Category(bic, name ?? bic.ToString().Replace("OST_", ""));
                table[bic] = c;
            }
            else if (name != null)
            {
                c.Name = name;
            }
            return c;
        }

        public Category this[BuiltInCategory bic] => GetOrAdd(bic);

        public IEnumerator GetEnumerator() => table.Values.ToList().GetEnumerator();
    }

    public class Settings
    {
        internal Settings() { }

        public Categories Categories { get; } = new Categories();
    }
}
