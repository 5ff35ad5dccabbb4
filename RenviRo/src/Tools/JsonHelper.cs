/*
 * Searches a JSON tree breadth-first for a path of property names, matching keys one at a time.
 * Once keys[index] is found, the queue is dropped and the search continues only inside that
 * property's value. String results come back as raw text and other values as compact JSON.
 * GetFirstJsonValue stops at the first match of the last key, while GetJsonValues collects every
 * match of the last key within the narrowed subtree.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace RenviRo.Tools
{
    public static class JsonHelper
    {
        public static string GetFirstJsonValue(JToken jt, params string[] keys)
        {
            // Null input or no keys returns an empty string, the same result as a path that is not
            // found.
            if ((jt == null || keys == null) || keys.Length == 0)
                return "";

            int index = 0;
            Queue<JToken> queue = new Queue<JToken>();
            queue.Enqueue(jt);
            while (queue.Count > 0)
            {
                JToken t = queue.Dequeue();
                // Primitive tokens and empty containers are not expanded. A property is only
                // tested while its parent object is being expanded.
                if (t.HasValues)
                {
                    if (t is JObject)
                    {
                        JObject item = t as JObject;
                        foreach (JProperty child in item.Properties())
                        {
                            if (child.Name == keys[index])
                            {
                                if (index == keys.Length - 1)
                                {
                                    if (child.Value.Type == JTokenType.String)
                                        return ((child.Value as JValue).Value as object).ToString();
                                    else
                                        return child.Value.ToString(Formatting.None);
                                }
                                else
                                {
                                    // Narrowing discards the remaining siblings and anything
                                    // already queued, so later keys are searched only below this
                                    // match. Example: {"a":{"b":1},"c":{"b":2}} with keys a, b
                                    // returns "1".
                                    index++;
                                    queue.Clear();
                                    queue.Enqueue(child.Value);
                                    break;
                                }
                            }
                            // Non-matching properties are queued, so deeper levels are searched
                            // before the method gives up.
                            queue.Enqueue(child.Value);
                        }
                    }
                    else if (t is JArray)
                    {
                        JArray item = t as JArray;
                        foreach (JToken child in item)
                        {
                            queue.Enqueue(child);
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Uses the same traversal, but each match of the last key is added and the scan goes on.
        /// index is never reset, and a matched value is not queued, so occurrences nested inside a
        /// match are not collected. Example: {"x":[{"b":1},{"b":2}]} with key b gives ["1","2"].
        /// </summary>
        public static List<string> GetJsonValues(JToken jt, params string[] keys)
        {
            List<string> value = new List<string>();
            int index = 0;
            if ((jt == null || keys == null) || keys.Length == 0)
                return value;

            Queue<JToken> queue = new Queue<JToken>();
            queue.Enqueue(jt);
            while (queue.Count > 0)
            {
                JToken t = queue.Dequeue();
                if (t.HasValues)
                {
                    if (t is JObject)
                    {
                        JObject item = t as JObject;
                        foreach (JProperty child in item.Properties())
                        {
                            if (child.Name == keys[index])
                            {
                                if (index == keys.Length - 1)
                                {
                                    if (child.Value.Type == JTokenType.String)
                                        value.Add((child.Value as JValue).Value.ToString());
                                    else
                                        value.Add(child.Value.ToString(Formatting.None));
                                }
                                else
                                {
                                    index++;
                                    queue.Clear();
                                    queue.Enqueue(child.Value);
                                    break;
                                }
                            }
                            else
                                queue.Enqueue(child.Value);
                        }
                    }
                    else if (t is JArray)
                    {
                        JArray item = t as JArray;
                        foreach (JToken child in item)
                        {
                            queue.Enqueue(child);
                        }
                    }
                }
            }
            return value;
        }
    }
}
