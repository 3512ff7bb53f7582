using System.Collections.Generic;

namespace Revit2GFCModel.Floor
{
    /// <summary>
    /// One row of a floor's settings: named text properties (ElementName, Sfrc, ProLayerThickne,
    /// Describe, TypeId …). A property never set reads as "".
    /// </summary>
    public class ElementSetNode
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        public object GetProperty(string name)
        {
            string value;
            return properties.TryGetValue(name, out value) ? value : "";
        }

        public void UpdateProperty(string name, string value)
        {
            properties[name] = value ?? "";
        }

        internal ElementSetNode Clone()
        {
            ElementSetNode copy = new ElementSetNode();
            foreach (var item in properties)
            {
                copy.properties[item.Key] = item.Value;
            }
            return copy;
        }
    }
}
