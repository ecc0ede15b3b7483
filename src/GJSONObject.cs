using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// A JSON object handed along with an effect's play call (GFX) as its payload.
/// </summary>
public class GJSONObject
{
	private JObject m_json;

	public GJSONObject()
	{
		m_json = new JObject();
	}

	/// <summary>
	/// Parses text such as {"key":"value"}; empty text gives an empty object.
	/// </summary>
	public GJSONObject(string json)
	{
		m_json = string.IsNullOrEmpty(json) ? new JObject() : JObject.Parse(json);
	}

	/// <summary>
	/// The value under key as text, null when absent.
	/// </summary>
	public string this[string key]
	{
		get
		{
			JToken token = m_json[key];
			if (null == token)
				return null;
			return (JTokenType.String == token.Type) ? (string)token : token.ToString(Formatting.None);
		}
		set
		{
			m_json[key] = value;
		}
	}

	public override string ToString()
	{
		return m_json.ToString(Formatting.None);
	}
}
