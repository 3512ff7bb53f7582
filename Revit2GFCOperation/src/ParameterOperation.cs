/*
 * Reads a named parameter of an element into a caller-supplied ref variable, converting from the
 * parameter's storage type to the requested type. Each overload returns without touching the
 * variable when the parameter is not found, so the caller's initial value acts as the default.
 */
using System;
using NORMERIXRevitAPI;
using Autodesk.Revit.DB;

namespace Revit2GFCOperation
{
    public class ParameterOperation
    {
        /// <summary>
        /// Integers widen to double, and strings go through double.TryParse with the current
        /// culture. A failed parse sets dValue to 0 rather than keeping the old value, while
        /// ElementId and other storage types leave it unchanged.
        /// </summary>
        public static void GetParameterByName(Element element,string name,ref double dValue)
        {
            Parameter pValue = MultiVersionFunctions.GetElementParameter(element,name);
            if (null == pValue) return;
            switch (pValue.StorageType)
            {
                case StorageType.Double:
                    dValue = pValue.AsDouble();
                    break;
                case StorageType.Integer:
                    dValue = pValue.AsInteger();
                    break;
                case StorageType.String:
                    double.TryParse(pValue.AsString(), out dValue);
                    break;
                case StorageType.ElementId:
                default:
                    break; 
            }
        }

        /// <summary>
        /// Doubles are cast to int, truncating toward zero: 2.9 gives 2 and -2.9 gives -2. A failed
        /// int.TryParse sets nValue to 0.
        /// </summary>
        public static void GetParameterByName(Element element, string name, ref int nValue)
        {
            Parameter pValue = MultiVersionFunctions.GetElementParameter(element, name);
            if (null == pValue) return;
            switch (pValue.StorageType)
            {
                case StorageType.Double:
                    nValue = (int)pValue.AsDouble();
                    break;
                case StorageType.Integer:
                    nValue = pValue.AsInteger();
                    break;
                case StorageType.String:
                    int.TryParse(pValue.AsString(), out nValue);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Numbers are formatted with the current culture, and ElementId parameters yield an empty
        /// string. Storage types with no case here leave sValue unchanged.
        /// </summary>
        public static void GetParameterByName(Element element, string name, ref string sValue)
        {
            Parameter pValue = MultiVersionFunctions.GetElementParameter(element, name);
            if (null == pValue) return;
            switch (pValue.StorageType)
            {
                case StorageType.Double:
                    sValue = pValue.AsDouble().ToString();
                    break;
                case StorageType.Integer:
                    sValue = pValue.AsInteger().ToString();
                    break;
                case StorageType.String:
                    sValue = pValue.AsString();
                    break; 
                case StorageType.ElementId:
                    sValue = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Double, integer and string parameters set InvalidElementId. A found parameter of the
        /// wrong kind therefore overwrites the caller's value, while a missing one does not.
        /// </summary>
        public static void GetParameterByName(Element element,string name,ref ElementId id)
        {
            Parameter pValue = MultiVersionFunctions.GetElementParameter(element,name);
            if (null == pValue) return;
            switch (pValue.StorageType)
            {
                case StorageType.Double:
                case StorageType.Integer:
                case StorageType.String:
                    id = ElementId.InvalidElementId;
                    break;
                case StorageType.ElementId:
                    id = pValue.AsElementId();
                    break;
                default:
                    break;
            }
        }

    }
}
