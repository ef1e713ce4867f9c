// Stand-in for the JSONObject library: a parsed JSON value, handed on to Newtonsoft.Json.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    readonly JToken token;

    public JSONObject(string json)
    {
        // Strings stay strings (no date conversion), so ToString gives the text back unchanged.
        var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None };
        token = JToken.ReadFrom(reader);
    }
    JSONObject(JToken token) { this.token = token; }

    /// <summary>The named member of an object, or null.</summary>
    public JSONObject this[string key]
    {
        get
        {
            JObject obj = token as JObject;
            JToken value;
            return obj != null && obj.TryGetValue(key, out value) ? new JSONObject(value) : null;
        }
    }

    public string ToString(bool pretty)
    {
        return token.ToString(pretty ? Formatting.Indented : Formatting.None);
    }

    public override string ToString() { return ToString(false); }
}
