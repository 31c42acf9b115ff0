/*
 * Converts between a string-to-string dictionary and its JSON object text using Json.NET. Reading
 * never throws on bad input: null, empty or unparsable text gives an empty dictionary, and writing
 * treats a null dictionary as empty.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace NorvaVan.Utilities
{
    public static class DictionaryHelper
    {
        public static Dictionary<string,string> JsonToDictionary(string commaSeperatedString)
        {
            if (!String.IsNullOrEmpty(commaSeperatedString))
            {
              try
              {
                // The text "null" deserializes to null, which is returned as is. Number and
                // boolean values become strings, while a nested object or array fails and falls
                // through to the empty result.
                return  JsonConvert.DeserializeObject<Dictionary<string, string>>(commaSeperatedString);
              }
              catch(Exception)
              {

              }
            }
            return new Dictionary<string, string>();
        }

        public static string DictionaryToJson(Dictionary<string, string> dictionary)
        {
            // With this substitution, a null dictionary is written as "{}".
            if (dictionary == null) dictionary = new Dictionary<string, string>();
            return JsonConvert.SerializeObject(dictionary);
        }

    }
}
