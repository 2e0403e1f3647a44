/*
 * Drives a drawing document held in the shared doc field: it prompts for a point, sends an insert
 * command, and makes a layer or linetype current. Every method first checks doc for null and, when
 * it is missing, does nothing or returns a null point. Calls reach doc either through dynamic
 * members or through reflection InvokeMember on its runtime type, which finds COM methods and
 * properties by name. Failures are caught, written to the console and not rethrown, so a caller
 * sees them only as a null point or an unchanged document.
 */
using System;

namespace TelteVio
{
    public partial class acad
    {
        /// <summary>
        /// Every path assigns targetPnt, so callers must treat null as "no document or the point
        /// request threw".
        /// </summary>
        public void GetPoint(out double[] targetPnt, string promptMessage = "Укажите точку:")
        {
            if (doc != null)
            {
                try
                {
                    // Type.Missing leaves the optional first argument of the COM GetPoint call
                    // unspecified.
                    double[] point = doc.Utility.GetPoint(System.Type.Missing, promptMessage);

                    targetPnt = point;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error getting point: " + ex.Message);
                    targetPnt = null;
                }
            }
            else
            {
                targetPnt = null;
            }
        }

        public void insert_command(string block)
        {
            if (doc != null)
            {
                try
                {
                    // Backslashes are doubled before quotes are escaped, so a name can sit inside
                    // a LISP string literal; escaping quotes first would double the backslash
                    // added before each quote. Example: a\b"c becomes a\\b\"c, and a null name
                    // becomes an empty string.
                    string safeBlock = (block ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
                    // The trailing space acts as Enter, so the whole expression is submitted once
                    // SendCommand delivers it.
                    string command = "(command \"_.INSERT\" \""+safeBlock+"\" \"м\" \"0.5\" \"п\" \"0\") ";
                    doc.GetType().InvokeMember(
                        "SendCommand",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null,
                        doc,
                        new object[] { command }
                    );
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error insert: " + ex.Message);
                }
            }
        }


        public void SetActiveLayer(string layerName)
        {
            if (doc != null)
            {
                try
                {
                    // The layer object returned here is assigned to doc's ActiveLayer through
                    // reflection.
                    dynamic activeLayer = GetOrCreateLayer(layerName);

                    doc.GetType().InvokeMember(
                        "ActiveLayer",
                        System.Reflection.BindingFlags.SetProperty,
                        null,
                        doc,
                        new object[] { activeLayer }
                    );
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error setting active layer: " + ex.Message);
                }
            }
        }
        public void GetActiveLayer(string layerName)
        {
            if (doc != null)
            {
                try
                {
                    // Performs the same steps as SetActiveLayer: it assigns ActiveLayer rather
                    // than reading it, making layerName current.
                    dynamic activeLayer = GetOrCreateLayer(layerName);

                    doc.GetType().InvokeMember(
                        "ActiveLayer",
                        System.Reflection.BindingFlags.SetProperty,
                        null,
                        doc,
                        new object[] { activeLayer }
                    );
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error setting active layer: " + ex.Message);
                }
            }
        }
        public void SetActiveLinetype2(string linetypeName)
        {
            if (doc != null)
            {
                try
                {
                    // Looks the linetype up by name; an unknown name makes Item throw, which is
                    // only logged.
                    doc.ActiveLinetype = doc.Linetypes.Item(linetypeName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error setting active linetype: " + ex.Message);
                }
            }
        }
        public void SetActiveLinetype(string linetypeName)
        {
            if (doc != null)
            {
                try
                {
                    var linetype = doc.GetType().InvokeMember(
                                            "ActiveLinetype",
                                            System.Reflection.BindingFlags.GetProperty,
                                            null,
                                            doc,
                                            null
                                        );
                    dynamic linetypes = doc.GetType().InvokeMember(
                        "Linetypes",
                        System.Reflection.BindingFlags.GetProperty,
                        null,
                        doc,
                        null
                    );

                    // Scans the collection and compares names without regard to case. The first
                    // match becomes the active linetype and the loop stops. If nothing matches,
                    // the active linetype stays as it was and nothing is logged.
                    foreach (dynamic item2 in linetypes)
                    {
                        if (item2.Name.Equals(linetypeName, StringComparison.OrdinalIgnoreCase))
                        {
                            doc.GetType().InvokeMember(
                            "ActiveLinetype",
                            System.Reflection.BindingFlags.SetProperty,
                            null,
                            doc,
                            new object[] { item2 }
                            );
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error setting active linetype: " + ex.Message);
                }
            }
        }
    }
}
