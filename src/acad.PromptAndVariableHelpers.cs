/*
 * Helpers for calls on the shared doc field: clearing the pickfirst selection, printing a prompt
 * message, reading and writing document variables, and reading object properties by name through
 * reflection. Each method swallows exceptions, so callers get no error to handle. When doc is null
 * or a call throws, a method either does nothing or returns null, or "Unknown" for type names.
 */
using System.Windows.Forms;
using System.Text.Json;

namespace TelteVio
{
    public partial class acad
    {
        private void ClearPickfirstSelection()
        {
            try
            {
                if (doc != null)
                {
                    dynamic psset = doc.PickfirstSelectionSet;
                    if (psset != null)
                        psset.Clear();
                }
            }
            catch { }
        }

        private void ShowMessage(string message)
        {
            try
            {
                if (doc != null)
                {
                    dynamic utility = doc.Utility;
                    // The leading and trailing newlines put the message on its own line in the
                    // prompt.
                    utility.Prompt("\n" + message + "\n");
                }
            }
            catch { }
        }

        // Helper method to get object property safely
        private object GetObjectProperty(object obj, string propertyName)
        {
            try
            {
                // A null obj gives null here. A missing or non-public property throws, and the
                // catch also returns null.
                return obj?.GetType().InvokeMember(propertyName,
                    System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                    null, obj, null);
            }
            catch
            {
                return null;
            }
        }

        // Get object type name safely
        private string GetObjectTypeName(object obj)
        {
            try
            {
                // Try different approaches to get the entity type
                var result = GetObjectProperty(obj, "ObjectName");
                // Falls back first to EntityName and then to the runtime type name, so a name is
                // returned even when neither property exists.
                if (result != null) return result.ToString();

                result = GetObjectProperty(obj, "EntityName");
                if (result != null) return result.ToString();

                return obj?.GetType().Name ?? "Unknown";
            }
            catch
            {
                return "Unknown";
            }
        }

        private object GetVariable(string varName)
        {
            try
            {
                if (doc != null)
                {
                    return (object)doc.GetVariable(varName);
                }
            }
            catch { }
            // Reached when doc is null or GetVariable throws.
            return null;
        }

        private void SetVariable(string varName, object value)
        {
            try
            {
                if (doc != null)
                {
                    doc.SetVariable(varName, value);
                }
            }
            catch { }
        }
    }
}
