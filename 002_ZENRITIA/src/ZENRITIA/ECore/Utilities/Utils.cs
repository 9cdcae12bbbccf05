using Newtonsoft.Json;

namespace ZENRITIA.ECore.Utilities;

public static class Utils
{
    public static T toObject<T>(this string json) => JsonConvert.DeserializeObject<T>(json);

    public static string toJson(this object value) => JsonConvert.SerializeObject(value);
}
