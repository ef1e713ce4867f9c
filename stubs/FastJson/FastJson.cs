// Stand-in for the FastJson library: maps public fields by name to and from JSON, through Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

public static class FastJson
{
    /// <summary>Takes public instance fields only, readable and writable.</summary>
    class PublicFieldsResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            return new List<MemberInfo>(objectType.GetFields(BindingFlags.Public | BindingFlags.Instance));
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            return property;
        }
    }

    // Newtonsoft's serializer settings and contract cache are thread-safe once built.
    static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ContractResolver = new PublicFieldsResolver(),
        MissingMemberHandling = MissingMemberHandling.Ignore,
        NullValueHandling = NullValueHandling.Include,
        DateParseHandling = DateParseHandling.None,
    };

    public static T Deserialize<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json, settings);
    }

    public static string Serialize(object value)
    {
        return JsonConvert.SerializeObject(value, settings);
    }
}
