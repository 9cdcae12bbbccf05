using System.Text.Json.Serialization;

namespace JsonSerializationContexts
{
    [JsonSerializable(typeof(global::a))]
    [JsonSerializable(typeof(global::agf))]
    [JsonSerializable(typeof(global::b))]
    [JsonSerializable(typeof(global::c.E<global::C.t[]>))]
    [JsonSerializable(typeof(global::c.d<global::C.t>))]
    [JsonSerializable(typeof(global::c.d<global::C.t[]>))]
    [JsonSerializable(typeof(global::c.d<global::C.z[]>))]
    [JsonSerializable(typeof(global::c.E<global::C.z[]>))]
    [JsonSerializable(typeof(global::c.d<global::c.c[]>))]
    [JsonSerializable(typeof(global::c.d<global::C.w>))]
    [JsonSerializable(typeof(global::c.d<global::C.Y>))]
    [JsonSerializable(typeof(global::c.d<string>))]
    internal partial class JsonTypeContext : JsonSerializerContext
    {
    }
}
