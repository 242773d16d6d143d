/*
 * Turns any object into flat form fields for requests. The object goes through Newtonsoft's
 * JToken, so JSON attributes decide the property names. Flatten then walks the token tree,
 * building dotted keys for nested objects and indexed keys for arrays. A null model gives an empty
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace RenleDex.Standard.HelperClasses
{
    public static class APIHelper
    {
        /// <summary>
        /// Flattens an object into form values: Prop, Child.Prop and List[0].Prop. Null values are
        /// left out and dates are written as ISO 8601 ("o").
        /// </summary>
        public static Dictionary<string, string> ToKeyValue(this object model)
        {
            var values = new Dictionary<string, string>();
            if (model != null)
            {
                // For example, {Name="A", Tags=["x","y"], Child={Id=3}} yields Name=A, Tags[0]=x,
                // Tags[1]=y and Child.Id=3.
                Flatten(JToken.FromObject(model), "", values);
            }
            return values;
        }

        private static void Flatten(JToken token, string key, Dictionary<string, string> values)
        {
            switch (token)
            {
                case JObject obj:
                    foreach (var property in obj.Properties())
                    {
                        Flatten(property.Value, key.Length == 0 ? property.Name : $"{key}.{property.Name}", values);
                    }
                    break;
                case JArray array:
                    for (int i = 0; i < array.Count; i++)
                    {
                        Flatten(array[i], $"{key}[{i}]", values);
                    }
                    break;
                // Null values are skipped, and empty objects or arrays add no keys.
                case JValue value when value.Value != null:
                    values[key] = value.Value is DateTime date
                        ? date.ToString("o", CultureInfo.InvariantCulture)
                        : Convert.ToString(value.Value, CultureInfo.InvariantCulture);
                    break;
            }
        }
    }
}
