// Stands in for JsonData.Contains(string), which the game calls and LitJson 0.19.0 (the real
// package, used as is) lacks. Global namespace so that files without `using LitJson;` reach it.
public static class JsonDataContains
{
    public static bool Contains(this LitJson.JsonData json, string key)
    {
        return json.ContainsKey(key);
    }
}
