// Stand-in for the JSONObject JSON helper: parses and prints through Newtonsoft.Json.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
	public string str;
	private readonly JToken token;

	public JSONObject(string json) : this(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }))
	{
	}

	private JSONObject(JToken token)
	{
		this.token = token;
		if (token.Type == JTokenType.String)
		{
			str = (string)token;
		}
	}

	public static JSONObject Create()
	{
		return new JSONObject(new JObject());
	}

	public JSONObject GetField(string name)
	{
		JToken field = (token as JObject)?[name];
		return field == null ? null : new JSONObject(field);
	}

	public void AddField(string name, string value)
	{
		((JObject)token)[name] = value;
	}

	public override string ToString()
	{
		return token.ToString(Formatting.None);
	}
}
