// Stand-in for LitJson's JsonMapper (BattleSystem.EndAndAIValues.cs names it with no using, so it stands in the global
// namespace): ToObject hands on to Newtonsoft.Json.
public static class JsonMapper
{
    public static T ToObject<T>(string json) { return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json); }
}
