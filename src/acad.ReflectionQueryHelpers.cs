/*
 * Reaches AutoCAD objects through late-bound reflection: it reads a document variable, reads
 * public properties, calls public methods, names an entity's type and tests planar distance.
 * GetProperty and InvokeMethod catch every failure, log it and return null, so callers treat null
 * as "not available".
 */
using System;
using System.Net.WebSockets;
using System.Reflection;
using System.Text.Json;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Drawing.Imaging;






namespace TelteVio
{
	//Класс автокада
	public partial class acad
	{

        // Методы работы с AutoCAD
        private object TryGetVariable(string variableName)
        {
            try
            {
                // InvokeMethod already turns a failure, including a null doc, into null.
                return InvokeMethod(doc, "GetVariable", variableName);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[acad] Ошибка получения переменной {variableName}: {ex.Message}");
                return null;
            }
        }

        private string GetEntityType(object entity)
        {
            try
            {
                // The names are tried in this order and the first non-null one wins. A missing
                // property only yields null from GetProperty, so the search falls through to the
                // next name.
                dynamic objType = GetProperty(entity, "ObjectName");
                if (objType != null) return objType.ToString();

                objType = GetProperty(entity, "EntityName");
                if (objType != null) return objType.ToString();

                objType = GetProperty(entity, "EntityType");
                if (objType != null) return objType.ToString();

                Type type = entity.GetType();
                return type.Name;
            }
            catch
            {
                // A null entity gets three null lookups, then entity.GetType() throws and lands
                // here.
                return "Unknown";
            }
        }

        private object GetProperty(object obj, string propertyName)
        {
            try
            {
                // Only public instance properties are bound, by name at runtime.
                return obj.GetType().InvokeMember(propertyName,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, obj, null);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[acad] Ошибка получения свойства {propertyName}: {ex.Message}");
                return null;
            }
        }

        private object InvokeMethod(object obj, string methodName, params object[] args)
        {
            try
            {
                return obj.GetType().InvokeMember(methodName,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, obj, args);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[acad] Ошибка вызова метода {methodName}: {ex.Message}");
                return null;
            }
        }

        private bool IsPointInRadius(double[] point, double[] center, double radius)
        {
            // Two coordinates are required. Any Z value is ignored.
            if (point == null || center == null || point.Length < 2 || center.Length < 2)
                return false;

            double dx = point[0] - center[0];
            double dy = point[1] - center[1];
            // Comparing squares avoids a square root. For point (3,4), center (0,0) and radius 5,
            // 25 <= 25 gives true, so the boundary counts as inside.
            double distanceSquared = dx * dx + dy * dy;
            double radiusSquared = radius * radius;

            return distanceSquared <= radiusSquared;
        }
}
}
