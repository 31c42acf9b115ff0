/*
 * Models one clip as exchanged in JSON, with extra values in a string dictionary that two computed
 * properties read under fixed keys. Clips compare equal by clip_id alone.
 */
using NorvaVan.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace NorvaVan.Utilities
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Clip : IEquatable<Clip>
    {
        [JsonProperty]
        public Dictionary<string, string> attributes { get; set; }

        [JsonProperty]
        public double time_stamp { set; get; }

        [JsonProperty]
        public string clip_id { set; get; }

        [JsonProperty]
        public string visibility { set; get; }

        [JsonProperty]
        public string device_id { set; get; }

        [JsonProperty]
        public string type { set; get; }

        [JsonProperty]
        public string device_name { set; get; }

        [JsonProperty]
        public long index { set; get; }

        [JsonProperty]
        public long add_order { set; get; }

        /// <summary>
        /// JsonIgnore keeps this out of the serialized clip; it yields null both when attributes is
        /// null and when the key is absent.
        /// </summary>
        [JsonIgnore]
        public string fileLocation
        {
            get
            {
                if (attributes != null && attributes.ContainsKey(gv.baz(29042)))
                {
                    return attributes[gv.baz(29042)];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Serializes only the JsonProperty members, so fileLocation and FileName never appear in
        /// this text.
        /// </summary>
        public override string ToString()
        {
            var temp = JsonConvert.SerializeObject(this);
            return temp;
        }

        public bool Equals(Clip other)
        {
            if (other == null)
            {
                return false;
            }

            // Other fields are ignored, and two clips whose clip_id are both null count as equal.
            return clip_id == other.clip_id;
        }

        /// <summary>
        /// Carries no JsonProperty, so under opt-in serialization it is computed on read and never
        /// written.
        /// </summary>
        public string FileName
        {
            get
            {
                return attributes != null && attributes.ContainsKey(gv.baz(19354)) ? attributes[gv.baz(19354)] : null;
            }
        }
    }
}
