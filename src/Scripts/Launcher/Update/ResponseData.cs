/*
 * Defines the data shapes of the config response, readable both as JSON through JsonProperty names
 * and as protobuf through ProtoMember numbers. ResponseData wraps a status code, a message and a
 * ResponseGames. ResponseGames holds a version and the list of games. Each ResponseGameInfo holds
 * a type name, localized names and its sections, with helpers to find, replace and locate
 * sections. Constructors give new instances empty lists.
 */
using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Hawk
{
    //游戏数据
    [ProtoContract]
    [Serializable]
    public class ResponseData : ICloneable
    {
        /// <summary>
        /// The ProtoMember numbers identify fields in serialized data; changing one makes data
        /// serialized before the change decode into the wrong field.
        /// </summary>
        [ProtoMember(1, Name = @"code")]
        [JsonProperty("code")]
        public int Code;
        [ProtoMember(2, Name = @"msg")]
        [JsonProperty("msg")]
        public string Msg;
        [ProtoMember(3, Name = @"data")]
        [JsonProperty("data")]
        public ResponseGames games;

        public ResponseData()
        {
            // Starting at -1 means a response without a code never passes the 200 check in
            // PatchManager.
            Code = -1;
            games = new ResponseGames();
        }

        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the same ResponseGames object.
            return MemberwiseClone();
        }

        #endregion ICloneable Members
    }

    [ProtoContract]
    [Serializable]
    public class ResponseGames : ICloneable
    {
        [ProtoMember(1, Name = @"games")]
        [JsonProperty("games")]
        public List<ResponseGameInfo> games;

        [ProtoMember(2, Name = @"version")]
        [JsonProperty("version")]
        public int Version;

        public ResponseGames()
        {
            Version = 0;
            games = new List<ResponseGameInfo>();
        }

        public string GetJsonString()
        {
            return JsonHelper.SerializeObject(this);
        }

        #region ICloneable Members

        public object Clone()
        {
            // Shallow as well: the clone shares the same games list.
            return MemberwiseClone();
        }

        #endregion ICloneable Members
    }

    [ProtoContract]
    [Serializable]
    public class ResponseGameInfo
    {
        /// <summary>
        /// In the members below, typeof(GameType) names the enum, while a bare GameType refers to
        /// this string field.
        /// </summary>
        [ProtoMember(1, Name = @"type")]
        [JsonProperty("type")]
        public string GameType;

        [ProtoMember(2, Name = @"name")]
        [JsonProperty("name")]
        public string Name;
        [ProtoMember(3, Name = @"names")]
        [JsonProperty("names")]
        public Dictionary<string,string> Names;

        [ProtoMember(4, Name = @"sections")]
        [JsonProperty("sections")]
        public List<ResponseSection> Sections;

        public ResponseGameInfo()
        {
            Sections = new List<ResponseSection>();
        }

        [JsonIgnore]
        [ProtoIgnore]
        public GameType EGameType
        {
            get
            {
                // Enum.Parse throws when the string is null or not a name of the enum;
                // IsValidGameType is the check that does not throw.
                return (GameType)Enum.Parse(typeof(GameType), GameType);
            }
        }

        /// <summary>
        /// Returns false both when the string does not parse and when GlobalGameController rejects
        /// the parsed type.
        /// </summary>
        public bool IsValidGameType()
        {
            try
            {
                GameType gameType = (GameType)Enum.Parse(typeof(GameType), GameType);

                if (!GlobalGameController.IsValid(gameType))
                {
                    LogUtil.LogError(string.Format("the gameType [{0}] is not client config", GameType));
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string GetName()
        {
            return Names.TryGet(MonoSingleton<LanguagesManager>.Instance.GetLanguageType(MonoSingleton<LanguagesManager>.Instance.LanguageType).ToString(),Name);
        }

		/// <summary>
		/// Returns the first section with that id, or null when there is none.
		/// </summary>
		public ResponseSection GetSection(int sectionId)
		{
			return Sections.Find((s) =>
			{
				return s.Id == sectionId;
			});
		}

	    public bool DeleteSectoin(int sectionId)
	    {
		    ResponseSection section = GetSection(sectionId);
		    if (section != null)
		    {
			    return Sections.Remove(section);
		    }

		    return false;
	    }

	    /// <summary>
	    /// A section with a duplicate id replaces the old one: the old one is removed and the new
	    /// one is appended at the end, so its position in the list changes.
	    /// </summary>
	    public void AddSection(ResponseSection responseSection)
	    {
		    ResponseSection section = GetSection(responseSection.Id);
		    if (section != null)
		    {
					LogUtil.LogError("有重复Section:"+responseSection.Id);
					DeleteSectoin(responseSection.Id);
		    }

		    Sections.Add(responseSection);
	    }

        /// <summary>
        /// True only for level 0 of the section at index 0; a section not in the list gives index
        /// -1 and so false.
        /// </summary>
        public bool IsGuideLevel(ResponseSection section, int levelId)
        {
            return Sections.IndexOf(section) == 0 && levelId == 0;
        }

        public bool IsFirstSection(ResponseSection section)
        {
            return Sections.IndexOf(section) == 0;
        }

        public int IndexOfSection(ResponseSection section)
        {
            return Sections.IndexOf(section);
        }

        public override string ToString()
        {
            return string.Format("Type={0},Name={1}", GameType, Name);
        }
    }

    [ProtoContract]
    [Serializable]
	[JsonObject("sections")]
	public class ResponseSections
	{
		[ProtoMember(1, Name = @"sections")]
		[JsonProperty("sections")]
		public List<ResponseSection> sections;

		public ResponseSections()
		{
			sections = new List<ResponseSection>();
		}
	}
}
