// Stand-in for RuntimeInspectorNamespace (RuntimeInspector, RuntimeHierarchy): Inspect keeps the object and logs its fields.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace RuntimeInspectorNamespace
{
    public class RuntimeInspector : MonoBehaviour
    {
        public object InspectedObject { get; private set; }
        public readonly List<string> Fields = new List<string>();

        public void Inspect(object obj)
        {
            InspectedObject = obj;
            Fields.Clear();
            // Only public instance fields are listed and logged; the real inspector draws an
            // editable panel that can also show properties.
            if (obj != null)
                foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    Fields.Add(f.Name + "=" + Show(f.GetValue(obj)));
            Debug.Log("[RuntimeInspector] inspecting " + (obj == null ? "null" : obj.GetType().Name) + ": " + string.Join(", ", Fields));
        }

        static string Show(object value)
        {
            if (value == null) return "null";
            if (value is string s) return "\"" + s + "\"";
            if (value is ICollection c) return value.GetType().Name + "[" + c.Count + "]";
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public class RuntimeHierarchy : MonoBehaviour
    {
        public bool ExposeUnityScenes { get; set; } = true;
    }
}
