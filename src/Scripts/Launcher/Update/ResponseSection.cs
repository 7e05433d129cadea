/*
 * Section record read from both protobuf and JSON under the same lowercase field names, with
 * GetEnName returning Name unchanged for statistics.
 */
using Newtonsoft.Json;
using ProtoBuf;
using System;

namespace Hawk
{
    //章节数据
    [ProtoContract]
    [Serializable]
    public class ResponseSection
    {
        /// <summary>
        /// ProtoMember numbers 1 to 7 define the binary layout, so changing one stops data
        /// serialized earlier from mapping to this field.
        /// </summary>
        [ProtoMember(1, Name = @"id")]
        [JsonProperty("id")]
        public int Id;

        [ProtoMember(2, Name = @"name")]
        [JsonProperty("name")]
        public string Name;

        [ProtoMember(3, Name = @"url")]
        [JsonProperty("url")]
        public string Url;

        [ProtoMember(4, Name = @"count")]
        [JsonProperty("count")]
        public int Count;

        [ProtoMember(5, Name = @"difficulty")]
        [JsonProperty("difficulty")]
        public string difficulty;

        [ProtoMember(6, Name = @"needUnlock")]
        [JsonProperty("needUnlock")]
        public bool NeedUnlock;

        [ProtoMember(7, Name = @"unlockCoins")]
        [JsonProperty("unlockCoins")]
        public int UnlockCoins;

        /// <summary>
        /// 统计用的章节名 (章节名不做本地化)
        /// </summary>
        public string GetEnName()
        {
            return Name;
        }

        public override string ToString()
        {
            // Gives Id=3,Name=...,Count=50 style text and leaves out the url, difficulty and
            // unlock fields.
            return string.Format("Id={0},Name={1},Count={2}", Id, Name, Count);
        }
    }
}
